/*
 * Reads one binary layout of a terminal configuration table and turns its value and parameter
 * records into description objects. StaticInitConfigurationTableLoadInfo fills the inherited
 * _configurationTableLoadInfo with the byte offsets, limits and flags that the base
 * ConfigurationTableLoader uses to find counts, tables and name lists in the header. The two
 * record loaders each read one fixed-size record from the current BinaryReader position. They
 * unpack its bit fields and pass the results to the shared
 * ConfigurationTableLoaderCommonExtensions setters, so the order of reads must match the record
 * layout byte for byte.
 */
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Loader for the IGSNT layout; it only supplies the layout constants and the record decoding,
    /// and leaves the walking of the table to the base class.
    /// </summary>
    public class ConfigurationTableLoaderIGSNT : ConfigurationTableLoader
    {
        /// <summary>
        /// Adds nothing of its own; the delegates and loading mode go unchanged to the base loader.
        /// </summary>
        public ConfigurationTableLoaderIGSNT(
            ConfigurationTableDelegates delegates,
            TerminalLoadingMode loadingMode) :
                base(delegates, loadingMode)
        {
        }

        /// <summary>
        /// Must run before any offsets are looked up, because every field the base loader reads
        /// from the header is located through the object built here.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // StateIndexForNoState is 1023, the largest value the 10-bit state index field of a
            // value record can hold, so that one value is set aside to mean no state.
            _configurationTableLoadInfo = new ConfigurationTableLoadInfo()
            {
                NumLanguagesOffset = 7,
                ApplVersionOffset = 14,
                NumValuesCatIOffset = 18,
                PerValuesCatIOffset = 46,
                IsSupportedOneTimeCategoryValues = true,
                NumParametersCatPOffset = 56,
                SearchParametersOffset = 68,
                NumHistFieldsOffset = 72,
                NumCommandsOffset = 78,
                NumDiagNamesOffset = 82,
                NumGroupsOffset = 86,
                DescrGroupsItemOffset = 88,
                DescrLangOffset = 90,
                StateIndexForNoState = 1023,
                ApplicationVersionType = ApplicationVersionType.MajorMinorPatch,
                IsSupportedConfigurationCreator = true,
                ConfigurationCreatorOffset = 192,
                ConfigurationCreatorVersionType = ApplicationVersionType.MajorMinorPatch,
                LangNameMaxLength = 14,
                DescrLangItemLength = 32,
                DescrNamesItemOffset = 28,
                IsSupportedMaskForComObjectInGroup = true,
                SupportedAccessMode = AccessMode.AccessGroups,
                IsSupportedForceValue = true,
                NumForceValuesOffset = 179,
                SearchForceValuesOffset = 180,
                DescrForceValuesStructLength = 2,
                IsSupportedRunHoursTimeStampFlag = false,
                IsRunHoursTimeStampFlagDeterminedByTimeComObject = false,
                DefaultTimeStampType = FenteVo.Controller.Common.TimeStampType.RunHours,
                ConfigurationNamesOffsetCollection = new System.Collections.Generic.List<ConfigurationNamesOffsetDescription>()
                {
                    new ConfigurationNamesOffsetDescription()
                    {
                        // Each names category is described by a count position and a table
                        // position two bytes after it, and the categories follow each other four
                        // bytes apart. Command names differ: their count sits in the header at
                        // offset 78, the same offset as NumCommandsOffset, and their item length
                        // varies, so MaxNameLength is 0.
                        NamesCategory = NamesCategory.ExternalNames,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 0,
                        TabNamesOffset = 2,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.InternalValueNames,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 4,
                        TabNamesOffset = 6,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.StateNamesLong,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 8,
                        TabNamesOffset = 10,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.StateNamesShort,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 12,
                        TabNamesOffset = 14,
                        MaxNameLength = 6,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.Units,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 16,
                        TabNamesOffset = 18,
                        MaxNameLength = 4,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.Diagnostics,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 20,
                        TabNamesOffset = 22,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.CommandNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 78,
                        TabNamesOffset = 56,
                        MaxNameLength = 0, // lengths are different for each command name item
                        ReplaceUnderscores = false,
                        NameItemType = typeof(CommandName)
                    }
                }
            };
        }

        /// <summary>
        /// Reads a 12-byte value record (2+2+2+1+1+2+2 bytes) from the reader's current position
        /// and then passes the reader on to SetValueCommonAttributes, which may read further from
        /// it.
        /// </summary>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            // value description in internal terminal configuration
            ulong val_Conf2 = binaryReader.ReadUInt16();
            // Bits 0–10 give the permission count, so it ranges from 0 to 2047; bits 11–14 of this
            // word are not read.
            int val_NumOfPerm = (int)BitsOperator.GetUInt16(val_Conf2, 0, 11);
            bool val_HasExtraPerm = BitsOperator.GetBit(val_Conf2, 15);

            // Only the low 10 bits of this word are kept as the text index; the upper 6 bits are
            // dropped.
            int val_TextIndex = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 10);

            ulong val_Conf6 = binaryReader.ReadUInt16();
            // The state index takes bits 0–10 and the category takes bits 13–15, so the category
            // ranges from 0 to 7; bits 10–12 are ignored.
            int val_StateIndex = (int)BitsOperator.GetUInt16(val_Conf6, 0, 10);
            int val_Category = (int)BitsOperator.GetUInt16(val_Conf6, 13, 3);

            byte val_AccessMask = binaryReader.ReadByte();

            // A single byte packs four fields: a 5-bit TextMinusOne value (0–31) in bits 0–4,
            // followed by the unit-states, write and extended flags in bits 5, 6 and 7.
            ulong val_Conf8 = binaryReader.ReadByte();
            int val_TextMinusOne = (int)BitsOperator.GetUInt16(val_Conf8, 0, 5);
            bool val_AreUnitStatesUsed = BitsOperator.GetBit(val_Conf8, 5);
            bool val_IsWrite = BitsOperator.GetBit(val_Conf8, 6);
            bool val_IsExtended = BitsOperator.GetBit(val_Conf8, 7);

            // These two full 16-bit words are the last fixed fields of the record, and they are
            // read in this order.
            int val_LongTextIndex = binaryReader.ReadUInt16();
            int val_NumOfPermItems = binaryReader.ReadUInt16();

            // If bit 15 of the first word is set, the extra permission index is the permission
            // count plus one: a count of 5 passes 6. If the bit is clear, null is passed.
            ConfigurationTableLoaderCommonExtensions.SetValueCommonAttributes(this, value, valueIndex,
                val_TextIndex,
                val_StateIndex,
                val_AccessMask,
                val_Category,
                val_AreUnitStatesUsed,
                false,  // IsWindow for all device types
                val_NumOfPerm,
                val_TextMinusOne,
                val_IsWrite,
                val_LongTextIndex,
                val_IsExtended,
                val_NumOfPermItems,
                (val_HasExtraPerm ? val_NumOfPerm + 1 : (int?)null),
                binaryReader);
        }

        /// <summary>
        /// Reads a 10-byte parameter record (2+1+1+1+1+2+2 bytes) and passes the reader on to
        /// SetParameterCommonAttributes, which may continue reading after it.
        /// </summary>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            ulong val_Conf2 = binaryReader.ReadUInt16();
            // The permission count uses bits 0–10; the flags sit in bit 11 for unit states, bit 14
            // for limit flags and bit 15 for extended, and bits 12–13 are not read.
            int val_NumOfPerm = (int)BitsOperator.GetUInt16(val_Conf2, 0, 11);
            bool val_AreUnitStatesUsed = BitsOperator.GetBit(val_Conf2, 11);
            bool val_AreLimitFlagsUsed = BitsOperator.GetBit(val_Conf2, 14);
            bool val_IsExtended = BitsOperator.GetBit(val_Conf2, 15);

            byte val_AccessMask = binaryReader.ReadByte();

            // The format byte holds precision in bits 0–2 and decimal places in bits 3–5, each
            // from 0 to 7, followed by the unsigned flag in bit 6 and the integer flag in bit 7.
            ulong val_Conf5 = binaryReader.ReadByte();
            int val_prec = (int)BitsOperator.GetUInt16(val_Conf5, 0, 3);
            int val_decpl = (int)BitsOperator.GetUInt16(val_Conf5, 3, 3);
            bool val_IsUnsigned = BitsOperator.GetBit(val_Conf5, 6);
            bool val_IsInteger = BitsOperator.GetBit(val_Conf5, 7);

            // The category takes the low 6 bits (0–63), leaving bits 6 and 7 for the two Modbus
            // width flags.
            ulong val_Conf6 = binaryReader.ReadByte();
            int val_Category = (int)BitsOperator.GetUInt16(val_Conf6, 0, 6);
            bool val_Modbus32 = BitsOperator.GetBit(val_Conf6, 6);
            bool val_Modbus64 = BitsOperator.GetBit(val_Conf6, 7);

            // The write flag is bit 0 and the module count is bits 3–7 (0–31); bits 1–2 are not
            // read.
            ulong val_Conf7 = binaryReader.ReadByte();
            bool val_IsWrite = BitsOperator.GetBit(val_Conf7, 0);
            int val_NumOfModules = (int)BitsOperator.GetUInt16(val_Conf7, 3, 5);

            int val_TextIndex = binaryReader.ReadUInt16();
            int val_DefActionOrSaveProt = binaryReader.ReadUInt16();


            // The arguments are passed by position, so their order has to match the parameter list
            // of SetParameterCommonAttributes rather than the order in which the fields were read.
            ConfigurationTableLoaderCommonExtensions.SetParameterCommonAttributes(this,
                binaryReader,
                parameter,
                val_NumOfPerm,
                val_AccessMask,
                val_decpl,
                val_IsWrite,
                parIndex,
                val_NumOfModules,
                val_IsUnsigned,
                val_TextIndex,
                val_IsInteger,
                val_DefActionOrSaveProt,
                val_Modbus32,
                val_Category,
                val_Modbus64,
                val_AreLimitFlagsUsed,
                val_IsExtended,
                val_AreUnitStatesUsed,
                val_prec);
        }
    }
}
