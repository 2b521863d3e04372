using System;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Loader for the format 5 table. It reuses the base loader and changes only the index widening
    /// and the offsets set below.
    /// </summary>
    public class ConfigurationTableLoaderIL3Format5 : ConfigurationTableLoaderIL3
    {
        public ConfigurationTableLoaderIL3Format5(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
           : base(delegates, loadingMode)
        {
            // Set in the constructor, before any table is read, so every later index read uses the
            // wider size.
            EnlargeValuesAndParametersDataIndexes = true; // This is a safeguard in cases when one of the formats could have huge number of items
        }

        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // The base must run first. The lines below overwrite its offsets and append to the
            // name collection it prepared.
            base.StaticInitConfigurationTableLoadInfo();

            // Null means the ECU unit data has no fixed offset here and is taken from the end of
            // the file, as the existing comments say.
            _configurationTableLoadInfo.EcuUnitCodeOffset = null;                        // end of file
            _configurationTableLoadInfo.EcuUnitIgnoreLampsOffset = null;                 // end of file
            _configurationTableLoadInfo.SubtablesOffset = 616; ;
            _configurationTableLoadInfo.ConfigurationNamesOffsetCollection.Add(CreateNamesOffsetDescription(NamesCategory.IGStdM01_30, false));
            _configurationTableLoadInfo.ConfigurationNamesOffsetCollection.Add(CreateNamesOffsetDescription(NamesCategory.IGStdM01_31, false));
            // The cast keeps this value a ushort. It sits ten bytes before SubtablesOffset (606 +
            // 10 = 616).
            _configurationTableLoadInfo.NumExtensionModuleOffset = (ushort)606;   // NumSubtables +
                                                                                  //ushort Parameters : 17bits,
                                                                                  //ushort Values : 17bits,
                                                                                  //ushort RemoteControl : 16bits,
                                                                                  //ushort AlarmList : 16bits,
                                                                                  //ushort FirmwareVersion : 16bits,
                                                                                  //ushort FirmwareSubversion : 8bits,
                                                                                  //ushort PageChecksum : 24bits
                                                                                  //ushort ApplicationPages : 16bits,
                                                                                  //ushort ConfigurationPages : 8bits,
            _configurationTableLoadInfo.DescrExtensionModulesOffset = 620; // Explanation: ushort NumExtensionModules:= 4bits + 4 bits=1
                                                                           // Format5: UInt16 ExtensionModuleBusAddress[MaxNumExtensionModules] instead of Format2: Byte ExtensionModuleBusAddress[MAX_NUM_EXTENSION_MODULES],
        }
    }
}
