/*
 * Loads a configuration table from a stream in a fixed order. It reads the header version, picks
 * the loader for the controller family and terminal format, loads the configuration and publishes
 * it. Only then does it let the loader resolve cross-references. The lookup delegates handed to
 * loaders are closures over the Configuration property, so they see whichever configuration is
 * current when they are invoked. An unsupported family or format ends in
 * WrongConfigurationVersionException.
 */
using System.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Loads a configuration table with the loader of its controller family and format, read from the
    /// table's header, and gives the loaded configuration.
    /// </summary>
    public class ConfigurationTableManager
    {
        private readonly ConfigurationTableDelegates _delegates;

        /// <param name="visibilityEvaluation">Evaluates the logical states of visibility conditions over the
        /// controller's setpoints and values; without it a condition takes the results the table holds.</param>
        public ConfigurationTableManager(VisibilityEvaluationDelegate visibilityEvaluation = null)
        {
            // The lambdas read Configuration when called, not when built. Before a load, or while
            // Configuration is null, every lookup returns null.
            _delegates = new ConfigurationTableDelegates
            {
                VisibilityEvaluationDelegate = visibilityEvaluation,
                FindParameterByIndexDelegate = index => GetAt(Configuration?.ParametersDescription, index),
                FindValueByIndexDelegate = index => GetAt(Configuration?.ValuesDescription, index),
                FindValueByComObjNumberDelegate = number => Configuration?.ValuesDescription?.FindComObject(number),
                GetTerminalSettingsDelegate = () => Configuration?.TerminalSettings
            };
        }

        /// <summary>
        /// The controller type the table must be for; null takes the type from the table's header.
        /// </summary>
        public ControllerType? ExpectedControllerType { get; set; }

        public ConfigurationTableTerminal Configuration { get; private set; }

        /// <summary>
        /// Throws <see cref="WrongConfigurationCrcException"/> when the table is damaged and
        /// <see cref="WrongConfigurationVersionException"/> when no loader reads its controller type and format.
        /// </summary>
        public void LoadFromStream(MemoryStream stream)
        {
            // Cleared first so that if reading the version or loading throws, Configuration is
            // left null rather than holding the previous table.
            Configuration = null;
            var version = ConfigurationTableLoader.LoadConfigurationVersionFromStream(stream, ExpectedControllerType);
            var loader = CreateLoader(version, _delegates);
            var configuration = loader.LoadFromStream(stream, ExpectedControllerType);
            // Must be assigned before UpdateAllConfigurationLinks. The delegates used to resolve
            // links reach the new tables only through this property.
            Configuration = configuration;
            loader.UpdateAllConfigurationLinks(configuration);
        }

        private static ConfigurationTableLoader CreateLoader(ConfigurationVersion version, ConfigurationTableDelegates delegates)
        {
            // A header without a terminal format counts as format 0. For example, an ILNT table
            // with no terminal format gets the Format0 loader.
            var format = version.ConfigFormatTerminal ?? 0;
            // Every loader built here loads the whole terminal part.
            const TerminalLoadingMode mode = TerminalLoadingMode.AllTerminalPart;
            switch (version.ControllerType)
            {
                case ControllerType.IGSNT:
                case ControllerType.InteliSys:
                    // Formats below 7, including 0 for a missing format, use the base loader, and
                    // 7 uses the Format7 loader. Format 8 or higher breaks out of the switch and
                    // throws.
                    if (format < 7) return new ConfigurationTableLoaderIGSNT(delegates, mode);
                    if (format == 7) return new ConfigurationTableLoaderIgsntFormat7(delegates, mode);
                    break;
                case ControllerType.ILNT:
                case ControllerType.ILNT_GC:
                case ControllerType.ILNT_BK_GC:
                    // The inner switch has no default. Any format outside 0–7 falls through to the
                    // break and then to the exception.
                    switch (format)
                    {
                        case 0: return new ConfigurationTableLoaderILNTFormat0(delegates, mode);
                        case 1: return new ConfigurationTableLoaderILNTFormat1(delegates, mode);
                        case 2: return new ConfigurationTableLoaderILNTFormat2(delegates, mode);
                        case 3: return new ConfigurationTableLoaderILNTFormat3(delegates, mode);
                        case 4: return new ConfigurationTableLoaderILNTFormat4(delegates, mode);
                        case 5: return new ConfigurationTableLoaderILNTFormat5(delegates, mode);
                        case 6: return new ConfigurationTableLoaderILNTFormat6(delegates, mode);
                        case 7: return new ConfigurationTableLoaderILNTFormat7(delegates, mode);
                    }
                    break;
                case ControllerType.IL3:
                case ControllerType.IL3_AMF:
                case ControllerType.IL3_MRS:
                case ControllerType.IL3_GC:
                case ControllerType.IL3_BK_GC:
                case ControllerType.IL3_SYNC:
                case ControllerType.IL3_BTB:
                case ControllerType.IL3_MCB:
                case ControllerType.IL3_BB:
                    // Formats below 5 share the base IL3 loader. Above 5, the version is rejected.
                    if (format < 5) return new ConfigurationTableLoaderIL3(delegates, mode);
                    if (format == 5) return new ConfigurationTableLoaderIL3Format5(delegates, mode);
                    break;
                case ControllerType.ID:
                    // Formats 0 and 1 share the base loader, 2 and 3 have their own, and anything
                    // above 3 is rejected.
                    if (format < 2) return new ConfigurationTableLoaderIDDCU(delegates, mode);
                    if (format == 2) return new ConfigurationTableLoaderIDDCUFormat2(delegates, mode);
                    if (format == 3) return new ConfigurationTableLoaderIDDCUFormat3(delegates, mode);
                    break;
                case ControllerType.IDMobile:
                case ControllerType.InteliDriveMobile:
                    // Only formats 0 and 1 are read. A missing format counts as 0 and so takes the
                    // Format0 loader.
                    if (format == 0) return new ConfigurationTableLoaderIDMobileFormat0(delegates, mode);
                    if (format == 1) return new ConfigurationTableLoaderIDMobileFormat1(delegates, mode);
                    break;
            }
            // Reached for any controller type not listed above and for any listed type whose
            // format has no loader.
            throw new WrongConfigurationVersionException(version);
        }

        private static T GetAt<T>(System.Collections.Generic.List<T> items, int index) where T : class
        {
            // Returns null instead of throwing for a null list or an index outside 0..Count-1.
            // With 3 items, indexes -1 and 3 both give null.
            return items != null && index >= 0 && index < items.Count ? items[index] : null;
        }
    }
}
