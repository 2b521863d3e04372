namespace FenteVo.Controller.Configuration
{
    using Common;
    using Cooperation;
    using Cooperation.IO;
    using DataTypes;


    /// <summary>
    /// Configuration table loader for ID mobile controller type - format 0 (it is the same as for IDDCU).
    /// </summary>
    public class ConfigurationTableLoaderIDMobileFormat0 : ConfigurationTableLoaderIDDCU
    {
        public ConfigurationTableLoaderIDMobileFormat0(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode) { }

        /// <summary>
        /// Fills in common configuration table load info.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            base.StaticInitConfigurationTableLoadInfo();

            // Same as IDDCU except the command names table, at 54 instead of 62. The base call
            // must come first because it replaces the whole load info.
            _configurationTableLoadInfo.FindNameCategory(NamesCategory.CommandNames).TabNamesOffset = 54;
        }
    }
}
