/*
 * Builds a per-user data folder once, when the class is first used. The folder is the roaming
 * ApplicationData folder joined with the entry assembly's company name and then its simple name.
 * The portrait and log folders are fixed subfolders of it.
 */
using System;

namespace NemoClient.Common
{
    public class AppPathUtils
    {
        private const string DevPostfix = "Dev";
        private const string portraitPath = "portrait";
        private const string logPath = "log";

        /// <summary>
        /// Set by the static initializer, so every getter returns paths under the same root. The
        /// entry assembly must carry an AssemblyCompanyAttribute, otherwise indexing [0] throws
        /// during type initialization.
        /// </summary>
        private static string gUserAppDataPath = GetUserAppDataPath();
        private static string GetUserAppDataPath()
        {
            string strAppDataPath = string.Empty;

            System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            Type type = typeof(System.Reflection.AssemblyCompanyAttribute);
            object[] companyAttributes = entryAssembly.GetCustomAttributes(type, false);
            System.Reflection.AssemblyCompanyAttribute companyAttribute = (System.Reflection.AssemblyCompanyAttribute)companyAttributes[0];

            strAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            strAppDataPath = strAppDataPath + "\\" + companyAttribute.Company;
            strAppDataPath = strAppDataPath + "\\" + entryAssembly.GetName().Name;
            return strAppDataPath;
        }
        

        public static string GetAppDataPath()
        {
            return gUserAppDataPath;
        }

        public static string GetPortraitDir()
        {
            return gUserAppDataPath + @"\" + portraitPath;
        }

        public static string GetLogDir()
        {
            return gUserAppDataPath + @"\" + logPath;
        }
    }
}
