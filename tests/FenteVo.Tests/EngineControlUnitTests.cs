/*
 * Loads engine description (ESF) XML, ECU list files and controller-specification (ContrSpec) XML
 * from literal strings, through temp files or memory streams, and checks the object model each
 * yields. FilterJ1939Items ties ESF and ContrSpec together: a value's contrspec entries are
 * matched against a controller's type, format, branch and version, and they move or hide the
 * value. A hidden value takes its item with it.
 */
using System;
using System.IO;
using System.Text;
using FenteVo.Cooperation;
using FenteVo.Files.EngineControlUnit;
using FenteVo.Files.EngineControlUnit.ContrSpec;
using FenteVo.GlobalShared;
using FenteVo.Library.EngineControlUnit;
using FenteVo.Library.EngineControlUnit.J1939;
using Xunit;

namespace FenteVo.Tests
{
    public class EngineControlUnitTests
    {
        /// <summary>
        /// The rpm value covers bits 24 to 39 in metric form, with factor 0.125 and range 0 to
        /// 8000, and has a US alternate. Its contrspec 'old' hides it and 'new' moves it to bit 8.
        /// The item with master='speed' is subordinate to 'speed'.
        /// </summary>
        internal const string Esf =
            "<esf code='5' name='Engine' major='2' minor='1' protocol='1'><values>" +
            "<value id='rpm' bitindex='24' numbits='16' logioindex='1'><format kind='uns' dim='RPM' dec='0' low='0' high='8000' factor='0.125' unittype='met'/>" +
            "<altformats><altformat kind='int' dim='rpm' dec='1' low='0' high='800' unittype='us'/></altformats>" +
            "<contrspecs><contrspec id='old' visible='false'/><contrspec id='new' bitindex='8'/></contrspecs></value>" +
            "<value id='stop' const='3' type='BinaryOutput'><format kind='const'/></value></values>" +
            "<frames><frame id='eec1' kind='Rx' pgn='0xF004' priority='3' period='20'/><frame id='tsc1' kind='Tx' pgn='0' request='true'/></frames>" +
            "<items><item id='speed'><itemframe frame='eec1' value='rpm'/></item>" +
            "<item master='speed' kind='LogicalOutput'><itemframe frame='tsc1' value='stop'/></item></items>" +
            "<diagcodes><diagcode spn='190' name='Engine speed'/></diagcodes></esf>";

        /// <summary>
        /// 'base' covers IGS-NT at formats 2 to 3, branch 1 and versions 1.2 to 1.4, except 1.3.
        /// 'more' extends it with all controllers at format 4 and any branch. 'old' covers only IL,
        /// and 'new' every controller. Controller types are written as their byte values.
        /// </summary>
        internal static readonly string ContrSpec =
            "<CONTRSPECS><CONTRSPEC id='base'><CONTROLLER contrtype='" + (byte)ControllerType.IGSNT + "'>" +
            "<CONDITION format='2' formatto='3'><BRANCH br='1' swver='1.2' swverto='1.4'/></CONDITION>" +
            "<EXCLUSION><BRANCH br='1' swver='1.3' swverto='1.3'/></EXCLUSION></CONTROLLER></CONTRSPEC>" +
            "<CONTRSPEC id='more' extends='base'><CONTROLLER contrtype='all'><CONDITION format='4'><BRANCH br='all'/></CONDITION></CONTROLLER></CONTRSPEC>" +
            "<CONTRSPEC id='old'><CONTROLLER contrtype='" + (byte)ControllerType.IL + "'><CONDITION><BRANCH/></CONDITION></CONTROLLER></CONTRSPEC>" +
            "<CONTRSPEC id='new'><CONTROLLER contrtype='all'><CONDITION><BRANCH/></CONDITION></CONTROLLER></CONTRSPEC></CONTRSPECS>";

