using System;
using System.IO;
using log4net;
using NemoClient.Common;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;

namespace NemoClient.View.Common
{
    /// <summary>
    /// Debug configuration files kept in the application data folder.
    /// </summary>
    public static class ConfigHandle
    {
        private static ILog log = LogManager.GetLogger(typeof(ConfigHandle).Name);
        private static readonly string AecDebugConfigFile = Path.Combine(AppPathUtils.GetAppDataPath(), "AecDebugConfig.json");
        private static readonly string CommonDebugConfigFile = Path.Combine(AppPathUtils.GetAppDataPath(), "CommonDebugConfig.json");

        /// <summary>
        /// AEC debug settings last for one session only, so their file is removed at start-up.
        /// </summary>
        public static void DeleteAecDebugConfigFile()
        {
            try
            {
                File.Delete(AecDebugConfigFile);
            }
            catch (Exception e)
            {
                log.Error("DeleteAecDebugConfigFile: " + e.Message);
            }
        }

        /// <summary>
        /// Loads CommonDebugConfig.json (JSON of CommonDebugConfig) into AppUIState when it exists;
        /// otherwise the defaults stay.
        /// </summary>
        public static void CheckCommonDebugConfigFile()
        {
            if (!File.Exists(CommonDebugConfigFile))
            {
                return;
            }
            try
            {
                var config = (CommonDebugConfig)JsonUtil.toObject(File.ReadAllText(CommonDebugConfigFile), typeof(CommonDebugConfig));
                if (config != null)
                {
                    AppUIState.getIntance().CommonDebugConfig = config;
                }
                log.Info("CheckCommonDebugConfigFile: loaded " + CommonDebugConfigFile);
            }
            catch (Exception e)
            {
                log.Error("CheckCommonDebugConfigFile: " + e.Message);
            }
        }
    }
}
