/*
 * Builds configuration tables byte by byte with TableBuilder and checks that
 * ConfigurationTableManager turns them into descriptions of languages, names, values, setpoints,
 * groups, history and commands. IdTable, IgsntTable and IlntTable lay out small tables in
 * different controller layouts, and ControllerEntitiesTests uses them too. Finish must come last,
 * since it stores the CRC over whatever has been written so far. Other tests show that a changed
 * byte, an unknown format or an unknown controller type is refused. They also show that the static
 * header helpers read the format bytes and CRC width, and which access mode, history time-stamp
 * type and extra collections the manager picks for an empty table of each family.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using Xunit;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;

namespace FenteVo.Tests
{
    public class ControllerConfigurationTests
    {
        /// <summary>
        /// Builds a configuration table: little-endian fields at their offsets, CRC16 over all bytes
        /// after the first four (stored in the first two).
        /// </summary>
        internal class TableBuilder
        {
            /// <summary>
            /// The table being built; Finish returns this same array, not a copy.
            /// </summary>
            public readonly byte[] Bytes;

            /// <summary>
            /// Byte 4 holds the configuration format (1), byte 5 the terminal format and byte 6 the
            /// controller type, as HeaderHelpersReadVersionFormatAndCrcWidth reads them back; every
            /// other byte starts at zero.
            /// </summary>
            public TableBuilder(int length, ControllerType type, byte format)
            {
                Bytes = new byte[length];
                Bytes[4] = 1;
                Bytes[5] = format;
                Bytes[6] = (byte)type;
            }

            /// <summary>
            /// Each writer returns the builder so calls chain; Text writes ASCII with no
            /// terminator, and the zero bytes already in the array follow it.
            /// </summary>
            public TableBuilder U8(int offset, int value) { Bytes[offset] = (byte)value; return this; }
            public TableBuilder U16(int offset, int value) { BitConverter.GetBytes((ushort)value).CopyTo(Bytes, offset); return this; }
            public TableBuilder U32(int offset, uint value) { BitConverter.GetBytes(value).CopyTo(Bytes, offset); return this; }
            public TableBuilder Text(int offset, string text) { Encoding.ASCII.GetBytes(text).CopyTo(Bytes, offset); return this; }

            /// <summary>
            /// Takes the CRC only after every other field is written and stores it as a 32-bit
            /// field at offset 0, so any later change to the array leaves it stale, as the
            /// damaged-table test needs.
            /// </summary>
            public byte[] Finish()
            {
                var data = Bytes.Skip(4).ToArray();
                U32(0, CyclicRedundancyCheck.CountCRC16(data, (uint)data.Length));
                return Bytes;
            }
        }

        /// <summary>
        /// An ID (IDDCU layout) table: one language, two values, one setpoint, a group, a history column, a command.
        /// </summary>
        internal static byte[] IdTable(Action<TableBuilder> change = null)
        {
            // Offsets are absolute; pointer fields hold positions such as 100, 200, 210 and 300
            // where the matching records are written below, and change runs just before Finish so
            // a caller can overwrite any field and still get a valid CRC.
            var t = new TableBuilder(400, ControllerType.ID, 0);
            t.U8(7, 1).U8(14, 3).U8(15, 2).U8(16, 7).U8(17, 9);                    // languages; version 3.2, branch 7, application 9
            // values: counts 2,0,0,0 + one-time 0; lengths 3,0,0,0 + 0; state lengths 1,0,0 + 0; periods; pointers
            t.U16(18, 2).U16(28, 3).U16(38, 1).U16(46, 100).U16(48, 200).U16(50, 300).U16(52, 200).U16(54, 210);
            t.U16(200, 8202).U16(202, 8203);
            t.U32(210, (511u << 19) | (1u << 29)).U8(214, 0x02).U16(216, 0).U16(218, 1000);   // Unsigned16, 1 decimal, no state, 0..1000
            t.U32(220, (2u << 10) | 1).U8(224, 0x01).U16(226, 0).U16(228, 255);                   // Unsigned8 at data index 2, state 0, name 1
            // setpoints: P 1, R 0; lengths 2,0; pointers
            t.U16(56, 1).U16(62, 2).U16(68, 230).U16(70, 232);
            // 0xFFF6 is -10 as a signed 16-bit number, the low limit the test expects, and 100 is
            // the high limit.
            t.U16(230, 8276).U16(232, 0x8000 | 4).U8(234, 0x03).U8(235, (1 << 3) | 2).U16(236, 0xFFF6).U16(238, 100);
            t.U16(86, 1).U16(90, 250);                                                           // groups
            // The group's item words at 260 are 1 and 0x8000, which the test resolves to the
            // second value and the first setpoint.
            t.U8(250, 2).U8(251, 0x13).U16(252, (2 << 11) | 5).U16(254, 260).U16(260, 1).U16(262, 0x8000);
            t.U16(72, 1).U16(76, 270).U16(270, 0).U16(272, 0);                                  // history
            t.U16(78, 1).U16(80, 280).U8(280, 5).U8(281, 1);                                    // commands
            // language item at 100, its names block at 300: value names (fixed 14 bytes), command names (length, number, text)
            t.U16(92, 100).Text(100, "English").U32(114, 0x0409).U8(118, 1).U8(119, 0x80).U32(126, 300);
            // Offsets in the names block count from its start at 300: value names begin at 300 +
            // 30 = 330, 14 bytes apart (330, 344), and command names at 300 + 90 = 390.
            t.U16(300, 2).U16(302, 30).Text(330, "Voltage").Text(344, "Current").U16(362, 90);
            t.U8(390, 0x15).U16(391, 8202).Text(393, "Start");
            change?.Invoke(t);
            return t.Finish();
        }

        /// <summary>
        /// An IGS-NT layout table: one language whose external names (14 bytes each) are the given names.
        /// </summary>
        internal static byte[] IgsntTable(ControllerType type, params string[] names)
        {
            var t = new TableBuilder(400, type, 0);
            // The language fields sit the same 18 and 19 bytes from the item's start as in
            // IdTable; the names pointer at 128 leads to 240, which stores the count and 60, and
            // 240 + 60 = 300 is where the names are written.
            t.U8(7, 1).U16(90, 100).Text(100, "English").U8(118, 1).U8(119, 0x80).U32(128, 240);
            t.U16(240, names.Length).U16(242, 60);
            for (var i = 0; i < names.Length; i++) t.Text(300 + 14 * i, names[i]);
            return t.Finish();
        }

        /// <summary>
        /// An IL-NT layout table: one language whose in/out names (14 bytes each) are the given names.
        /// </summary>
        internal static byte[] IlntTable(params string[] names)
        {
            var t = new TableBuilder(400, ControllerType.ILNT, 0);
            // Here the language item starts at 200, so its fields move to 218, 219 and 220, and
            // the name count goes at 74.
            t.U8(7, 1).U16(80, 200).Text(200, "English").U8(218, 1).U8(219, 0x80).U32(220, 300).U16(74, names.Length);
            for (var i = 0; i < names.Length; i++) t.Text(300 + 14 * i, names[i]);
            return t.Finish();
        }

        /// <summary>
        /// Runs the manager's full load, which the refusal tests expect to throw for a bad CRC or
        /// an unsupported format.
        /// </summary>
        private static ConfigurationTableManager Load(byte[] table)
        {
            var manager = new ConfigurationTableManager();
            manager.LoadFromStream(new MemoryStream(table));
            return manager;
        }

        [Fact]
        public void ManagerLoadsTheDescriptionsOfATable()
        {
            var cfg = Load(IdTable()).Configuration;
            // The same object seen through IConfigurationTerminal, which the value, setpoint,
            // history and command lookups below use.
            IConfigurationTerminal terminal = cfg;

            Assert.Equal(ControllerType.ID, cfg.ConfigurationVersion.ControllerType);
            Assert.Equal(0, cfg.ConfigurationVersion.ConfigFormatTerminal);
            Assert.Equal(new ApplicationVersion((ushort)3, (ushort)2), cfg.ApplicationInfo.Version);
            Assert.Equal(7, cfg.ApplicationInfo.Branch);
            Assert.Equal(9, cfg.ApplicationInfo.Application);
            Assert.Equal(AccessMode.PasswordLevels, cfg.AccessMode);

            var language = cfg.LanguagesDescription.Single();
            Assert.Equal("English", language.Name);
            Assert.Equal(0x0409u, language.Identification);
            Assert.Equal(LocalSettings.TimeFormat24Hour, language.DateTimeFormat);
            Assert.Equal(new[] { "Voltage", "Current" }, cfg.AllNamesCategories[NamesCategory.CommonNames].Select(name => name.Name));
            var commandName = (CommandName)cfg.AllNamesCategories[NamesCategory.CommandNames].Single();
            Assert.Equal("Start", commandName.Name);
            Assert.Equal(8202, commandName.ComObjNumber);

            var voltage = terminal.ValuesDescription.FindComObject(8202);
            Assert.Equal("Voltage", voltage.Name);
            Assert.Equal(DataTypeIdentifier.Unsigned16, voltage.DataTypeIdentifier);
            Assert.Equal(2, voltage.DataLength);
            Assert.Equal(1, voltage.DecimalPlaces);
            Assert.False(voltage.HasState);
            Assert.Equal(1000, voltage.HighLimit.ConstValue);
            var second = cfg.ValuesDescription[1];
            Assert.Equal("Current", second.Name);
            Assert.Equal(2, second.DataIndex);
            Assert.Equal(0, second.StateIndex);
            Assert.Equal(200, cfg.ValuesDescription.GetPeriodByCategory(ValueCategory.Second));

            var setpoint = terminal.ParametersDescription.FindComObject(8276);
            Assert.Equal(DataTypeIdentifier.Signed16, setpoint.DataTypeIdentifier);
            Assert.Equal(4, setpoint.DataIndex);
            Assert.Equal(-10, setpoint.LowLimit.ConstValue);
            Assert.Equal(100, setpoint.HighLimit.ConstValue);
            Assert.Equal(2, setpoint.AccessLevel);
            Assert.True(setpoint.IsRestored);
            Assert.Null(setpoint.ForceValueItemsDescription);

            var group = cfg.GroupsDescription[0];
            Assert.Equal(3, group.Mask);
            Assert.True(group.IsInvisibleExternal);
            Assert.Equal(2, group.ContentsIdentification);
            // Assert.Same shows that group items refer to the very description objects in the
            // value and setpoint collections.
            Assert.Same(second, group[0].ComObject);
            Assert.Same(cfg.ParametersDescription[0], group[1].ComObject);

            // The history column is object 8202, and its 2-byte length becomes the history's data
            // length.
            Assert.Same(voltage.ComObject, terminal.HistoryDescription.Single().ComObject);
            Assert.Equal(2, terminal.HistoryDescription.DataLength);
            Assert.Equal(TimeStampType.Miliseconds, terminal.HistoryDescription.TimeStampType);

            var command = terminal.CommandsDescription.FindCommand(5);
            Assert.Equal(1, command.AccessLevel);
            Assert.Equal("Start", command.Name);
            Assert.True(command.IsStatistic);
        }

        [Fact]
        public void ManagerRefusesADamagedTableAndAnUnknownFormat()
        {
            var damaged = IdTable();
            // Byte 250 lies in the CRC-covered range and is changed after Finish, so the stored
            // CRC no longer matches.
            damaged[250] ^= 1;
            Assert.Throws<WrongConfigurationCrcException>(() => Load(damaged));

            // Finish gives both tables a valid CRC, so ID format 9 and type IG are refused with a
            // version error rather than a CRC error.
            var newer = new TableBuilder(400, ControllerType.ID, 9).Finish();
            Assert.Throws<WrongConfigurationVersionException>(() => Load(newer));
            var unknownType = new TableBuilder(400, ControllerType.IG, 0).Finish();
            Assert.Throws<WrongConfigurationVersionException>(() => Load(unknownType));
        }

        [Fact]
        public void HeaderHelpersReadVersionFormatAndCrcWidth()
        {
            // The CRC width depends on controller type and, for Inteli4, on format: 6 gives false
            // and 7 true; with no format, IL3 gives false and Inteli6 true.
            Assert.False(ConfigurationTableLoader.IsSupportedCrc32Bit(ControllerType.Inteli4, 6));
            Assert.True(ConfigurationTableLoader.IsSupportedCrc32Bit(ControllerType.Inteli4, 7));
            Assert.False(ConfigurationTableLoader.IsSupportedCrc32Bit(ControllerType.IL3, null));
            Assert.True(ConfigurationTableLoader.IsSupportedCrc32Bit(ControllerType.Inteli6, null));

            var version = ConfigurationTableLoader.LoadConfigurationVersionFromStream(new MemoryStream(new TableBuilder(64, ControllerType.IL3, 5).Finish()), null);
            Assert.Equal(ControllerType.IL3, version.ControllerType);
            Assert.Equal(1, version.ConfigFormat);
            Assert.Equal(5, version.ConfigFormatTerminal);
            Assert.Null(version.ConfigFormatTerminalWithFont);

            // Reads Bytes without calling Finish, so the CRC field is zero; reading the terminal
            // format does not need a valid CRC.
            Assert.Equal(5, ConfigurationTableLoader.GetConfigFormatTerminal(new BinaryReader(new MemoryStream(new TableBuilder(64, ControllerType.IL3, 5).Bytes))));
        }

        /// <summary>
        /// An empty table of each family and format the manager chooses a loader for.
        /// </summary>
        [Theory]
        [InlineData(ControllerType.IGSNT, 0, AccessMode.AccessGroups, TimeStampType.RunHours)]
        [InlineData(ControllerType.InteliGenNtc, 7, AccessMode.AccessGroups, TimeStampType.RunHours)]
        [InlineData(ControllerType.ILNT, 0, AccessMode.Level0, TimeStampType.RunHours)]
        [InlineData(ControllerType.ILNT, 6, AccessMode.Level0, TimeStampType.NotDetermined)]
        [InlineData(ControllerType.IL3, 3, AccessMode.PasswordLevels, TimeStampType.GpsDateTimeTenths)]
        [InlineData(ControllerType.IL3, 5, AccessMode.PasswordLevels, TimeStampType.GpsDateTimeTenths)]
        [InlineData(ControllerType.ID, 2, AccessMode.PasswordLevels, TimeStampType.Miliseconds)]
        [InlineData(ControllerType.ID, 3, AccessMode.PasswordLevels, TimeStampType.Miliseconds)]
        [InlineData(ControllerType.IDMobile, 0, AccessMode.PasswordLevels, TimeStampType.Miliseconds)]
        [InlineData(ControllerType.IDMobile, 1, AccessMode.PasswordLevels, TimeStampType.Miliseconds)]
        public void ManagerLoadsAnEmptyTableOfEachFamily(ControllerType type, byte format, AccessMode accessMode, TimeStampType timeStampType)
        {
            // Subtable directories (IDDCU format 3 at 166, IL-3 format 5 at 616) point at an empty directory.
            var builder = new TableBuilder(700, type, format);
            // IDDCU stores a 16-bit pointer and IL-3 a 32-bit one; 680 lies in the zeroed tail of
            // the 700-byte table.
            if (type == ControllerType.ID) builder.U16(166, 680);
            if (type == ControllerType.IL3) builder.U32(616, 680);
            var table = builder.Finish();
            var cfg = Load(table).Configuration;

            Assert.Equal(accessMode, cfg.AccessMode);
            Assert.Equal(timeStampType, cfg.HistoryDescription.TimeStampType);
            Assert.Empty(cfg.ValuesDescription);
            // Of these cases, only IL3 gets a visibility collection, and only IL3 format 5 gets
            // extension module descriptions.
            Assert.Equal(type == ControllerType.IL3, cfg.VisibilityCollection != null);
            Assert.Equal(type == ControllerType.IL3 && format == 5, cfg.ExtensionModulesDescription != null);
        }
    }
}
