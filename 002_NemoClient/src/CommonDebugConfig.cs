namespace NemoClient
{
    /// <summary>
    /// Debug switches read by ConfigHandle.CheckCommonDebugConfigFile.
    /// </summary>
    public class CommonDebugConfig
    {
        /// <summary>
        /// Whether the version check may offer an upgrade.
        /// </summary>
        public bool upgradeEnable { get; set; } = true;
    }
}