        /// <summary>
        /// A fresh folder for each test under the temp path; the tests delete it at their end.
        /// </summary>
        private static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static MemoryStream Xml(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        private static ContrSpecFile LoadContrSpec()
        {
            var file = new ContrSpecFile();
            file.LoadFromStream(Xml(ContrSpec));
            return file;
        }

        [Fact]
        public void EcuFileLoadsValuesFramesUnitsAndItems()
        {
            var dir = TempDir();
            var path = Path.Combine(dir, "engine.esf");
            File.WriteAllText(path, Esf);
            var ecu = new EcuFile();
            ecu.LoadFromFile(path);

            Assert.Equal(5, ecu.Code);
            Assert.Equal("Engine", ecu.Name);
            Assert.Equal(new Version(2, 1), ecu.Version);
            Assert.False(ecu.LoadFromEncrypted);
            var rpm = ecu.Values[0];
            Assert.Equal(24, rpm.BitIndex);
            Assert.Equal(16, rpm.BitCount);
            // Each unit type gives its own first format: metric has the 0.125 factor, and US has
            // the "rpm" dimension from the altformat.
            Assert.Equal(0.125m, rpm.Formats.GetFirstFormat(J1939ValueFormat.UnitTypeEnum.met).Factor);
            Assert.Equal("rpm", rpm.Formats.GetFirstFormat(J1939ValueFormat.UnitTypeEnum.us).Dimension);
            Assert.Equal(J1939Value.ValueType.BinaryOutput, ecu.Values[1].Type);
            Assert.Equal(J1939ValueFormat.FormatKind.Constant, ecu.Values[1].Formats[0].Kind);
            Assert.Equal(0xF004, ecu.Frames[0].ParameterGroupNumber);
            Assert.Equal(J1939Frame.FrameKind.Tx, ecu.Frames[1].Kind);
            Assert.True(ecu.Frames[1].Request);
            // Item frames refer to the same J1939Value instances as Values.
            Assert.Same(rpm, ecu.Items[0].Frames[0].Value);
            // Item 1 names 'speed' as its master, so it is listed under item 0 and flags itself
            // subordinate.
            Assert.Same(ecu.Items[1], Assert.Single(ecu.Items[0].SubordinateItems));
            Assert.True(ecu.Items[1].IsSubordinateItem);
            Assert.Equal("Engine speed", ecu.DiagCodes.GetName(190));
            // A code not in diagcodes gives null.
            Assert.Null(ecu.DiagCodes.GetName(100));

            // An encrypted stream goes through the LoadXmlDocument hook, which here loads plain XML.
            var esc = new EcuFile();
            esc.LoadFromStream(Xml(Esf), true);
            Assert.True(esc.LoadFromEncrypted);
            Assert.Equal(2, esc.Frames.Count);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void EcuFileRefusesUnknownFrameOrValue()
        {
            // Every itemframe must name a declared frame and value; one unknown id fails the whole
            // load.
            Assert.Throws<CustomXMLParserException>(() => new EcuFile().LoadFromStream(Xml(Esf.Replace("frame='tsc1'", "frame='x'")), false));
            Assert.Throws<CustomXMLParserException>(() => new EcuFile().LoadFromStream(Xml(Esf.Replace("value='stop'", "value='x'")), false));
        }

        [Fact]
        public void EcuListFindsItemAndItsFile()
        {
            var dir = TempDir();
            File.WriteAllText(Path.Combine(dir, "engine.esf"), Esf);
            File.WriteAllText(Path.Combine(dir, "list.esl"),
                "<esflist code='7' major='1' minor='0'><esfitem code='5' name='Engine' description='Diesel' major='2' minor='1' file='engine.esf'/>" +
                "<esfitem code='6' name='Gone' major='1' minor='0' file='gone.esf' type='2'/></esflist>");

            // Built on the folder holding list.esl and engine.esf.
            var lists = new EcuLists(dir);
            var list = Assert.IsType<EcuList>(lists[0]);
            Assert.Equal(7, list.Code);
            var item = list.Item(5);
            Assert.Equal("Diesel", item.Description);
            Assert.Equal("Engine - 2.1", item.ToString());
            // Item 5 has the Esf flag, and its file loads from engine.esf through the file
            // attribute. Item 6, of type 2, lacks the flag and has no file.
            Assert.NotEqual(0, (int)(item.Type & EcuList.EcuListItemType.Esf));
            Assert.Equal(5, item.EcuFile.Code);
            Assert.Equal(0, (int)(list.Item(6).Type & EcuList.EcuListItemType.Esf));
            Assert.Null(list.Item(6).EcuFile);
            // A code missing from the list gives null.
            Assert.Null(list.Item(9));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ContrSpecFindsEntryByTypeFormatBranchAndVersion()
        {
            var dir = TempDir();
            var path = Path.Combine(dir, "ContrSpec.xml");
            File.WriteAllText(path, ContrSpec);
            var file = new ContrSpecFile();
            file.LoadFromFile(path);

            // Both ends of the format and version ranges are inclusive: format 2 at 1.2 and format
            // 3 at 1.4 both match.
            Assert.NotNull(file.FindContrSpec(ControllerType.IGSNT, 2, 1, new ApplicationVersion(1, 2), "base"));
            Assert.NotNull(file.FindContrSpec(ControllerType.IGSNT, 3, 1, new ApplicationVersion(1, 4), "base"));
            // The next five each fail on one field: excluded version 1.3, format 4, branch 2, type
            // IL and version 1.5.
            Assert.Null(file.FindContrSpec(ControllerType.IGSNT, 2, 1, new ApplicationVersion(1, 3), "base"));
            Assert.Null(file.FindContrSpec(ControllerType.IGSNT, 4, 1, new ApplicationVersion(1, 2), "base"));
            Assert.Null(file.FindContrSpec(ControllerType.IGSNT, 2, 2, new ApplicationVersion(1, 2), "base"));
            Assert.Null(file.FindContrSpec(ControllerType.IL, 2, 1, new ApplicationVersion(1, 2), "base"));
            Assert.Null(file.FindContrSpec(ControllerType.IGSNT, 2, 1, new ApplicationVersion(1, 5), "base"));
            // 'more' accepts IL at format 9, branch 3 and version 7.0 through its own
            // all-controller condition. IGS-NT at format 2 matches 'more' only through the 'base'
            // conditions it extends, since 2 is below 4.
            Assert.NotNull(file.FindContrSpec(ControllerType.IL, 9, 3, new ApplicationVersion(7, 0), "more"));
            Assert.NotNull(file.FindContrSpec(ControllerType.IGSNT, 2, 1, new ApplicationVersion(1, 2), "more"));
            // An unknown id finds nothing.
            Assert.Null(file.FindContrSpec(ControllerType.IGSNT, 2, 1, new ApplicationVersion(1, 2), "none"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ContrSpecMissingOrMalformedFileThrows()
        {
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // The exception message is the missing path itself.
            Assert.Equal(missing, Assert.Throws<ContrSpecFileDoesNotExistException>(() => new ContrSpecFile().LoadFromFile(missing)).Message);
            var file = LoadContrSpec();
            // A load that fails to parse leaves the list empty, which drops the four
            // specifications loaded before it.
            Assert.Throws<ContrSpecFileParserException>(() => file.LoadFromStream(Xml("<CONTRSPECS><CONTRSPEC id='x'>")));
            Assert.Empty(file.ContrSpecList);
        }

        [Fact]
        public void FilterAppliesTheSupportedContrSpecOfEachValue()
        {
            var forIgsnt = new EcuFile();
            forIgsnt.LoadFromStream(Xml(Esf), false);
            forIgsnt.FilterJ1939Items(new ESFSupportInfo(LoadContrSpec(), ControllerType.IGSNT, 1, 1, new ApplicationVersion(1, 0)));
            // For IGS-NT 'old' doesn't apply but 'new' does, so the value moves from bit 24 to bit
            // 8 and both items stay.
            Assert.Equal(8, forIgsnt.Values[0].BitIndex);
            Assert.Equal(2, forIgsnt.Items.Count);

            // For IL the first specification applies and hides the value: its item goes.
            var forIl = new EcuFile();
            forIl.LoadFromStream(Xml(Esf), false);
            forIl.FilterJ1939Items(new ESFSupportInfo(LoadContrSpec(), ControllerType.IL, 1, 1, new ApplicationVersion(1, 0)));
            // 'new' is not applied over 'old', so the bit index stays 24, and only the subordinate
            // item is left.
            Assert.Equal(24, forIl.Values[0].BitIndex);
            Assert.True(Assert.Single(forIl.Items).IsSubordinateItem);
        }
    }
}
