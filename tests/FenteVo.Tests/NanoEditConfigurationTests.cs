/*
 * Builds a controller in an XML file from a hand-written binary configuration image and hex object
 * values. It then checks that InteliNanoArchive reads it, round-trips through encrypted and plain
 * XML, writes changes back, refuses another application branch, and converts setpoints through
 * data types, decimals and units. xUnit creates a fresh instance per test, so the constructor
 * writes a new branch 1 controller file into its own temp folder and points
 * DIRECTCONTROLLERCOM_FILE at it. Writes to the controller change that file, and a later Download
 * reads them back. ControllerXml and Com are also used by the window tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// 029 InteliNanoArchive and its configuration model, read from and written to a controller
    /// simulated by the DirectControllerCOM stand-in (file named by DIRECTCONTROLLERCOM_FILE).
    /// </summary>
    public class NanoEditConfigurationTests : IDisposable
    {
        /// <summary>
        /// COM number written into the controller element. Download and the window tests' USB
        /// device line must use the same port.
        /// </summary>
        internal const uint Com = 7;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "nanocfg-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each test starts from an unchanged branch 1 controller. The environment variable is
        /// process-wide, so it names the file of the most recently constructed instance.
        /// </summary>
        public NanoEditConfigurationTests()
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "controller.xml");
            File.WriteAllText(file, ControllerXml(1));
            Environment.SetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE", file);
        }

        public void Dispose()
        {
            // Deleting recursively removes the controller file and every archive a test saved
            // there.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Binary configuration image: header, terminal header, 6 dimensions (none, °C/°F,
        /// bar/psi), values 8192 (Int16 °C, state 0) and 8193, parameters 24252 (units format),
        /// 8300 (Int16 °C) and 8301 (Uns16 bar, 1 decimal), a value and a parameter group, a show
        /// mask (bit 0 when units format = 1), sub-table headers of the intro text and user curves
        /// (read-write, their own objects), of one logical input and of no supported icons (in the image).
        /// </summary>
        private static byte[] Image(byte branch)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((ushort)0x1234); w.Write((ushort)0); w.Write((byte)0); w.Write((byte)0);
            // The branch argument is the only varying byte here, so ControllerXml(2) yields a
            // controller of another application branch. 228 equals the total byte length of the
            // image.
            w.Write((byte)11); w.Write((byte)0); w.Write(228u); w.Write((ushort)0); w.Write((byte)12); w.Write(branch);
            // The ushort lists on these header lines hold byte offsets of later blocks: 56 is
            // where the dimension entries start, 92 the value numbers, 112 the parameter numbers
            // and 184 the sub-table headers. Bytes added earlier shift every later offset.
            foreach (ushort v in new ushort[] { 2, 16, 2, 92, 96, 3, 0, 112, 118, 2, 154 }) w.Write(v);
            w.Write((byte)6); w.Write((byte)4); w.Write((byte)0); w.Write((byte)1);
            foreach (ushort v in new ushort[] { 56, 184, 0, 176, 1 }) w.Write(v);
            w.Write((byte)0); w.Write((byte)0); w.Write((ushort)0);
            // Each dimension entry is two bytes plus a four-byte text padded with NULs. Entries
            // come in pairs whose second unit (°F, psi) is the alternative one. The underscore is
            // read back as a degree sign.
            foreach (var d in new[] { "0 0 ", "0 0 ", "1 0 _C", "1 0 _F", "2 1 bar", "2 0 psi" })
            {
                string[] p = d.Split(' ');
                w.Write(byte.Parse(p[0])); w.Write(byte.Parse(p[1]));
                w.Write(Encoding.ASCII.GetBytes(p[2].PadRight(4, '\0')));
            }
            w.Write((ushort)8192); w.Write((ushort)8193);
            // Value 8192 keeps its dimension index from bit 9 up, so 2 << 9 selects the third
            // entry, °C. Its raw Int16 limits are -40 and 150.
            w.Write((ushort)(2 << 9)); w.Write((byte)0); w.Write((byte)DataType.Int16); w.Write(unchecked((ushort)-40)); w.Write((ushort)150);
            w.Write((ushort)0); w.Write((byte)255); w.Write((byte)DataType.Uns8); w.Write((ushort)0); w.Write((ushort)255);
            w.Write((ushort)24252); w.Write((ushort)8300); w.Write((ushort)8301);
            // Each parameter record holds a four-letter name, the dimension index shifted by 9,
            // the data type, a zero byte, and raw low and high limits. TEMP uses °C with a high
            // limit of 120; PRES uses bar with a raw high limit of 100, which one decimal makes 10
            // bar.
            foreach (var p in new[] { new object[] { "UNIT", 0, DataType.Uns8, 0, 1 }, new object[] { "TEMP", 2, DataType.Int16, 0, 120 }, new object[] { "PRES", 4, DataType.Uns16, 0, 100 } })
            {
                w.Write(Encoding.ASCII.GetBytes((string)p[0])); w.Write((ushort)((int)p[1] << 9)); w.Write((byte)(DataType)p[2]);
                w.Write((byte)0); w.Write((ushort)(int)p[3]); w.Write((ushort)(int)p[4]);
            }
            w.Write(new byte[] { 1, 2, 0x80, 0 }); w.Write((ushort)166);
            w.Write(new byte[] { 2, 3, 0, 0 }); w.Write((ushort)170);
            w.Write((ushort)0); w.Write((ushort)1);
            w.Write((ushort)0); w.Write((ushort)1); w.Write((ushort)(2 | 1 << 11));
            w.Write((ushort)0); w.Write((ushort)1); w.Write(1u);
            // Each sub-table header gives code, flags, byte size, item count and offset. The intro
            // text (178 bytes) and the user curves (two items of 194 bytes) come from their own
            // table objects.
            w.Write((byte)TableCode.IntroText); w.Write((byte)0x10); w.Write((ushort)178); w.Write((ushort)1); w.Write(0u);
            w.Write((byte)TableCode.UserCurves); w.Write((byte)0x10); w.Write((ushort)194); w.Write((ushort)2); w.Write(0u);
            w.Write((byte)TableCode.LogicalInputs); w.Write((byte)0x30); w.Write((ushort)4); w.Write((ushort)1); w.Write(224u);
            w.Write((byte)TableCode.SupportedIcons); w.Write((byte)0x30); w.Write((ushort)6); w.Write((ushort)0); w.Write(228u);
            // These are the four bytes of the single logical input, at offset 224 as its header
            // says. The image then ends at 228, where the empty icon table points.
            w.Write(new byte[] { 0xFF, 0, 25, 1 | 1 << 3 });
            return stream.ToArray();
        }

        internal static string ControllerXml(byte branch)
        {
            byte[] image = Image(branch);
            var curves = new MemoryStream();
            var w = new BinaryWriter(curves);
            // The curve table starts with two leading bytes, then 32 X and 32 Y values. Only the
            // points (0, 20) and (100, 100) are set. The 194 zero bytes after them fill the second
            // curve, matching the sub-table's two items of 194 bytes.
            w.Write((byte)2); w.Write((byte)25);
            for (int i = 0; i < 32; i++) w.Write(i < 2 ? (uint)(i * 100) : 0u);
            for (int i = 0; i < 32; i++) w.Write((short)(i == 0 ? 20 : i == 1 ? 100 : 0));
            w.Write(new byte[194]);
            // Lines are separated by NULs and read back as "Hello", "Nano" and empty lines.
            // Padding to 176, plus the two bytes prefixed to the table object, gives the 178 bytes
            // in the sub-table header.
            string intro = "Hello\0Nano\0".PadRight(176, '\0');
            // Pairs of object number and little-endian hex content. 24492 holds the image length
            // and 24575 the image itself. 8300 holds raw 80, and 8301 holds raw 25, which one
            // decimal place makes 2.5 bar.
            var objects = new[]
            {
                "24492", Hex(BitConverter.GetBytes(image.Length)), "24575", Hex(image),
                "8192", "5000", "8193", "07", "24252", "00", "8300", "5000", "8301", "1900",
                "24555", "0102", "24564", "0200",
                "24570", "0500" + "82" + "010203" + "D2040000" + "0700" + "01" + "000000" + "63000000",
                "24548", "0102030400000000", "24501", Hex(Encoding.ASCII.GetBytes("IN-NT 1.2\0")),
                "24249", "00", "24248", "00",
            };
            var xml = new StringBuilder("<Controllers><Controller COM=\"" + Com + "\" Address=\"0\" Velocity=\"3\" Password=\"1\">");
            // Even indices are object numbers; the following odd ones are their contents.
            for (int i = 0; i < objects.Length; i += 2)
            {
                xml.Append("<Object Number=\"" + objects[i] + "\">" + objects[i + 1] + "</Object>");
            }
            xml.Append("<Object Number=\"65529\" Table=\"true\">0500" + Hex(Encoding.ASCII.GetBytes(intro)) + "</Object>");
            xml.Append("<Object Number=\"65534\" Table=\"true\">" + Hex(curves.ToArray()) + "</Object>");
            return xml.Append("</Controller></Controllers>").ToString();
        }

        /// <summary>
        /// BitConverter.ToString writes upper-case pairs joined by dashes. Removing the dashes
        /// gives the contiguous hex used in the controller file and compared in the window tests.
        /// </summary>
        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>
        /// Reads the archive from the controller on Com. UserTexts is assigned before use, as it is
        /// for every reloaded archive before PlainXml.
        /// </summary>
        private static InteliNanoArchive Download()
        {
            var archive = new InteliNanoArchive();
            archive.ReadFromController(Com);
            archive.UserTexts = new UserTextsXml();
            return archive;
        }

        /// <summary>
        /// Serializes unencrypted into a string. Disposing the writer flushes it before the text is
        /// read, so round trips can be compared as equal strings.
        /// </summary>
        private static string PlainXml(InteliNanoArchive archive)
        {
            var text = new StringWriter();
            using (var writer = new XmlTextWriter(text))
            {
                archive.SaveToXml(writer, false);
            }
            return text.ToString();
        }

        /// <summary>
        /// Loads three conversions: °C to °F, bar to psi, and x to y multiplied by 3. Only these
        /// directions are listed, so reverse lookups return null.
        /// </summary>
        private DimensionConvertXml Conversions()
        {
            string file = Path.Combine(dir, "DimensionsConvert.xml");
            File.WriteAllText(file, "<Conversions><Conversion From=\"°C\" To=\"°F\" Type=\"C2F\"/>" +
                "<Conversion From=\"bar\" To=\"psi\" Type=\"bar2psi\"/><Conversion From=\"x\" To=\"y\" Type=\"multiply\" Const=\"3\" ResolutionFirst=\"true\"/></Conversions>", Encoding.UTF8);
            var conversions = new DimensionConvertXml();
            conversions.LoadFromXml(file);
            return conversions;
        }

        [Fact]
        public void ArchiveReadFromControllerSurvivesEncryptedAndPlainFiles()
        {
            // A fresh download is not marked changed. Object 24570 yields two history records with
            // reasons 5 and 7, the first one active.
            InteliNanoArchive archive = Download();
            Assert.False(archive.Changed);
            Assert.Equal(0x01020304u, archive.SerialNumber);
            Assert.Equal("IN-NT 1.2", archive.IdString);
            Assert.Equal(80m, archive.Cfg.Parameters.Find(8300).DataAsDecimal);
            Assert.Equal(2.5m, archive.Cfg.Parameters.Find(8301).DataAsDecimal);
            Assert.Equal(1, archive.Cfg.Values.Find(8192).State.RawData);
            Assert.Equal(new[] { "Hello", "Nano", "" }, archive.Cfg.SubTables.IntroText.Lines.Take(3).Select(l => l.Text));
            Assert.Equal((short)100, archive.Cfg.SubTables.Curves.Items[0].Points[1].Y);
            Assert.Equal(new ushort[] { 5, 7 }, archive.History.Select(h => h.Reason));
            Assert.True(archive.History[0].Active);
            string expected = PlainXml(archive);

            // The encrypted file must not show the intro text in clear, while the plain one must.
            // Both reload to the same plain XML and to raw value 25.
            foreach (bool encrypted in new[] { true, false })
            {
                string file = Path.Combine(dir, "archive" + encrypted + ".xml");
                archive.SaveToXml(file, encrypted);
                Assert.Equal(!encrypted, File.ReadAllText(file).Contains("Hello"));
                var loaded = new InteliNanoArchive();
                loaded.ReadFromXml(file);
                loaded.UserTexts = new UserTextsXml();
                Assert.Equal(expected, PlainXml(loaded));
                Assert.Equal(25, loaded.Cfg.Parameters.Find(8301).DataAsInt);
            }
        }

        [Fact]
        public void ChangedArchiveIsWrittenToTheControllerAndReadBack()
        {
            InteliNanoArchive archive = Download();
            archive.Cfg.Parameters.Find(8300).DataAsDecimal = 95;
            archive.Cfg.SubTables.Curves.Items[0].Points[1].Y = 110;
            archive.Cfg.SubTables.IntroText.Lines[1].Text = "Generator";
            Assert.True(archive.Changed);

            // false keeps the branch check on; it passes because the archive and the controller
            // are both branch 1.
            archive.WriteToController(Com, false);

            InteliNanoArchive again = Download();
            Assert.Equal(95m, again.Cfg.Parameters.Find(8300).DataAsDecimal);
            Assert.Equal((short)110, again.Cfg.SubTables.Curves.Items[0].Points[1].Y);
            Assert.Equal("Generator", again.Cfg.SubTables.IntroText.Lines[1].Text);
            // Untouched setpoints come through the write unchanged.
            Assert.Equal(2.5m, again.Cfg.Parameters.Find(8301).DataAsDecimal);
        }

        [Fact]
        public void ArchiveOfAnotherBranchIsRefusedUnlessTheCheckIsSkipped()
        {
            InteliNanoArchive archive = Download();
            // The archive now claims MRS while the controller is still branch 1. The write is
            // refused with AMF as the required branch, and the controller keeps 80.
            archive.Cfg.Header.ApplicationBranch = (byte)CfgHeader.BranchType.Mrs;
            archive.Cfg.Parameters.Find(8300).DataAsDecimal = 60;
            var error = Assert.Throws<DirectArchiveManipulator.IncompatibleBranchException>(() => archive.WriteToController(Com, false));
            Assert.Equal(CfgHeader.BranchType.Amf, error.Required);
            Assert.Equal(80m, Download().Cfg.Parameters.Find(8300).DataAsDecimal);

            // true skips the branch check, so the same archive is written and 60 is read back.
            archive.WriteToController(Com, true);
            Assert.Equal(60m, Download().Cfg.Parameters.Find(8300).DataAsDecimal);
        }

        [Fact]
        public void SetpointDataConvertsThroughTypesDecimalsAndUnits()
        {
            InteliNanoArchive archive = Download();
            CfgParameter pressure = archive.Cfg.Parameters.Find(8301);
            // 2.5 with one decimal place becomes raw 25, stored little-endian as 0x19, 0.
            Assert.Equal(new byte[] { 0x19, 0 }, DataParser.ToRawData(pressure.DataAsDecimal, pressure.Type, pressure.Dimension.DecimalPlaces));
            Assert.Equal(10m, pressure.HighLimit);
            // 0xFFD8 is -40 as Int16, which one decimal place makes -4. 0xFFFF as Uns16 is 65535,
            // giving 6553.5.
            Assert.Equal(-4m, DataParser.ToDecimal(new byte[] { 0xD8, 0xFF }, DataType.Int16, 1));
            Assert.Equal(6553.5m, DataParser.ToDecimal(new byte[] { 0xFF, 0xFF }, DataType.Uns16, 1));
            Assert.Equal(7, DataTypeConversions.TypeSize(DataType.Dat));
            Assert.True(DataTypeConversions.SignedType(DataType.Int16) && !DataTypeConversions.SignedType(DataType.Uns32));
            // Raw 25 at one place becomes 2 at none, and raw 1234 at two places becomes 12.
            Assert.Equal(2, DecimalsConverter.ConvertInt(1, 0, 25));
            Assert.Equal(12u, DecimalsConverter.ConvertUint(2, 0, 1234));

            DimensionConvertItems conversions = Conversions().Items;
            Assert.Equal(212m, conversions.Find("°C", "°F").Convert(100));
            Assert.Equal(2 * UnitConverter.BarInPsi, conversions.Find("bar", "psi").Convert(2));
            // The multiply conversion uses Const, so 4 becomes 12; divide reverses it, so 12
            // becomes 4.
            Assert.Equal(12m, conversions.Find("x", "y").Convert(4));
            Assert.True(conversions.Find("x", "y").ResolutionFirst);
            Assert.Equal(4m, new DimensionConvertItem { Type = DimensitonConvertType.divide, Const = 3 }.Convert(12));
            Assert.Null(conversions.Find("°F", "°C"));

            // With the alternative units the raw limits are converted: 120 °C shows as 248 °F.
            archive.Cfg.Parameters.Find(24252).DataAsInt = 1;
            Assert.Equal("°F", archive.Cfg.Parameters.Find(8300).Dimension.Dimension);
            Assert.Equal(248m, archive.Cfg.Parameters.Find(8300).HighLimit);
            // Value 8192 still reports its low limit of -40 after the units format switch.
            Assert.Equal(-40m, archive.Cfg.Values.Find(8192).LowLimit);
        }

        [Fact]
        public void UnitsFormatSwitchesShownSetpointsAndConvertsSetpointsAndCurves()
        {
            InteliNanoArchive archive = Download();
            CfgParameter units = archive.Cfg.Parameters.Find(24252);
            CfgGroupParameters group = archive.Cfg.ParametersGroups[0];
            Assert.Equal(0, archive.Cfg.ShowMask.Mask);
            Assert.False(group.Items[2].Visible);
            Assert.True(group.Items[1].Visible);
            // The units format parameter is one the manipulator watches.
            Assert.True(ConfigurationManipulator.IsWatchedParameter(units));

            units.DataAsInt = 1;
            // Setting the value is followed by WatchedParameterChanged, which applies the show
            // mask and converts setpoints and curves with the loaded conversions.
            new ConfigurationManipulator(archive.Cfg, Conversions()).WatchedParameterChanged(units);

            Assert.Equal(1, archive.Cfg.ShowMask.Mask);
            Assert.True(group.Items[2].Visible);
            // 80 °C becomes 176 °F. 2.5 bar is about 36.26 psi, shown as 36 because psi has no
            // decimal places. Curve Y values 20 and 100 become 68 and 212.
            Assert.Equal(176m, archive.Cfg.Parameters.Find(8300).DataAsDecimal);
            Assert.Equal(36m, archive.Cfg.Parameters.Find(8301).DataAsDecimal);
            CfgUserCurve curve = archive.Cfg.SubTables.Curves.Items[0];
            Assert.True(curve.AlternativeDimension);
            Assert.Equal("°F", curve.Dimension.Dimension);
            Assert.Equal(new short[] { 68, 212 }, curve.Points.Select(p => p.Y));
        }

        [Fact]
        public void DamagedArchiveFileIsReportedAsAnError()
        {
            InteliNanoArchive archive = Download();
            string file = Path.Combine(dir, "archive.xml");
            archive.SaveToXml(file, true);
            string text = File.ReadAllText(file);
            // IndexOf returns the start of the tag, so adding 12 lands on the second character of
            // the encrypted content. Swapping it between A and B always changes it.
            int data = text.IndexOf("<Encrypted>") + 12;
            File.WriteAllText(file, text.Substring(0, data) + (text[data] == 'A' ? 'B' : 'A') + text.Substring(data + 1));
            Assert.ThrowsAny<Exception>(() => new InteliNanoArchive().ReadFromXml(file));

            // Well-formed XML that is not an archive raises the specific InvalidArchiveException,
            // while damaged encrypted data may raise any exception.
            File.WriteAllText(file, "<firmware><header/></firmware>");
            Assert.Throws<DirectArchiveManipulator.InvalidArchiveException>(() => new InteliNanoArchive().ReadFromXml(file));
        }
    }
}
