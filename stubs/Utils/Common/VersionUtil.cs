// Stands in for the maker's meeting SDK.
using System.Reflection;

namespace NemoFramework.Utils.Common
{
    /// <summary>
    /// Build variant and version. This is the default build; each customer name has its own key.
    /// </summary>
    public static class VersionUtil
    {
        public const string TorreRaCustomizedName = "torrera";
        public const string TorreRaDefauleName = TorreRaCustomizedName;
        public const string XYLinkCustomizedName = TorreRaCustomizedName;
        public const string YSXCustomizedName = "ysx";
        public const string VmeetingCustomizedName = "vmeeting";
        public const string RFLinkCustomizedName = "rflink";
        public const string CASLinkCustomizedName = "caslink";
        public const string RYTLinkCustomizedName = "rytlink";
        public const string RENREDEXCustomizedName = "renredex";
        public const string LorleliaCustomizedName = "lorlelia";
        public const string ValsaZaCustomizedName = "valsaza";
        public const string MitaRoCustomizedName = "mitaro";
        public const string PriteToCustomizedName = "priteto";

        public static readonly string CustomerizedKey = TorreRaCustomizedName;
        public static readonly bool PasswordEnhancementMode = true;

        /// <summary>
        /// The program's own version as "a.b.c.d".
        /// </summary>
        public static string getSoftwareVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(4);
        }
    }
}
