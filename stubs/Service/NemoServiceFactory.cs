// Stand-in for the maker's meeting SDK, which is not in this repository and cannot be had.
namespace NemoFramework.Service
{
    public class NemoServiceFactory
    {
    }
}
