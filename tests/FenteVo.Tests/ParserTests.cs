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
        private static double Number(CommunicationObjectWithData item) => ((Decimal)item.Data).ToDouble();

        [Fact]
        public void ValuesAreParsedFromTheirCategoryOrFromAllData()
        {
            // Voltage (8202, 2 bytes, no state) in category I, 8203 (1 byte, state) in category II.
            var table = ControllerConfigurationTests.IdTable(t => t.U16(18, 1).U16(20, 1).U16(28, 2).U16(30, 1).U16(38, 0).U16(40, 1));
            var manager = new ControllerManager(table, ControllerType.ID);

            var all = manager.ParseValuesData((ushort)ConfigurationTable.ValuesData, new byte[] { 0xE8, 0x03, 7, 0 });
            Assert.Equal(new[] { 8202, 8203 }, all.Select(value => value.Description.Number));
            Assert.Equal(new[] { 100.0, 7 }, all.Select(Number));

            var alarms = manager.ParseValuesData((ushort)ConfigurationTable.DisplayedAlarms, new byte[] { 0xFF, 9, 0 }, 1);
            Assert.Equal(8203, alarms.Single().Description.Number);
            Assert.Equal(9, Number(alarms.Single()));
            Assert.Throws<ArgumentException>(() => manager.ParseValuesData((ushort)ConfigurationTable.ParametersP, new byte[4]));
        }

        [Fact]
        public void ParametersAreParsedFromTheirData()
        {
            var manager = new ControllerManager(ControllerConfigurationTests.IdTable());
            var data = new byte[] { 0, 0, 0, 0, 0xFB, 0xFF };

            var parameter = manager.ParseParametersData((ushort)ConfigurationTable.ParametersP, data).Single();
            Assert.Equal(8276, parameter.Description.Number);
            Assert.Equal(-0.5, Number(parameter));
            Assert.Equal(-0.5, ((Decimal)manager.ParseCommunicationObjectData(8276, new byte[] { 0xFB, 0xFF }, null)).ToDouble());
            Assert.Empty(manager.ParseParametersData((ushort)ConfigurationTable.ParametersR, data));
        }

        [Fact]
        public void DescriptionsAreExportedAsXmlWithTheirSchema()
        {
            var manager = new ControllerManager(ControllerConfigurationTests.IdTable());

            Assert.Contains("name=\"ArrayOfControllerComObject\"", ControllerManager.GetXsd(ParserXmlType.Values));
            Assert.Contains("<Number>8203</Number>", manager.GetXml(ParserXmlType.Values));
        }

        [Fact]
        public void ControllerTypeComesFromTheFirmwareIdentification()
        {
            Assert.Equal(ControllerType.IL3, ControllerManager.GetControllerType(new byte[4], null, new[] { (byte)ControllerType.IL3 }));
        }

        [Fact]
        public void CheckUpdateNamesTheItemsThatChanged()
        {
            uint state = (1u << 3) | (1u << 8) | (1u << 13) | (1u << 16);
            var data = new byte[2].Concat(BitConverter.GetBytes(state)).ToArray();

            Assert.Equal(UpdateItem.History | UpdateItem.ParametersP | UpdateItem.AlarmList | UpdateItem.DiagnosticCodes, ControllerManager.CheckUpdate(data, 2));
            Assert.Equal((UpdateItem)0, ControllerManager.CheckUpdate(new byte[4]));
        }

        [Fact]
        public void PeripheryModulesAreNamedFromTheModuleNames()
        {
            var manager = new ControllerManager(ControllerConfigurationTests.IdTable());

            var modules = manager.ParsePeripheryModules(new byte[] { 0, 2, 0x12, 0x10, 17, 1, 0x12, 0x10, 99, 2 });

            Assert.Equal(new[] { "CU-4", "N/A" }, modules.Select(module => module.ModuleName));
        }
    }
}
