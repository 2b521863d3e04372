/*
 * Reads the format-7 variant of the IGSNT configuration table, in which all addresses are 32-bit
 * and most index fields are wider. It builds its own layout constants and overrides the value,
 * parameter, group and history record readers. The value and parameter readers decode fixed-size
 * records at the reader's position and pass the fields to the shared
 * ConfigurationTableLoaderCommonExtensions setters. The group reader follows a 32-bit pointer to
 * the group's item list, reads the items there and seeks back, so the caller can read the next
 * group record right after the current one.
 */
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Overrides every member that ConfigurationTableLoaderIGSNT overrides, so the only thing it
    /// takes from that class is the constructor chain down to ConfigurationTableLoader.
    /// </summary>
    public class ConfigurationTableLoaderIgsntFormat7 : ConfigurationTableLoaderIGSNT
    {
        public ConfigurationTableLoaderIgsntFormat7(
            ConfigurationTableDelegates delegates,
            TerminalLoadingMode loadingMode) :
                base(delegates, loadingMode)
        {
        }

        /// <summary>
        /// Reads a 10-byte group header (2+1+1+2+4 bytes) and then the group's item list, which is
        /// stored elsewhere; each item takes 4 bytes.
        /// </summary>
        public override void LoadGroupDescriptionFromStream(BinaryReader binaryReader, GroupDescription group, int groupIndex, ConfigurationTableTerminal loadedConfiguration)
        {
            // Group description in internal terminal configuration  
            ulong gr_Conf2 = binaryReader.ReadUInt16();
            // Bits 0–8 give the number of items, from 0 to 511, and bits 13–15 give the contents
            // identification, from 0 to 7.
            int gr_MaxItems = (int)BitsOperator.GetUInt16(gr_Conf2, 0, 9);
            int gr_bitPages = (int)BitsOperator.GetUInt16(gr_Conf2, 13, 3);

            ulong gr_Conf3 = binaryReader.ReadByte();
            int gr_bitMask = (int)BitsOperator.GetUInt16(gr_Conf3, 0, 4);
            bool gr_isInvisIncluded = BitsOperator.GetBit(gr_Conf3, 4);

            // This byte is read only to advance the stream so that the text index comes next.
            binaryReader.ReadByte();

            // The 14-bit text index picks the group's name from the ExternalNames list.
            int gr_TextIndex = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 14);


            IName grName = InternalGetNameReference(NamesCategory.ExternalNames, gr_TextIndex);
            group.Mask = gr_bitMask;
            group.IsInvisibleExternal = gr_isInvisIncluded;
            group.ContentsIdentification = gr_bitPages;
            group.NameDescription = grName;

            // This is an absolute stream position pointing to the item list, not an offset from
            // the current record.
            long itemsPosition = binaryReader.ReadUInt32();

            // save the stream position
            long savedPosition = binaryReader.BaseStream.Position;

            // The position saved beforehand is restored after the loop. Without that, the next
            // group record would be read from the end of this item list.
            binaryReader.BaseStream.Position = itemsPosition;

            // When the item count is 0, the seek still happens but no items are read, and the
            // group stays empty.
            for (int itemIndex = 0; itemIndex < gr_MaxItems; itemIndex++)
            {
                // Bits 0–11 of the first word give the index of the value or parameter (0–4095);
                // which of the two it is depends on bit 4 of the second word.
                int gItem_ComPtrIndex = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 12);
                ulong val_groupItem_Conf4 = (ulong)binaryReader.ReadUInt16();
                // This reuses gr_bitMask for the item's own 4-bit mask; group.Mask was already
                // assigned above, so overwriting it here does not change the group.
                gr_bitMask = (int)BitsOperator.GetUInt16(val_groupItem_Conf4, 0, 4);
                bool val_groupItem_IsParam = BitsOperator.GetBit(val_groupItem_Conf4, 4);

                GroupItemDescription item = new GroupItemDescription();
                // The lookup delegate and the index are passed to the item, not a resolved object,
                // and bit 4 decides whether the parameter table or the value table is searched.
                if (val_groupItem_IsParam)
                {
                    // parameter item
                    item.SetComObject(ConfigurationTableDelegates.FindParameterByIndexDelegate, gItem_ComPtrIndex);
                }
                else
                {
                    // value item
                    item.SetComObject(ConfigurationTableDelegates.FindValueByIndexDelegate, gItem_ComPtrIndex);
                }
                item.Mask = gr_bitMask;

                // Items are added in stream order, so an item's position in the group matches its
                // place in the item list.
                group.Add(item);
            }

            // restore the stream position
            binaryReader.BaseStream.Position = savedPosition;
        }

        /// <summary>
        /// Compared with the IGSNT layout, the header offsets are shifted and the values grow
        /// wider: state indexes are 13 bits, so StateIndexForNoState is 8191 (2^13 − 1), versions
        /// carry a build part, and force-value entries are 4 bytes instead of 2.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            _configurationTableLoadInfo = new ConfigurationTableLoadInfo()
            {
                NumLanguagesOffset = 7,
                ApplVersionOffset = 20,
                NumValuesCatIOffset = 26,
                PerValuesCatIOffset = 54,
                IsSupportedOneTimeCategoryValues = true,
                NumParametersCatPOffset = 68,
                SearchParametersOffset = 80,
                NumHistFieldsOffset = 88,
                NumCommandsOffset = 96,
                NumDiagNamesOffset = 102,
                NumGroupsOffset = 108,
                DescrGroupsItemOffset = 110,
                DescrLangOffset = 114,
                AreAllAddresses32Bit = true,
                StateIndexForNoState = 8191,
                ApplicationVersionType = ApplicationVersionType.MajorMinorPatchBuild,
                IsSupportedConfigurationCreator = true,
                ConfigurationCreatorOffset = 289,
                ConfigurationCreatorVersionType = ApplicationVersionType.MajorMinorPatchBuild,
                LangNameMaxLength = 14,
                DescrLangItemLength = 30,
                DescrNamesItemOffset = 26,
                NamesHeapContentsOffset = 52,
                IsSupportedMaskForComObjectInGroup = true,
                SupportedAccessMode = AccessMode.AccessGroups,
                IsSupportedForceValue = true,
                NumForceValuesOffset = 267,
                SearchForceValuesOffset = 268,
                DescrForceValuesStructLength = 4,
                IsSupportedRunHoursTimeStampFlag = false,
                IsRunHoursTimeStampFlagDeterminedByTimeComObject = false,
                DefaultTimeStampType = FenteVo.Controller.Common.TimeStampType.RunHours,
                ConfigurationNamesOffsetCollection = new System.Collections.Generic.List<ConfigurationNamesOffsetDescription>()
                {
                    new ConfigurationNamesOffsetDescription()
                    {
                        // Here the count and table positions of each category lie six bytes apart
                        // instead of four. Command names again take their count from the header at
                        // offset 96, the same as NumCommandsOffset, and their item length varies,
                        // so MaxNameLength is 0.
                        NamesCategory = NamesCategory.ExternalNames,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 12,
                        TabNamesOffset = 14,
                        MaxNameLength = 14,
                        AreDynamicTextsSupported = true,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.InternalValueNames,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 18,
                        TabNamesOffset = 20,
                        MaxNameLength = 14,
                        AreDynamicTextsSupported = true,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.StateNamesLong,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 24,
                        TabNamesOffset = 26,
                        MaxNameLength = 14,
                        AreDynamicTextsSupported = true,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.StateNamesShort,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 30,
                        TabNamesOffset = 32,
                        MaxNameLength = 8,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.Units,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 36,
                        TabNamesOffset = 38,
                        MaxNameLength = 6,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.Diagnostics,
                        NumNamesIsInHeader = false,
                        NumNamesOffset = 42,
                        TabNamesOffset = 44,
                        MaxNameLength = 14,
                        AreDynamicTextsSupported = true,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },
                    new ConfigurationNamesOffsetDescription()
                    {
                        NamesCategory = NamesCategory.CommandNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 96,
                        TabNamesOffset = 108,
                        MaxNameLength = 0, // lengths are different for each command name item
                        HasLongerPcTexts = true,
                        ReplaceUnderscores = false,
                        NameItemType = typeof(CommandName)
                    },
                }
            };
        }

        /// <summary>
        /// Reads a 12-byte value record, the same size as in IGSNT but with the fields moved: the
        /// write and extended flags now share a word with the text index, and TextMinusOne takes a
        /// whole byte.
        /// </summary>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            // value description in internal terminal configuration
            ulong val_Conf2 = binaryReader.ReadUInt16();
            // The permission count now uses bits 0–13 (0–16383); bit 14 is the unit-states flag
            // and bit 15 marks the extra permission, which is passed on as the count plus one.
            int val_NumOfPerm = (int)BitsOperator.GetUInt16(val_Conf2, 0, 14);
            bool val_AreUnitStatesUsed = BitsOperator.GetBit(val_Conf2, 14);
            bool val_HasExtraPerm = BitsOperator.GetBit(val_Conf2, 15);

            ulong val_Conf4 = binaryReader.ReadUInt16();
            // The text index uses bits 0–12 (0–8191); bit 13 is not read, bit 14 is the write flag
            // and bit 15 is the extended flag.
            int val_TextIndex = (int)BitsOperator.GetUInt16(val_Conf4, 0, 13);
            bool val_IsWrite = BitsOperator.GetBit(val_Conf4, 14);
            bool val_IsExtended = BitsOperator.GetBit(val_Conf4, 15);

            ulong val_Conf6 = binaryReader.ReadUInt16();
            // The state index uses bits 0–12 (0–8191), so the value 8191 is the no-state marker,
            // and the category uses bits 13–15.
            int val_StateIndex = (int)BitsOperator.GetUInt16(val_Conf6, 0, 13);
            int val_Category = (int)BitsOperator.GetUInt16(val_Conf6, 13, 3);

            byte val_AccessMask = binaryReader.ReadByte();
            // TextMinusOne is the whole byte here, so it can range from 0 to 255 instead of 0 to
            // 31.
            int val_TextMinusOne = binaryReader.ReadByte();

            int val_LongTextIndex = binaryReader.ReadUInt16();
            int val_NumOfPermItems = binaryReader.ReadUInt16();

            ConfigurationTableLoaderCommonExtensions.SetValueCommonAttributes(this, value, valueIndex,
                val_TextIndex,
                val_StateIndex,
                val_AccessMask,
                val_Category,
                val_AreUnitStatesUsed,
                false,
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
        /// Reads a 12-byte parameter record (2+2+1+1+2+2+2 bytes) and passes the reader on to
        /// SetParameterCommonAttributes.
        /// </summary>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            ulong val_Conf2 = binaryReader.ReadUInt16();
            int val_NumOfPerm = (int)BitsOperator.GetUInt16(val_Conf2, 0, 14);
            bool val_AreUnitStatesUsed = BitsOperator.GetBit(val_Conf2, 14);
            bool val_AreLimitFlagsUsed = BitsOperator.GetBit(val_Conf2, 15);

            // The category widens to bits 0–9 (0–1023); bits 10–13 are not read, and bits 14 and
            // 15 hold the Modbus flags.
            ulong val_Conf4 = binaryReader.ReadUInt16();
            int val_Category = (int)BitsOperator.GetUInt16(val_Conf4, 0, 10);
            bool val_Modbus32 = BitsOperator.GetBit(val_Conf4, 14);
            bool val_Modbus64 = BitsOperator.GetBit(val_Conf4, 15);

            byte val_AccessMask = binaryReader.ReadByte();
            // The module count now takes a whole byte (0–255) instead of a 5-bit field.
            int val_NumOfModules = binaryReader.ReadByte();

            // Bits 0–7 are laid out as in the IGSNT format byte; this layout adds the write flag
            // at bit 8 and the extended flag at bit 11.
            ulong val_Conf8 = binaryReader.ReadUInt16();
            int val_prec = (int)BitsOperator.GetUInt16(val_Conf8, 0, 3);
            int val_decpl = (int)BitsOperator.GetUInt16(val_Conf8, 3, 3);
            bool val_IsUnsigned = BitsOperator.GetBit(val_Conf8, 6);
            bool val_IsInteger = BitsOperator.GetBit(val_Conf8, 7);
            bool val_IsWrite = BitsOperator.GetBit(val_Conf8, 8);
            bool val_IsExtended = BitsOperator.GetBit(val_Conf8, 11);

            int val_TextIndex = binaryReader.ReadUInt16();
            int val_DefActionOrSaveProt = binaryReader.ReadUInt16();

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

        /// <summary>
        /// Each history item is two 16-bit words, 4 bytes in all: a 12-bit value index (0–4095) and
        /// a 10-bit attribute (0–1023). The upper bits of each word are dropped before
        /// CommonSetHistItem fills the item.
        /// </summary>
        internal override void LoadHistoryItemDescriptionFromStream(ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableLoadInfo configurationOffsets, int histIndex, HistoryDescriptionItem histItem)
        {
            int i_value = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 12);
            int i_attrib = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 10);
            ConfigurationTableLoaderCommonExtensions.CommonSetHistItem(loader, histItem, i_value, i_attrib, histIndex);
        }
    }
}
