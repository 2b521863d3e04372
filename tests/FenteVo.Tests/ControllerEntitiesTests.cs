/*
 * Decodes controller records (alarm list, history, identification, LEDs and status words) from
 * hand-built bytes. Reasons and prefixes are resolved through the names of a configuration, either
 * assembled in memory with Names or loaded from a table built by ControllerConfigurationTests. The
 * history tests save records back and compare bytes, and the identification test shows a block
 * whose CRC fails is dropped while a good one is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    public class ControllerEntitiesTests
    {
        /// <summary>
        /// Each name becomes a NameDescription holding one string, and its position in the
        /// collection is the index the records refer to.
        /// </summary>
        private static NameDescriptionCollection Names(params string[] names)
        {
            var collection = new NameDescriptionCollection();
            collection.AddRange(names.Select(name => new NameDescription(new List<string> { name }, null)));
            return collection;
        }

        [Fact]
        public void AlarmListIsDecodedThroughTheConfigurationNames()
        {
            var configuration = new ConfigurationTableTerminal
            {
                ConfigurationVersion = new ConfigurationVersion(1, null, 0, ControllerType.RmInternet),
                AllNamesCategories = new AllNamesCategories
                {
                    [NamesCategory.CommonNames] = Names("Low oil", "Overspeed"),
                    [NamesCategory.HistoryPrefixNames] = Names("", "Wrn", "Sd"),
                }
            };
            // The rest of the 32 bytes stays 0xFF, and only the two records written below are
            // expected, so the 0xFFFF words add none.
            var data = Enumerable.Repeat((byte)0xFF, 32).ToArray();
            // The word is 0x4801: reason index 1 picks Overspeed from CommonNames, and prefix
            // index 2 picks Sd.
            BitConverter.GetBytes((ushort)(1 | (1 << 11) | (2 << 13))).CopyTo(data, 0);   // Overspeed, active, not confirmed, Sd
            BitConverter.GetBytes((ushort)(0 | (1 << 12) | (1 << 13))).CopyTo(data, 2);   // Low oil, confirmed, Wrn

            var alarmList = new AlarmList(configuration);
            alarmList.Load(data);

            Assert.Equal(2, alarmList.Records.Count);
            var first = alarmList.Records[0];
            Assert.Equal("Overspeed", first.Reason.Name);
            Assert.Equal("Sd", first.Prefix.Name);
            Assert.True(first.IsActive);
            Assert.False(first.IsConfirmed);
            Assert.Equal("Low oil", alarmList.Records[1].Reason.Name);
            Assert.True(alarmList.Records[1].IsConfirmed);
        }

        [Fact]
        public void HistoryIsDecodedThroughALoadedTable()
        {
            // IL-NT layout: reason word, then six time-stamp bytes of the type the table gives (run hours here).
            var manager = new ConfigurationTableManager();
            manager.LoadFromStream(new MemoryStream(ControllerConfigurationTests.IlntTable("Low oil", "Overspeed")));
            // Eight bytes: reason 1, then 1234 in the low 24 bits and 5 in the top byte, read as
            // 1234 hours 5 minutes, then two zero bytes.
            var data = BitConverter.GetBytes((ushort)1).Concat(BitConverter.GetBytes(1234u | (5u << 24))).Concat(new byte[2]).ToArray();

            var history = new History(manager.Configuration);
            history.Load(data);

            var record = history.Records.Single();
            Assert.Equal("Overspeed", record.Reason.Name);
            Assert.Equal(new TimeSpan(1234, 5, 0), record.TimeStamp.EngineHours);
            Assert.Null(record.TimeStamp.RealTimeClock);
            Assert.False(history.IsRecordIndexSupported);

            // ID layout: the reasons are the table's value names, as the values' own names are.
            manager = new ConfigurationTableManager();
            manager.LoadFromStream(new MemoryStream(ControllerConfigurationTests.IdTable()));
            history = new History(manager.Configuration);
            // The buffer is 9 bytes plus the columns' data lengths, 11 for IdTable's one 2-byte
            // column; it is all zero, so reason index 0 names the first value.
            history.Load(new byte[9 + manager.Configuration.HistoryDescription.Sum((HistoryDescriptionItem item) => item.ComObject.DataLength)]);
            Assert.Equal("Voltage", history.Records.Single().Reason.Name);
        }

        [Fact]
        public void HistoryOfAnIdFormat3TableIsSavedAsItWasLoaded()
        {
            // ID terminal format 3: 12-byte header (14-bit reason, prefix and level byte, nine time-stamp bytes).
            var configuration = new ConfigurationTableTerminal
            {
                ConfigurationVersion = new ConfigurationVersion(1, null, 3, ControllerType.ID),
                AllNamesCategories = new AllNamesCategories
                {
                    [NamesCategory.EvTable] = Names("Low oil", "Overspeed"),
                    [NamesCategory.HistoryPrefixNames] = Names("", "Wrn", "Sd"),
                }
            };
            // An empty history description, so each record is only the 12-byte header.
            configuration.HistoryDescription = new HistoryDescriptionCollection(configuration);
            // Byte 2 holds prefix 2 (Sd) in its low bits and 3 from bit 5 up; the next six bytes
            // are hour, minute, second, day, month and year as two-digit pairs, then three zero
            // bytes.
            var data = BitConverter.GetBytes((ushort)1).Concat(new byte[] { 2 | (3 << 5), 0x12, 0x30, 0x45, 0x15, 0x06, 0x24, 0, 0, 0 }).ToArray();

            var history = new History(configuration);
            history.Load(data);
            var record = history.Records.Single();
            Assert.Equal("Overspeed", record.Reason.Name);
            Assert.Equal("Sd", record.Prefix.Name);
            Assert.Equal(new DateTime(2024, 6, 15, 12, 30, 45), record.TimeStamp.RealTimeClock);

            // Save reproduces all 12 bytes, and the saved bytes load back to the same reason.
            Assert.Equal(data, history.Save());
            history.Load(history.Save());
            Assert.Equal("Overspeed", history.Records.Single().Reason.Name);
        }

        [Fact]
        public void IdentificationKeepsTheEepromsWhoseCrcIsRight()
        {
            var eeprom = new byte[32];
            new byte[] { 1, 2, 3, 4, 0x12, 0x34, 0x56, 0x78, 5, 0 }.CopyTo(eeprom, 0);
            System.Text.Encoding.ASCII.GetBytes("IC-NT").CopyTo(eeprom, 10);
            BitConverter.GetBytes(CyclicRedundancyCheck.CountCRC16(eeprom, 30)).CopyTo(eeprom, 30);
            var damaged = (byte[])eeprom.Clone();
            damaged[10] ^= 1;
            // Layout: bytes 7 and 0x80, the good block, bytes 8 and 0, then the damaged copy whose
            // CRC no longer matches.
            var data = new byte[] { 7, 0x80 }.Concat(eeprom).Concat(new byte[] { 8, 0 }).Concat(damaged).ToArray();

            var identification = (LegacyIdentification)Identification.CreateIdentification(ControllerType.ID);
            identification.Load(data);

            Assert.Equal("IC-NT", identification.HardwareName);
            // The serial number comes from bytes 4 to 7, with the first byte most significant.
            Assert.Equal(0x12345678u, identification.DongleEeprom.SerialNumber);
            Assert.Equal(5, identification.DongleEeprom.HardwareVersion.Version);
            Assert.Equal(7, identification.DongleFeatures.Branch);
            // The damaged block fails its CRC, so IdChipEeprom stays null.
            Assert.Null(identification.IdChipEeprom);
            // The first 36 bytes are the two leading bytes, the good 32-byte block and the next
            // two bytes; Save returns them unchanged.
            Assert.Equal(data.Take(36), identification.Save().Take(36));
        }

        [Fact]
        public void LedsAndBreakerStatesComeFromStatusBits()
        {
            // IGS layout: bit n of the word blinks LED n, bit n + 16 lights it.
            var leds = new LEDs(ControllerType.IGS, null);
            leds.Load(new MemoryStream(BitConverter.GetBytes((1u << 0) | (1u << 17))));
            // Bit 0 blinks LED 0 and bit 17 lights LED 1, giving different IntervalOn values; LED
            // 2 has neither bit and stays at 0.
            Assert.Equal(600u, leds.LEDCollection.LEDList[0].State.IntervalOn);
            Assert.Equal(1000u, leds.LEDCollection.LEDList[1].State.IntervalOn);
            Assert.Equal(0u, leds.LEDCollection.LEDList[2].State.IntervalOn);

            // With only bits 7, 12 and 13 set, the generator and breaker flags checked below are
            // true and IsMcbClosed stays false.
            var status = StatusDW.Load((1u << 7) | (1u << 12) | (1u << 13));
            Assert.True(status.IsGeneratorRunning);
            Assert.True(status.IsGcbUsed);
            Assert.True(status.IsGcbClosed);
            Assert.False(status.IsMcbClosed);

            var state = ControllerState.Load((1u << 4) | (1u << 6));
            Assert.True(state.IsAlarmActive);
            Assert.True(state.IsHornActive);
            Assert.Equal((1u << 4) | (1u << 6), state.Save());
        }
    }
}
