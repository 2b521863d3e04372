/*
 * Reads ID mobile format 1 tables. It derives directly from the general loader, not from the IDDCU
 * classes, so it builds its whole load-info object here. Value records are 12 bytes and parameter
 * records 10 bytes. Each is decoded field by field from the shared reader and then passed, with
 * the reader, to the base setters. Layout changes in the IDDCU loaders are not inherited here.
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
    /// Configuration table loader for ID mobile controller type - format 1 (it is the same as for IDDCU format 2 except for some byte positions).
    /// </summary>
    public class ConfigurationTableLoaderIDMobileFormat1 : ConfigurationTableLoader
    {
        /// <summary>
        /// Passes its arguments unchanged to the general loader.
        /// </summary>
        public ConfigurationTableLoaderIDMobileFormat1(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode) { }

        /// <summary>
        /// Fills in common configuration table load info.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Nothing is inherited from the IDDCU initialization, so every offset is spelled out
            // here. Compared with IDDCU, only StateIndexForNoState (1023 instead of 511) and the
            // command-name TabNamesOffset (54 instead of 62) differ. That makes this table the
            // same as mobile format 0's apart from the no-state index.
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
                StateIndexForNoState = 1023,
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
                        // Six categories pair a count with a table two bytes later. CommandNames
                        // instead takes its count from header offset 78, the same offset as
                        // NumCommandsOffset.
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
                        TabNamesOffset = 54,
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
            // Maximum takes the low 11 bits of the first word (0 to 2047) and other_state the top
            // bit 15.
            ulong x1 = binaryReader.ReadUInt16();
            int maximum = (int)BitsOperator.GetUInt16(x1, 0, 11);
            bool other_state = BitsOperator.GetBit(x1, 15);

            // state_mask uses 11 bits here, one more than IDDCU format 2 reads from the same word.
            int state_mask = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 11);

            // text_index is the low 10 bits and state_index bits 13 to 15; bits 10 to 12 are not
            // read.
            ulong x3 = binaryReader.ReadUInt16();
            int text_index = (int)BitsOperator.GetUInt16(x3, 0, 10);
            int state_index = (int)BitsOperator.GetUInt16(x3, 13, 3);

            byte x4 = binaryReader.ReadByte();
            ulong x5 = binaryReader.ReadByte();
            // The flag byte keeps a 5-bit offset (0 to 31), with the highlight, time stamp and
            // reset flags in bits 5 to 7.
            int offset = (int)BitsOperator.GetUInt16(x5, 0, 5);
            bool highlight = BitsOperator.GetBit(x5, 5);
            bool show_Time_Stamp = BitsOperator.GetBit(x5, 6);
            bool allow_Reset = BitsOperator.GetBit(x5, 7);

            int subtable = binaryReader.ReadUInt16();

            int custom_Pic = binaryReader.ReadUInt16();

            // When other_state is set, maximum + 1 is passed as the extra state, so maximum 10
            // passes 11; otherwise null is passed.
            this.SetValueCommonAttributes(value, valueIndex, state_mask, text_index, x4, state_index, highlight, false, maximum, offset, show_Time_Stamp, (int?)subtable, allow_Reset, custom_Pic, other_state ? (int?)(maximum + 1) : null, binaryReader);
        }

        /// <summary>
        /// Loads the parameter description from specified stream.
        /// </summary>
        /// <param name="binaryReader">Binary reader stream.</param>
        /// <param name="parameter">Parameter to be loaded.</param>
        /// <param name="parIndex">Index of the parameter.</param>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            // text_index takes the low 12 bits (0 to 4095), one more than IDDCU format 2. Maximum
            // follows as a single byte (0 to 255).
            ulong x1 = binaryReader.ReadUInt16();
            int text_index = (int)BitsOperator.GetUInt16(x1, 0, 12);
            bool factory = BitsOperator.GetBit(x1, 15);
            byte maximum = binaryReader.ReadByte();

            ulong x3 = binaryReader.ReadByte();
            int state_padLock = (int)BitsOperator.GetUInt16(x3, 0, 2);
            int state_mask = (int)BitsOperator.GetUInt16(x3, 3, 3);
            bool custom_editor = BitsOperator.GetBit(x3, 6);
            bool show_Time_Stamp = BitsOperator.GetBit(x3, 7);

            // This byte is read only to advance the reader to the next field.
            binaryReader.ReadByte();

            // all_Padlocks is bit 0 and offset is bits 3 to 7 (0 to 31); bits 1 and 2 are not
            // read.
            ulong x6 = binaryReader.ReadByte();
            bool all_Padlocks = BitsOperator.GetBit(x6, 0);
            int offset = (int)BitsOperator.GetUInt16(x6, 3, 5);

            int subtable = binaryReader.ReadUInt16();
            int custom_Pic = binaryReader.ReadUInt16();

            // The record takes 10 bytes (2 + 1 + 1 + 1 + 1 + 2 + 2) before this call hands the
            // decoded fields and the reader to the base setter.
            this.SetParameterCommonAttributes(binaryReader, parameter, text_index, maximum, state_mask, all_Padlocks, parIndex, offset, custom_editor, subtable, show_Time_Stamp, custom_Pic, false, 0, false, false, factory, false, state_padLock);
        }
    }
}
