namespace NemoClient.ViewModel
{
    /// <summary>
    /// One entry of the country-code list, built from a "code,name" resource item such as
    /// "+86,China".
    /// </summary>
    public class CountryCode
    {
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;

        public CountryCode()
        {
        }

        public CountryCode(string code, string name)
        {
            Code = code;
            Name = name;
        }
    }
}
