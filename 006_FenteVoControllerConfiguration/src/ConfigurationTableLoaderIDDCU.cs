/*
 * Reads the IDDCU configuration table. StaticInitConfigurationTableLoadInfo fills a load-info
 * object with header offsets and name-table layouts. The two overrides decode each value and
 * parameter description record from the binary stream by unpacking bit fields. The decoded fields
 * go to SetValueCommonAttributes and SetParameterCommonAttributes on the base loader, together
 * with the reader, so this code only decodes the leading fixed-size bytes of a record. Each read
 * advances the shared reader, so the order of the reads is the record's byte layout.
 */
namespace FenteVo.Controller.Configuration
{
    using Common;
    using Cooperation;
    using Cooperation.IO;
    using GlobalShared;
    using DataTypes;
    using System;
    using System.Collections.Generic;


    /// <summary>
    /// Configuration table loader for IDDCU controller type.
    /// </summary>
    public class ConfigurationTableLoaderIDDCU : ConfigurationTableLoader
    {
        /// <summary>
        /// Passes the delegates and loading mode to the base loader; this class adds no fields of
        /// its own.
        /// </summary>
        public ConfigurationTableLoaderIDDCU(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode) { }

        /// <summary>
        /// Fills in common configuration table load info.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Assigns a new object instead of editing the existing one. That is why the Format2,
            // Format3 and mobile Format0 loaders call this method first and only then change
            // single fields; calling it afterwards would discard their changes.
            // StateIndexForNoState 511 is the largest 9-bit number, the same width as the
            // state_mask and text_index fields read below. NumCommandsOffset 78 is also the count
            // offset of the CommandNames entry, so both must move together, as Format3 does with
            // 80.
            _configurationTableLoadInfo = new ConfigurationTableLoadInfo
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
                DescrGroupsItemOffset = 90,
                DescrLangOffset = 92,
                StateIndexForNoState = 511,
                ApplicationVersionType = ApplicationVersionType.MajorMinorPatch,
                LangNameMaxLength = 14,
                DescrLangItemLength = 30,
                DescrNamesItemOffset = 26,
                IsSupportedMaskForComObjectInGroup = false,
                SupportedAccessMode = AccessMode.PasswordLevels,
                IsSupportedRunHoursTimeStampFlag = false,
                IsRunHoursTimeStampFlagDeterminedByTimeComObject = false,
                DefaultTimeStampType = TimeStampType.Miliseconds,
                ConfigurationNamesOffsetCollection = new List<ConfigurationNamesOffsetDescription>
                {
                    new ConfigurationNamesOffsetDescription
                    {
                        // Each of the first six entries keeps its name count at NumNamesOffset and
                        // its table two bytes later, for example ParameterNames at 4 and 6. Units
                        // allow 4 characters and the other categories 14. Only CommandNames reads
                        // its count from the header and uses CommandName items, with no length
                        // limit and no underscore replacement.
                        NamesCategory = NamesCategory.Names,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 0,
                        TabNamesOffset = 2,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription
                    {
                        NamesCategory = NamesCategory.ParameterNames,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 4,
                        TabNamesOffset = 6,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription
                    {
                        NamesCategory = NamesCategory.GroupNames,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 8,
                        TabNamesOffset = 10,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription
                    {
                        NamesCategory = NamesCategory.ValueUnits,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 12,
                        TabNamesOffset = 14,
                        MaxNameLength = 4,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription
                    {
                        NamesCategory = NamesCategory.ParameterUnits,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 16,
                        TabNamesOffset = 18,
                        MaxNameLength = 4,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription
                    {
                        NamesCategory = NamesCategory.StateTexts,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 20,
                        TabNamesOffset = 22,
                        MaxNameLength = 14,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription
                    {
                        NamesCategory = NamesCategory.CommandNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 78,
                        TabNamesOffset = 62,
                        MaxNameLength = 0,
                        ReplaceUnderscores = false,
                        NameItemType = typeof(CommandName)
                    },
                }
            };
        }

        /// <summary>
        /// Loads the value description from specified stream.
        /// </summary>
        /// <param name="value">Value to be loaded.</param>
        /// <param name="valueIndex">Index of the value.</param>
        /// <param name="binaryReader">Binary reader stream.</param>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            // The start/width pairs 0/10, 10/9, 19/9, bit 28 and 29/3 cover all 32 bits of this
            // word with no gap. So maximum ranges from 0 to 1023, and state_mask and text_index
            // from 0 to 511.
            ulong x1 = binaryReader.ReadUInt32();
            int maximum = (int)BitsOperator.GetUInt16(x1, 0, 10);
            int state_mask = (int)BitsOperator.GetUInt16(x1, 10, 9);
            int text_index = (int)BitsOperator.GetUInt16(x1, 19, 9);
            bool other_state = BitsOperator.GetBit(x1, 28);
            int state_index = (int)BitsOperator.GetUInt16(x1, 29, 3);

            // x2 is forwarded as a whole byte. The next byte packs a 5-bit offset (0 to 31) and
            // three flags in bits 5 to 7.
            byte x2 = binaryReader.ReadByte();
            ulong x3 = binaryReader.ReadByte();
            int offset = (int)BitsOperator.GetUInt16(x3, 0, 5);
            bool highlight = BitsOperator.GetBit(x3, 5);
            bool show_Time_Stamp = BitsOperator.GetBit(x3, 6);
            bool allow_Reset = BitsOperator.GetBit(x3, 7);

            // Together these reads consume 10 bytes: 4 + 1 + 1 + 2 + 2.
            int subtable = binaryReader.ReadUInt16();
            int custom_Pic = binaryReader.ReadUInt16();
            // The reader is passed on positioned just after those 10 bytes. When other_state is
            // set, maximum + 1 is passed as the extra state, so maximum 7 passes 8; otherwise null
            // is passed.
            this.SetValueCommonAttributes(value, valueIndex, state_mask, text_index, x2, state_index, highlight, false, maximum, offset, show_Time_Stamp, (int?)subtable, allow_Reset, custom_Pic, other_state ? (int?)(maximum + 1) : null, binaryReader);
        }

        /// <summary>
        /// Loads the parameter description from specified stream.
        /// </summary>
        /// <param name="binaryReader">Binary reader stream.</param>
        /// <param name="parameter">Parameter to be loaded.</param>
        /// <param name="parIndex">Index of the parameter.</param>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            // A parameter record starts with a 16-bit word: maximum in the low 10 bits (0 to
            // 1023), text_index in the next 5 (0 to 31), and factory in bit 15.
            ulong x1 = binaryReader.ReadUInt16();
            int maximum = (int)BitsOperator.GetUInt16(x1, 0, 10);
            int text_index = (int)BitsOperator.GetUInt16(x1, 10, 5);
            bool factory = BitsOperator.GetBit(x1, 15);
            byte x2 = binaryReader.ReadByte();
            // This byte packs a 2-bit padlock state, the all-padlocks bit, a 3-bit state_mask (0
            // to 7) and two flags in bits 6 and 7; x2 before it is forwarded whole.
            ulong x3 = binaryReader.ReadByte();
            int state_padLock = (int)BitsOperator.GetUInt16(x3, 0, 2);
            bool all_Padlocks = BitsOperator.GetBit(x3, 2);
            int state_mask = (int)BitsOperator.GetUInt16(x3, 3, 3);
            bool custom_editor = BitsOperator.GetBit(x3, 6);
            bool show_Time_Stamp = BitsOperator.GetBit(x3, 7);
            int subtable = binaryReader.ReadUInt16();
            int custom_Pic = binaryReader.ReadUInt16();
            // The record takes 8 bytes (2 + 1 + 1 + 2 + 2) before this call. Arguments for fields
            // this format lacks are passed as false or 0.
            this.SetParameterCommonAttributes(binaryReader, parameter, maximum, x2, state_mask, all_Padlocks, parIndex, text_index, custom_editor, subtable, show_Time_Stamp, custom_Pic, false, 0, false, false, factory, false, state_padLock);
        }
    }
}
