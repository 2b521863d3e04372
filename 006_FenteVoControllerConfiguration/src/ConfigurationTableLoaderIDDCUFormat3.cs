/*
 * Reads IDDCU format 3 tables. Header structures sit at shifted offsets, a subtable offset is
 * added, and application versions have four parts. Value and parameter records use wider fields
 * and extra flags. Initialization reuses the Format2 settings and then overrides single offsets.
 * Both record types are 12 bytes long before the common-attribute setters are called.
 */
namespace FenteVo.Controller.Configuration
{
    using Common;
    using Cooperation;
    using Cooperation.IO;
    using GlobalShared;
    using DataTypes;
    using System.Linq;


    /// <summary>
    /// Configuration table loader for IDDCU controller type - format 3 (bigger configuration table, offsets to configuration table structures are different).
    /// </summary>
    public class ConfigurationTableLoaderIDDCUFormat3 : ConfigurationTableLoaderIDDCUFormat2
    {
        public ConfigurationTableLoaderIDDCUFormat3(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode) { }

        /// <summary>
        /// Fills in common configuration table load info.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Base initialization must come first. Most header offsets then move up by two bytes,
            // for example NumValuesCatIOffset from 18 to 20. The group and language descriptors
            // move back by four, from 90 to 86 and from 92 to 88.
            base.StaticInitConfigurationTableLoadInfo();
            _configurationTableLoadInfo.NumValuesCatIOffset = 20;
            _configurationTableLoadInfo.PerValuesCatIOffset = 48;
            _configurationTableLoadInfo.NumParametersCatPOffset = 58;
            _configurationTableLoadInfo.SearchParametersOffset = 70;
            _configurationTableLoadInfo.NumHistFieldsOffset = 74;
            _configurationTableLoadInfo.NumCommandsOffset = 80;
            // This format records no offset for diagnostic names.
            _configurationTableLoadInfo.NumDiagNamesOffset = null;
            _configurationTableLoadInfo.NumGroupsOffset = 84;
            _configurationTableLoadInfo.DescrGroupsItemOffset = 86;
            _configurationTableLoadInfo.DescrLangOffset = 88;
            _configurationTableLoadInfo.SubtablesOffset = 166;
            _configurationTableLoadInfo.StateIndexForNoState = 1023;
            _configurationTableLoadInfo.ApplicationVersionType = ApplicationVersionType.MajorMinorPatchBuild;
            // Keeps the command-name count at the same offset as NumCommandsOffset. Single throws
            // if the collection holds no CommandNames entry or more than one.
            _configurationTableLoadInfo.ConfigurationNamesOffsetCollection.Single(offset => offset.NamesCategory == NamesCategory.CommandNames).NumNamesOffset = 80;
        }

        /// <summary>
        /// Loads the value description from specified stream.
        /// </summary>
        /// <param name="value">Value to be loaded.</param>
        /// <param name="valueIndex">Index of the value.</param>
        /// <param name="binaryReader">Binary reader stream.</param>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            ulong x1 = binaryReader.ReadUInt16();
            int maximum = (int)BitsOperator.GetUInt16(x1, 0, 11);
            // Bit 14 is read as save_to_control_block and passed in the argument position that the
            // older formats fill with the highlight flag.
            bool save_to_control_block = BitsOperator.GetBit(x1, 14);
            bool other_state = BitsOperator.GetBit(x1, 15);

            // state_mask widens to 11 bits here (0 to 2047).
            int state_mask = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 11);

            ulong x3 = binaryReader.ReadUInt16();
            int text_index = (int)BitsOperator.GetUInt16(x3, 0, 10);
            int state_index = (int)BitsOperator.GetUInt16(x3, 13, 3);

            byte x4 = binaryReader.ReadByte();
            ulong x5 = binaryReader.ReadByte();
            // The offset is now 6 bits wide (0 to 63) and takes bit 5, which the older formats
            // read as highlight.
            int offset = (int)BitsOperator.GetUInt16(x5, 0, 6);
            bool show_Time_Stamp = BitsOperator.GetBit(x5, 6);
            bool allow_Reset = BitsOperator.GetBit(x5, 7);

            int subtable = binaryReader.ReadUInt16();

            int custom_Pic = binaryReader.ReadUInt16();

            this.SetValueCommonAttributes(value, valueIndex, state_mask, text_index, x4, state_index, save_to_control_block, false, maximum, offset, show_Time_Stamp, (int?)subtable, allow_Reset, custom_Pic, other_state ? (int?)(maximum + 1) : null, binaryReader);
        }

        /// <summary>
        /// Loads the parameter description from specified stream.
        /// </summary>
        /// <param name="binaryReader">Binary reader stream.</param>
        /// <param name="parameter">Parameter to be loaded.</param>
        /// <param name="parIndex">Index of the parameter.</param>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            // Parameter maxima now get 11 bits of a full word (0 to 2047) instead of a single
            // byte.
            int maximum = (int)BitsOperator.GetUInt16(binaryReader.ReadUInt16(), 0, 11);

            ulong x2 = binaryReader.ReadUInt16();
            int text_index = (int)BitsOperator.GetUInt16(x2, 0, 10);
            bool save_to_control_block = BitsOperator.GetBit(x2, 14);
            bool factory = BitsOperator.GetBit(x2, 15);

            byte x3 = binaryReader.ReadByte();

            int offset = (int)BitsOperator.GetUInt16(binaryReader.ReadByte(), 0, 6);

            // The flag field grows to 16 bits. The padlock state, state_mask and two display flags
            // stay in bits 0 to 7, and direct_Change (bit 8) and all_Padlocks (bit 11) are added.
            // Bits 2, 9, 10 and 12 to 15 are not read.
            ulong x5 = binaryReader.ReadUInt16();
            int state_padLock = (int)BitsOperator.GetUInt16(x5, 0, 2);
            int state_mask = (int)BitsOperator.GetUInt16(x5, 3, 3);
            bool custom_editor = BitsOperator.GetBit(x5, 6);
            bool show_Time_Stamp = BitsOperator.GetBit(x5, 7);
            bool direct_Change = BitsOperator.GetBit(x5, 8);
            bool all_Padlocks = BitsOperator.GetBit(x5, 11);

            int subtable = binaryReader.ReadUInt16();
            int custom_Pic = binaryReader.ReadUInt16();

            // The record takes 2 + 2 + 1 + 1 + 2 + 2 + 2 = 12 bytes before this call.
            this.SetParameterCommonAttributes(binaryReader, parameter, maximum, x3, state_mask, direct_Change, parIndex, offset, custom_editor, subtable, show_Time_Stamp, custom_Pic, save_to_control_block, text_index, factory, false, all_Padlocks, false, state_padLock);
        }
    }
}
