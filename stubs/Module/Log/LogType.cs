// Stands in for the maker's meeting SDK.
namespace NemoFramework.Module.Log
{
    public enum LogType { AE_RESULT, LOG }
}
