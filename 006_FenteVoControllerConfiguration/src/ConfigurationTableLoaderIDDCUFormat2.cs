/*
 * Reads IDDCU format 2 tables. It reuses the IDDCU header and name-table layout and changes only
 * the no-state index and the per-record bit layouts. Value records grow to 12 bytes because
 * maximum, state_mask and text_index each get their own 16-bit word. Parameter records grow to 10
 * bytes. Format3 derives from this class and builds on this initialization.
 */
namespace FenteVo.Controller.Configuration
{
    using Cooperation;
    using Cooperation.IO;
    using DataTypes;
    using System;
    using System.Linq;


    /// <summary>
    /// Configuration table loader for IDDCU controller type - format 2 (value and parameter descriptions have got blocked order).
    /// </summary>
    public class ConfigurationTableLoaderIDDCUFormat2 : ConfigurationTableLoaderIDDCU
    {
        public ConfigurationTableLoaderIDDCUFormat2(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode) { }

        /// <summary>
        /// Fills in common configuration table load info.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Must run first, because the base replaces the whole load-info object. The value 1023
            // is the 10-bit maximum, matching the 10-bit state_mask and text_index fields of this
            // format.
            base.StaticInitConfigurationTableLoadInfo();
            _configurationTableLoadInfo.StateIndexForNoState = 1023;
        }

        /// <summary>
        /// Loads the value description from specified stream.
        /// </summary>
        /// <param name="value">Value to be loaded.</param>
        /// <param name="valueIndex">Index of the value.</param>
        /// <param name="binaryReader">Binary reader stream.</param>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            // Maximum now uses the low 11 bits (0 to 2047) and other_state the top bit 15; bits 11
            // to 14 are not read.
            ulong x1 = binaryReader.ReadUInt16();
            int maximum = (int)BitsOperator.GetUInt16(x1, 0, 11);
            bool other_state = BitsOperator.GetBit(x1, 15);

            int state_mask = (int)BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 10);

            // text_index is the low 10 bits of this word and state_index the top three bits, 13 to
            // 15.
            ulong x3 = binaryReader.ReadUInt16();
            int text_index = (int)BitsOperator.GetUInt16(x3, 0, 10);
            int state_index = (int)BitsOperator.GetUInt16(x3, 13, 3);

            byte x4 = binaryReader.ReadByte();
            ulong x5 = binaryReader.ReadByte();
            int offset = (int)BitsOperator.GetUInt16(x5, 0, 5);
            bool highlight = BitsOperator.GetBit(x5, 5);
            bool show_Time_Stamp = BitsOperator.GetBit(x5, 6);
            bool allow_Reset = BitsOperator.GetBit(x5, 7);

            int subtable = binaryReader.ReadUInt16();

            int custom_Pic = binaryReader.ReadUInt16();

            // As in the base format, a set other_state passes maximum + 1, so maximum 2047 passes
            // 2048.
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
            // Here text_index takes the low 11 bits of the first word and maximum is a whole byte,
            // which limits parameter maxima to 0 to 255.
            ulong x1 = binaryReader.ReadUInt16();
            int text_index = (int)BitsOperator.GetUInt16(x1, 0, 11);
            bool factory = BitsOperator.GetBit(x1, 15);
            byte maximum = binaryReader.ReadByte();

            ulong x3 = binaryReader.ReadByte();
            int state_padLock = (int)BitsOperator.GetUInt16(x3, 0, 2);
            int state_mask = (int)BitsOperator.GetUInt16(x3, 3, 3);
            bool custom_editor = BitsOperator.GetBit(x3, 6);
            bool show_Time_Stamp = BitsOperator.GetBit(x3, 7);

            // This byte is read only to move the reader to the next field; its content is not
            // used.
            binaryReader.ReadByte();

            ulong x6 = binaryReader.ReadByte();
            bool all_Padlocks = BitsOperator.GetBit(x6, 0);
            // all_Padlocks is bit 0 and offset is bits 3 to 7 (0 to 31); bits 1 and 2 are not
            // read.
            int offset = (int)BitsOperator.GetUInt16(x6, 3, 5);

            int subtable = binaryReader.ReadUInt16();
            int custom_Pic = binaryReader.ReadUInt16();

            this.SetParameterCommonAttributes(binaryReader, parameter, text_index, maximum, state_mask, all_Padlocks, parIndex, offset, custom_editor, subtable, show_Time_Stamp, custom_Pic, false, 0, false, false, factory, false, state_padLock);
        }
    }
}
