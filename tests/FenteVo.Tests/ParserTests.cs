/*
 * Exercises ControllerManager's parsing of raw controller data over configuration tables built by
 * ControllerConfigurationTests.IdTable and IgsntTable. Values, parameters, alarm lists, history
 * records, periphery modules and update flags are each parsed from hand-built byte arrays. Number
 * reads a parsed item's Data as the library's Decimal type so that it can be compared as a double.
 * GetXsd, GetControllerType and CheckUpdate are static and are called without a table.
 */
using System;
using System.Linq;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using FenteVo.Parser;
using Xunit;
using Decimal = FenteVo.Controller.DataTypes.Decimal;

namespace FenteVo.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// The cast throws if Data holds another type, so Number suits numeric objects only.
        /// </summary>
        private static double Number(CommunicationObjectWithData item) => ((Decimal)item.Data).ToDouble();

        [Fact]
        public void ValuesAreParsedFromTheirCategoryOrFromAllData()
        {
            // Voltage (8202, 2 bytes, no state) in category I, 8203 (1 byte, state) in category II.
            var table = ControllerConfigurationTests.IdTable(t => t.U16(18, 1).U16(20, 1).U16(28, 2).U16(30, 1).U16(38, 0).U16(40, 1));
            var manager = new ControllerManager(table, ControllerType.ID);

            // 0xE8, 0x03 is 1000 little-endian and comes out as 100.0 for 8202, so the voltage has
            // one decimal place; the remaining bytes 7, 0 give 7 for 8203.
            var all = manager.ParseValuesData((ushort)ConfigurationTable.ValuesData, new byte[] { 0xE8, 0x03, 7, 0 });
            Assert.Equal(new[] { 8202, 8203 }, all.Select(value => value.Description.Number));
            Assert.Equal(new[] { 100.0, 7 }, all.Select(Number));

            // Only 8203 comes out of DisplayedAlarms, with the value 9 read from the bytes 0xFF,
            // 9, 0.
            var alarms = manager.ParseValuesData((ushort)ConfigurationTable.DisplayedAlarms, new byte[] { 0xFF, 9, 0 }, 1);
            Assert.Equal(8203, alarms.Single().Description.Number);
            Assert.Equal(9, Number(alarms.Single()));
            // ParametersP is not accepted by ParseValuesData and is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => manager.ParseValuesData((ushort)ConfigurationTable.ParametersP, new byte[4]));
        }

        [Fact]
        public void ParametersAreParsedFromTheirData()
        {
            var manager = new ControllerManager(ControllerConfigurationTests.IdTable());
            // 0xFB, 0xFF is -5 as a little-endian signed 16-bit number, which with one decimal
            // place gives -0.5; four zero bytes come before it.
            var data = new byte[] { 0, 0, 0, 0, 0xFB, 0xFF };

            var parameter = manager.ParseParametersData((ushort)ConfigurationTable.ParametersP, data).Single();
            Assert.Equal(8276, parameter.Description.Number);
            Assert.Equal(-0.5, Number(parameter));
            // Parsing 8276 by its number from just its two bytes gives the same -0.5.
            Assert.Equal(-0.5, ((Decimal)manager.ParseCommunicationObjectData(8276, new byte[] { 0xFB, 0xFF }, null)).ToDouble());
            // This table has no parameter in ParametersR, so the same data yields nothing.
            Assert.Empty(manager.ParseParametersData((ushort)ConfigurationTable.ParametersR, data));
        }

        [Fact]
        public void DescriptionsAreExportedAsXmlWithTheirSchema()
        {
            var manager = new ControllerManager(ControllerConfigurationTests.IdTable());

            Assert.Contains("name=\"ArrayOfControllerComObject\"", ControllerManager.GetXsd(ParserXmlType.Values));
            Assert.Contains("<Number>8203</Number>", manager.GetXml(ParserXmlType.Values));
            Assert.Contains("<DateFormat>DayMonthYear</DateFormat>", manager.GetXml(ParserXmlType.Languages));
        }

        [Fact]
        public void AlarmListIsParsedThroughTheTableNames()
        {
            // IGS-NT layout: a used dword (bit 31, occurred 3 times), then kind 7 (own alarm), reason 1, active.
            var manager = new ControllerManager(ControllerConfigurationTests.IgsntTable(ControllerType.InteliGenNtc, "Low oil", "Overspeed"));
            // Bytes after the first record stay 0xFF, and Single() requires that only one record
            // comes out.
            var data = Enumerable.Repeat((byte)0xFF, 32).ToArray();
            // (1<<31)|(3<<24) is 0x83000000: the used bit plus a count of 3 in the top byte's
            // lower bits.
            BitConverter.GetBytes((1u << 31) | (3u << 24)).CopyTo(data, 0);
            // 7 | 1<<3 | 1<<14 is 0x400F; reason 1 selects the second table name, Overspeed.
            BitConverter.GetBytes((ushort)(7 | (1 << 3) | (1 << 14))).CopyTo(data, 4);

            var alarm = manager.ParseAlarmList(data, null).Records.Single();

            Assert.Equal("Overspeed", alarm.Reason.Name);
            Assert.Equal((byte)3, alarm.Occurred);
            Assert.True(alarm.IsActive);
            Assert.False(alarm.IsConfirmed);
        }

        [Fact]
        public void HistoryIsParsedThroughTheTableNames()
        {
            // IGS-NT layout: reason word, seven clock bytes (BCD), then the 57 bytes of the text record area.
            var manager = new ControllerManager(ControllerConfigurationTests.IgsntTable(ControllerType.IGSNT, "Low oil", "Overspeed"));
            var data = new byte[66];
            // Reason word 1 selects the second name, Overspeed.
            BitConverter.GetBytes((ushort)1).CopyTo(data, 0);
            // The BCD bytes run hour, minute, second, day, month and two-digit year, which matches
            // the expected timestamp; the seventh clock byte stays zero.
            new byte[] { 0x12, 0x34, 0x56, 0x13, 0x12, 0x26 }.CopyTo(data, 2);

            var record = manager.ParseHistory(data).Records.Single();

            Assert.Equal("Overspeed", record.Reason.Name);
            Assert.Null(record.Prefix);
            Assert.Equal(new DateTime(2026, 12, 13, 12, 34, 56), record.TimeStamp.RealTimeClock);
            Assert.False(record.IsInvalid);
        }

        [Fact]
        public void ControllerTypeComesFromTheFirmwareIdentification()
        {
            // The identification byte equals the IL3 enum value, and the type is read back from
            // it.
            Assert.Equal(ControllerType.IL3, ControllerManager.GetControllerType(new byte[4], null, new[] { (byte)ControllerType.IL3 }));
        }

        [Fact]
        public void CheckUpdateNamesTheItemsThatChanged()
        {
            // Bits 3, 8, 13 and 16 of a 32-bit state come after two leading bytes, and the offset
            // 2 passed to CheckUpdate skips those bytes.
            uint state = (1u << 3) | (1u << 8) | (1u << 13) | (1u << 16);
            var data = new byte[2].Concat(BitConverter.GetBytes(state)).ToArray();

            Assert.Equal(UpdateItem.History | UpdateItem.ParametersP | UpdateItem.AlarmList | UpdateItem.DiagnosticCodes, ControllerManager.CheckUpdate(data, 2));
            // Four zero bytes at the default offset set no flag.
            Assert.Equal((UpdateItem)0, ControllerManager.CheckUpdate(new byte[4]));
        }

        [Fact]
        public void PeripheryModulesAreNamedFromTheModuleNames()
        {
            var manager = new ControllerManager(ControllerConfigurationTests.IdTable());

            // After two leading bytes come two four-byte entries that differ in their third byte,
            // 17 and 99; the first is named CU-4, and the second has no name and comes back as
            // N/A.
            var modules = manager.ParsePeripheryModules(new byte[] { 0, 2, 0x12, 0x10, 17, 1, 0x12, 0x10, 99, 2 });

            Assert.Equal(new[] { "CU-4", "N/A" }, modules.Select(module => module.ModuleName));
        }
    }
}
