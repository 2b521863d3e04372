/*
 * Exercises the package round trip against a live test server. Items are added through a PsClient
 * and exported with ExportFile into a compressed .psi package. FileCompressor unpacks the package
 * so its XML can be inspected, and ImportFile then brings the items back from a package, a folder
 * or a package nested in packages. Each instance works in its own temp folder and points the
 * documents folder and the static import loggers there; Dispose restores both and deletes the
 * folder. The last tests drive the import program, first as a child process in console mode and
 * then as a window on the shared window thread, where a timer answers the window's file dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using System.Xml;
using FenteVo.Cooperation;
using FenteVo.PersistentStorage.ImportExport;
using FenteVo.PersistentStorage.PersistentStorageImportShared;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient.Exceptions;
using FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// PS packages (022: export, import, the package format) and the PS Import program (023 with
    /// its start 039), against the tests' PS server (PsTestServer).
    /// </summary>
    public class PersistentStorageImportExportTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance for each fact, so each test gets a fresh folder; the "N"
        /// format gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "psimport-" + Guid.NewGuid().ToString("N"));
        private readonly PsClient client;
        /// <summary>
        /// Collects every message the import writes. Tests pass log.ToString() as the assert
        /// message, so a failed Import shows what was logged.
        /// </summary>
        private readonly Log log = new Log();
        /// <summary>
        /// Kept so Dispose can put back the documents folder path that the constructor replaces.
        /// </summary>
        private readonly string suite = Paths.FenteVoPcSuite;

        /// <summary>
        /// The import's log, as the program's loggers get it.
        /// </summary>
        private class Log : ILogger
        {
            /// <summary>
            /// Each entry is the level followed by the message; the sender and the setting are
            /// dropped.
            /// </summary>
            public readonly List<string> Lines = new List<string>();

            public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
            {
                Lines.Add(level + " " + message);
            }

            /// <summary>
            /// Joined with the platform newline, so a failing assert shows one message per line.
            /// </summary>
            public override string ToString() => string.Join(Environment.NewLine, Lines);
        }

        public PersistentStorageImportExportTests()
        {
            // Every test needs the running server, so a missing address fails here before anything
            // is written.
            Assert.NotNull(PsTestServer.Address);
            // The client each test uses to add, read and delete items directly; the export and
            // import classes are handed this same client.
            client = new PsClient(null, CustomizationMode.UnitTests);
            Directory.CreateDirectory(dir);
            // The documents folder, where curves, help and manuals are copied, as a full path (off
            // Windows the system has no common documents folder).
            Paths.FenteVoPcSuite = Path.Combine(dir, "FenteVo PC Suite");
            // Both loggers are static and shared across tests. They are set per instance and
            // cleared again in Dispose.
            ImportUtils.MessageLogger = log;
            FenteVo.PersistentStorage.ImportExport.Entities.ImportItemDto.MessageLogger = log;
        }

        public void Dispose()
        {
            // Undoes the constructor in reverse, so a later test does not log into this instance's
            // list.
            ImportUtils.MessageLogger = null;
            FenteVo.PersistentStorage.ImportExport.Entities.ImportItemDto.MessageLogger = null;
            client.Dispose();
            Paths.FenteVoPcSuite = suite;
            // Recursive delete, which removes every package, unpacked folder and copied document
            // this instance made.
            Directory.Delete(dir, true);
        }

        private string Write(string relative, string text)
        {
            // The relative path may hold several folders, as in "folder/images/x.png". Creating
            // the parent first means callers need no setup, and the returned full path lets them
            // reuse its folder.
            string path = Path.Combine(dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// An AST archive with a child archive (field data), a note on the archive, a connection
        /// with an access code and a user password, and a setting of its own product.
        /// </summary>
        private class Items
        {
            /// <summary>
            /// Every item shares this name, so tests can find them again after an import, when
            /// their ids may differ.
            /// </summary>
            public readonly string Name = "pkg-" + Guid.NewGuid().ToString("N");
            /// <summary>
            /// A new product id per instance keeps the Theme setting apart from other runs on the
            /// shared server.
            /// </summary>
            public readonly Guid Product = Guid.NewGuid();
            public readonly AstArchiveDto Ast;
            public readonly ArchiveDto Archive;
            public readonly ConnectionDto Connection;

            /// <summary>
            /// Adds the AST archive first because the archive's parent dictionary names its id.
            /// Then come the archive with field data {1, 2, 3}, the connection, a note on the
            /// archive and the setting. Each call must return true.
            /// </summary>
            public Items(PsClient client)
            {
                Ast = new AstArchiveDto(Guid.NewGuid()) { Name = Name, AstVersion = new Version(1, 2) };
                Archive = new ArchiveDto(Guid.NewGuid()) { Name = Name, ControllerType = 1 };
                Connection = new ConnectionDto(Guid.NewGuid()) { Name = Name, User = "tech", AccessCode = new Password("0000"), UserPassword = new Password("secret") };
                Assert.True(client.Add(CoreObjectType.AstArchive, Ast));
                // The dictionary makes the AST archive the archive's parent. The byte array is the
                // archive's field data, which the export writes as a separate file.
                Assert.True(client.Add(CoreObjectType.Archive, Archive, new SerializableDictionary<CoreObjectType, List<Guid>> { { CoreObjectType.AstArchive, new List<Guid> { Ast.Id } } }, new byte[] { 1, 2, 3 }));
                Assert.True(client.Add(CoreObjectType.Connection, Connection));
                Assert.True(client.AddNote(new Note { Id = Guid.NewGuid(), Name = Name, Description = "oil changed", User = "tech" }, CoreObjectType.Archive, Archive.Id));
                Assert.True(client.SaveSettings("dark", "Theme", Product));
            }

            /// <summary>
            /// Only the AST archive is prepared with true, yet the export test finds the archive in
            /// the package too, with the AST archive as its Parent. The connection is prepared with
            /// false. With both flags false, the connection's AccessCode and UserPassword are left
            /// out of the XML.
            /// </summary>
            public string Export(PsClient client, string dir, bool accessCodes = false, bool sensitive = false)
            {
                var export = new ExportFile(client, dir, Name + ".psi");
                Assert.True(export.PrepareExportObject(CoreObjectType.AstArchive, true, Ast.Id));
                Assert.True(export.PrepareExportObject(CoreObjectType.Connection, false, Connection.Id));
                Assert.True(export.PrepareSettingObject(Product, "Theme"));
                Assert.True(export.Save(accessCodes, sensitive));
                // The path Save wrote to: the given folder plus the name with ".psi".
                return Path.Combine(dir, Name + ".psi");
            }
        }

        private static XmlDocument Xml(string unpacked)
        {
            var doc = new XmlDocument();
            // Single throws if the unpacked package holds no xml file or several, which doubles as
            // a check on the package layout.
            doc.Load(Directory.GetFiles(unpacked, "*.xml").Single());
            return doc;
        }

        private static string Parameter(XmlNode node, string name)
        {
            // Selects a direct Parameter child by its name attribute. The null-conditional gives
            // null when no such parameter exists, which tests use to check that a value was left
            // out.
            return node.SelectSingleNode("Parameter[@name='" + name + "']")?.Attributes["value"].Value;
        }

        private T Named<T>(CoreObjectType type, Func<T, bool> predicate)
        {
            // Single throws unless exactly one item matches, so a bare call serves as an assert
            // that the item exists once.
            return client.SelectAll(type).OfType<T>().Single(predicate);
        }

        [Fact]
        public void ExportWritesItemsWithChildrenNotesFieldDataAndSettings()
        {
            var items = new Items(client);
            // Unpacks the default export into "plain" to read its XML and field data files.
            FileCompressor.Decompress(items.Export(client, dir), Path.Combine(dir, "plain"));
            XmlDocument doc = Xml(Path.Combine(dir, "plain"));
            XmlNode ast = doc.SelectSingleNode("//Entity[@name='AstArchive']");
            XmlNode archive = doc.SelectSingleNode("//Entity[@name='Archive']");
            XmlNode connection = doc.SelectSingleNode("//Entity[@name='Connection']");
            Assert.Equal(items.Name, Parameter(ast, "Name"));
            // The archive's InnerType holds a Parent parameter equal to the AST archive entity's
            // id attribute. This is how the package records the link between the two.
            Assert.Equal(ast.Attributes["id"].Value, Parameter(archive.SelectSingleNode("InnerType"), "Parent"));
            // FieldData is a file name relative to the unpacked folder, and its bytes are the
            // archive's field data.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "plain", Parameter(archive, "FieldData"))));
            Assert.Equal("oil changed", archive.SelectSingleNode("Note/Description").InnerText);
            XmlNode settings = doc.SelectSingleNode("//SettingsManager/Settings");
            Assert.Equal("Theme", Parameter(settings, "ItemId"));
            Assert.True(File.Exists(Path.Combine(dir, "plain", Parameter(settings, "FieldData"))));
            // Default export: neither secret is written.
            Assert.Null(Parameter(connection, "AccessCode"));
            Assert.Null(Parameter(connection, "UserPassword"));

            // The second export uses the same name and folder, so the first package is removed
            // before it.
            File.Delete(Path.Combine(dir, items.Name + ".psi"));
            // Both flags true: the access code and user password appear in plain text as "0000"
            // and "secret".
            FileCompressor.Decompress(items.Export(client, dir, true, true), Path.Combine(dir, "sensitive"));
            connection = Xml(Path.Combine(dir, "sensitive")).SelectSingleNode("//Entity[@name='Connection']");
            Assert.Equal("0000", Parameter(connection, "AccessCode"));
            Assert.Equal("secret", Parameter(connection, "UserPassword"));

            // XML only, as the licence service exports a buffered archive's data.
            var buffered = new BufferedArchiveDto(Guid.NewGuid()) { SerialNumber = 77, HwName = items.Name };
            Assert.True(client.Add(CoreObjectType.BufferedArchive, buffered, null, new byte[] { 9 }));
            var xmlOnly = new ExportFile(client, dir, "meta");
            Assert.True(xmlOnly.PrepareExportObject(CoreObjectType.BufferedArchive, false, buffered.Id));
            // With the fourth argument true, Save writes meta.xml only; the last assert checks
            // that no package file called "meta" appears.
            Assert.True(xmlOnly.Save(false, false, false, true));
            var meta = new XmlDocument();
            meta.Load(Path.Combine(dir, "meta.xml"));
            Assert.Equal("77", Parameter(meta.SelectSingleNode("//Entity[@name='BufferedArchive']"), "SerialNumber"));
            Assert.False(File.Exists(Path.Combine(dir, "meta")));
        }

        /// <summary>
        /// A folder as a package's source: images, curves and templates named in an xml file, an
        /// ECU list with its file, and the given packages.
        /// </summary>
        private string Folder(string name, string curveVersion, params string[] packages)
        {
            // Every file goes under dir/folder, and index.xml names the images, curves and
            // template list by folder-relative paths.
            string folder = Path.Combine(dir, "folder");
            Write("folder/index.xml",
                "<PersistentStorageData><Images><ImageFile><Parameter name='Path' value='images'/><Parameter name='Type' value='Preview'/></ImageFile></Images>" +
                "<Curves><CurveFile><Parameter name='Path' value='curves'/><Parameter name='Type' value='Input'/><Parameter name='FilesVersion' value='" + curveVersion + "'/></CurveFile></Curves>" +
                "<Templates><TemplateDescriptionFile><Parameter name='Path' value='templates/modules.xml'/></TemplateDescriptionFile></Templates></PersistentStorageData>");
            // Write with empty text creates the folders and the file, which is then overwritten
            // with two bytes.
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(Write("folder/images/" + name + ".png", "")), name + ".png"), new byte[] { 0x89, 0x50 });
            Write("folder/curves/" + name + ".crv", "curve " + curveVersion);
            Write("folder/templates/modules.xml", "<MODULES version='1.0' isDefault='false'><MODULE name='" + name + ".tpl'/></MODULES>");
            Write("folder/templates/" + name + ".tpl", "template");
            // The ECU file's content is reused from EngineControlUnitTests; the list below names
            // it by file name.
            Write("folder/engine.esf", EngineControlUnitTests.Esf);
            // List code 7 holds one item with code 5. The import test finds the list and the file
            // by these codes and checks that the file is the list's child.
            Write("folder/list.esl", "<esflist code='7' major='1' minor='0'><esfitem code='5' name='Engine' description='Diesel' major='2' minor='1' file='engine.esf'/></esflist>");
            foreach (string package in packages)
                File.Move(package, Path.Combine(folder, Path.GetFileName(package)));
            return folder;
        }

        [Fact]
        public void ImportOfAFolderBringsBackItsPackageWithLinksNotesAndSettingsAndItsFiles()
        {
            var items = new Items(client);
            string package = items.Export(client, dir);
            // All three items are deleted, so the import must create them again, under new ids.
            Assert.True(client.Del(CoreObjectType.Archive, items.Archive.Id));
            Assert.True(client.Del(CoreObjectType.AstArchive, items.Ast.Id));
            Assert.True(client.Del(CoreObjectType.Connection, items.Connection.Id));

            // The package inside a package inside the folder; its setting under a new product, so
            // that the server has none yet.
            string outer = Path.Combine(dir, "outer");
            // The package is unpacked so its XML can be edited and then packed again.
            FileCompressor.Decompress(package, Path.Combine(dir, "inner"));
            string xml = Directory.GetFiles(Path.Combine(dir, "inner"), "*.xml").Single();
            var product = Guid.NewGuid();
            // Text replacement of the old product Guid with the new one moves the setting to a
            // product the server has no setting for.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace(items.Product.ToString(), product.ToString()));
            Directory.CreateDirectory(outer);
            // inner.psi is placed in "outer", and outer.psi packs that folder. The folder thus
            // holds a package that holds a package.
            FileCompressor.Compress(Path.Combine(dir, "inner"), Path.Combine(outer, "inner.psi"));
            FileCompressor.Compress(outer, Path.Combine(dir, "outer.psi"));
            string folder = Folder(items.Name, "2.0", Path.Combine(dir, "outer.psi"));

            using (var import = new ImportFile(folder, client))
                Assert.True(import.Import(), log.ToString());

            var ast = Named<AstArchiveDto>(CoreObjectType.AstArchive, a => a.Name == items.Name);
            var archive = Named<ArchiveDto>(CoreObjectType.Archive, a => a.Name == items.Name);
            // The parent link is rebuilt with the new ids: the archive's AST parents are exactly
            // the imported AST archive.
            Assert.Equal(new[] { ast.Id }, archive.Parents[CoreObjectType.AstArchive]);
            byte[] data;
            Assert.True(client.GetFieldDataByGuid(CoreObjectType.Archive, out data, archive.Id));
            Assert.Equal(new byte[] { 1, 2, 3 }, data);
            List<Note> notes;
            Assert.True(client.GetNotes(out notes, CoreObjectType.Archive, archive.Id));
            Assert.Equal("oil changed", notes.Single().Description);
            Named<ConnectionDto>(CoreObjectType.Connection, c => c.Name == items.Name);
            byte[] theme, original;
            Assert.True(client.GetByteArraySettings(out original, "Theme", items.Product));
            Assert.True(client.GetByteArraySettings(out theme, "Theme", product));
            // The imported setting under the new product holds the same bytes as the original
            // under the old one.
            Assert.Equal(original, theme);

            Named<ImageDto>(CoreObjectType.Image, i => i.Name == items.Name && i.ImageType == ImageUseTypes.Preview);
            // The curve's version comes from the FilesVersion parameter "2.0" in index.xml.
            Named<CurvesDto>(CoreObjectType.Curve, c => c.Name == items.Name && c.DtoFdDataVersion == new Version(2, 0));
            Named<TemplateDto>(CoreObjectType.Template, t => t.Name == items.Name);
            var list = Named<EcuListDto>(CoreObjectType.EcuList, l => l.EcuListType == 7);
            Assert.Contains(Named<EcuFileDto>(CoreObjectType.EcuFile, f => f.EcuType == 5).Id, list.Childs[CoreObjectType.EcuFile]);
        }

        [Fact]
        public void AFolderWhoseEarlierImagesCurvesOrTemplatesFailIsAnImportErrorThoughLaterOnesAreImported()
        {
            string name = "late-" + Guid.NewGuid().ToString("N");
            // An empty file is written first to create the folder, then overwritten with two
            // bytes.
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(Write("failing/images/" + name + ".png", "")), name + ".png"), new byte[] { 0x89, 0x50 });
            Write("failing/curves/" + name + ".crv", "curve");
            Write("failing/templates/modules.xml", "<MODULES version='1.0' isDefault='false'><MODULE name='" + name + ".tpl'/></MODULES>");
            // Lists missing.tpl, which has no file, before the good template.
            Write("failing/templates/partial.xml", "<MODULES version='1.0' isDefault='false'><MODULE name='missing.tpl'/><MODULE name='" + name + ".tpl'/></MODULES>");
            Write("failing/templates/" + name + ".tpl", "template");
            // In each file a first folder, description or module that cannot be imported, then a
            // good one.
            Write("failing/images.xml", "<PersistentStorageData><Images><ImageFile><Parameter name='Path' value='none'/><Parameter name='Type' value='Preview'/></ImageFile>" +
                "<ImageFile><Parameter name='Path' value='images'/><Parameter name='Type' value='Preview'/></ImageFile></Images></PersistentStorageData>");
            Write("failing/curves.xml", "<PersistentStorageData><Curves><CurveFile><Parameter name='Path' value='none'/><Parameter name='Type' value='Input'/><Parameter name='FilesVersion' value='1.0'/></CurveFile>" +
                "<CurveFile><Parameter name='Path' value='curves'/><Parameter name='Type' value='Input'/><Parameter name='FilesVersion' value='1.0'/></CurveFile></Curves></PersistentStorageData>");
            // The first description uses a 'File' parameter where the others use 'Path', so it
            // names no path to import.
            Write("failing/templates.xml", "<PersistentStorageData><Templates><TemplateDescriptionFile><Parameter name='File' value='templates/modules.xml'/></TemplateDescriptionFile>" +
                "<TemplateDescriptionFile><Parameter name='Path' value='templates/modules.xml'/></TemplateDescriptionFile></Templates></PersistentStorageData>");
            Write("failing/partial.xml", "<PersistentStorageData><Templates><TemplateDescriptionFile><Parameter name='Path' value='templates/partial.xml'/></TemplateDescriptionFile></Templates></PersistentStorageData>");

            using (var import = new ImportFile(Path.Combine(dir, "failing"), client))
            {
                // Failures are not returned as false: Import throws one AggregatePSException after
                // processing all files.
                var error = Assert.Throws<AggregatePSException>(() => import.Import());
                // There must be one ImportXmlFileProcessingPSException per description file.
                // Sorting by file name makes the check independent of the order the files are
                // processed in.
                Assert.Equal(new[] { "curves.xml", "images.xml", "partial.xml", "templates.xml" },
                    error.InnerExceptions.OfType<ImportXmlFileProcessingPSException>().Select(e => Path.GetFileName(e.XmlFile)).OrderBy(f => f));
            }
            // The good entries after each failing one were still imported.
            Named<ImageDto>(CoreObjectType.Image, i => i.Name == name);
            Named<CurvesDto>(CoreObjectType.Curve, c => c.Name == name);
            Named<TemplateDto>(CoreObjectType.Template, t => t.Name == name);
        }

        [Fact]
        public void ACurveInASubfolderOfItsFolderIsImportedWithItsFile()
        {
            string name = "deep-" + Guid.NewGuid().ToString("N");
            Write("deep/curves.xml", "<PersistentStorageData><Curves><CurveFile><Parameter name='Path' value='curves'/><Parameter name='Type' value='Input'/><Parameter name='FilesVersion' value='1.0'/></CurveFile></Curves></PersistentStorageData>");
            // The curve file sits one folder below the "curves" path named in the description.
            Write("deep/curves/sub/" + name + ".crv", "deep curve");
            using (var import = new ImportFile(Path.Combine(dir, "deep"), client))
                Assert.True(import.Import(), log.ToString());
            Named<CurvesDto>(CoreObjectType.Curve, c => c.Name == name);
            // The file is copied flat into Curves under the documents folder, without its sub
            // folder.
            Assert.Equal("deep curve", File.ReadAllText(Path.Combine(Paths.FenteVoPcSuite, "Curves", name + ".crv")));
        }

        [Fact]
        public void AUniqueItemWithANoteIsFoundAgainAndUpdatedOnImport()
        {
            string name = "unique-" + Guid.NewGuid().ToString("N");
            // Marked unique. The import is then expected to find the stored archive again instead
            // of adding a second one.
            var archive = new ArchiveDto(Guid.NewGuid()) { Name = name, ControllerType = 1, IsUnique = true };
            Assert.True(client.Add(CoreObjectType.Archive, archive, null, new byte[] { 1 }));
            Assert.True(client.AddNote(new Note { Id = Guid.NewGuid(), Name = name, Description = "checked", User = "tech" }, CoreObjectType.Archive, archive.Id));
            var export = new ExportFile(client, dir, name + ".psi");
            Assert.True(export.PrepareExportObject(CoreObjectType.Archive, false, archive.Id));
            Assert.True(export.Save(false, false));

            using (var import = new ImportFile(Path.Combine(dir, name + ".psi"), client))
                Assert.True(import.Import(), log.ToString());
            // The archive found by name after the import still has its original id, so Named's
            // Single also proves that no copy was added.
            Assert.Equal(archive.Id, Named<ArchiveDto>(CoreObjectType.Archive, a => a.Name == name).Id);
        }

        [Fact]
        public void BinaryBytesOfAnItemComeBackFromItsPackage()
        {
            string name = "bytes-" + Guid.NewGuid().ToString("N");
            // Every byte value from 0 to 255 once, for checking that binary properties survive the
            // XML.
            byte[] bytes = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            // The mapping table is set to an empty list rather than left unset.
            var hmi = new HmiProjectDto(Guid.NewGuid()) { Name = name, Preview = bytes, ControllerMappingTable = new List<Tuple<Guid, Guid>>() };
            var archive = new ArchiveDto(Guid.NewGuid()) { Name = name, ControllerType = 1, HwProperties = bytes, HwFeatures = bytes };
            Assert.True(client.Add(CoreObjectType.HmiProject, hmi));
            Assert.True(client.Add(CoreObjectType.Archive, archive, null, new byte[] { 1 }));
            var export = new ExportFile(client, dir, name + ".psi");
            Assert.True(export.PrepareExportObject(CoreObjectType.HmiProject, false, hmi.Id));
            Assert.True(export.PrepareExportObject(CoreObjectType.Archive, false, archive.Id));
            Assert.True(export.Save(false, false));
            // Both items are deleted, so the values checked below come only from the package.
            Assert.True(client.Del(CoreObjectType.HmiProject, hmi.Id));
            Assert.True(client.Del(CoreObjectType.Archive, archive.Id));

            using (var import = new ImportFile(Path.Combine(dir, name + ".psi"), client))
                Assert.True(import.Import(), log.ToString());
            Assert.Equal(bytes, Named<HmiProjectDto>(CoreObjectType.HmiProject, h => h.Name == name).Preview);
            archive = Named<ArchiveDto>(CoreObjectType.Archive, a => a.Name == name);
            Assert.Equal(bytes, archive.HwProperties);
            Assert.Equal(bytes, archive.HwFeatures);
        }

        [Fact]
        public void AProjectsControllerGroupIsKeptAsItIsWhenTheServerHasNoGroupForIt()
        {
            var placed = new ControllerDto(Guid.NewGuid());
            var group = new ControllerGroup { Controllers = new List<ControllerDto> { placed }, Groups = new List<ControllerGroup>() };
            // Maps the placed controller and an unknown controller id, both to Guid.Empty.
            var hmi = new HmiProjectDto(Guid.NewGuid()) { OriginalControllerGroup = group, ControllerMappingTable = new List<Tuple<Guid, Guid>> { Tuple.Create(placed.Id, Guid.Empty), Tuple.Create(Guid.NewGuid(), Guid.Empty) } };
            // The parent dictionary names a group id that the server does not have.
            ControllerGroupHelper.ActualizeControllerGroup(hmi, client, new SerializableDictionary<CoreObjectType, List<Guid>> { { CoreObjectType.Group, new List<Guid> { Guid.NewGuid() } } });
            // The same group instance is kept, and no group is added to it.
            Assert.Same(group, hmi.OriginalControllerGroup);
            Assert.Empty(group.Groups);
        }

        [Fact]
        public void ARemovingEntityDeletesOnlyTheItemsItsMatchNames()
        {
            string name = "match-" + Guid.NewGuid().ToString("N");
            var a1 = new ArchiveDto(Guid.NewGuid()) { Name = name, ControllerType = 1 };
            var a2 = new ArchiveDto(Guid.NewGuid()) { Name = name + "b", ControllerType = 1 };
            Assert.True(client.Add(CoreObjectType.Archive, a1, null, new byte[] { 1 }));
            Assert.True(client.Add(CoreObjectType.Archive, a2, null, new byte[] { 1 }));
            // A parameter without a value names items with an empty value, and a match of only a
            // comment names none; neither names every item.
            Write("m1/package.xml", "<PersistentStorageData><Entities><Entity name='Archive' id='1' removeEntity='true'><Match><Parameter name='Name'/></Match></Entity>" +
                "<Entity name='Archive' id='2' removeEntity='true'><Match><!-- none --></Match></Entity></Entities></PersistentStorageData>");
            FileCompressor.Compress(Path.Combine(dir, "m1"), Path.Combine(dir, "m1.psi"));
            using (var import = new ImportFile(Path.Combine(dir, "m1.psi"), client))
                import.Import();
            // Both archives whose names start with the test name are still there.
            Assert.Equal(2, client.SelectAll(CoreObjectType.Archive).OfType<ArchiveDto>().Count(a => a.Name.StartsWith(name)));
            // A comment in the match is no criterion.
            Write("m2/package.xml", "<PersistentStorageData><Entities><Entity name='Archive' id='1' removeEntity='true'><Match><!-- only this one --><Parameter name='Name' value='" + name + "'/></Match></Entity></Entities></PersistentStorageData>");
            FileCompressor.Compress(Path.Combine(dir, "m2"), Path.Combine(dir, "m2.psi"));
            using (var import = new ImportFile(Path.Combine(dir, "m2.psi"), client))
                Assert.True(import.Import(), log.ToString());
            // Only a1, whose name equals the value, is removed. a2, whose name merely starts with
            // it, stays.
            Assert.Equal(new[] { a2.Id }, client.SelectAll(CoreObjectType.Archive).OfType<ArchiveDto>().Where(a => a.Name.StartsWith(name)).Select(a => a.Id));
        }

        [Fact]
        public void CheckAllowedTypesRefusesAForbiddenTypeAndADamagedPackageIsAnImportError()
        {
            var items = new Items(client);
            string package = items.Export(client, dir);
            using (var import = new ImportFile(package, client))
            {
                SerializableDictionary<CoreObjectType, int> contained;
                // The allowed map lists every type in the package, so the check passes. contained
                // reports what was found, here 1 for the single archive.
                Assert.True(import.CheckAllowedTypes(new SerializableDictionary<CoreObjectType, int> { { CoreObjectType.AstArchive, 1 }, { CoreObjectType.Archive, 0 }, { CoreObjectType.Connection, 1 } }, out contained));
                Assert.Equal(1, contained[CoreObjectType.Archive]);
                // The allowed map leaves out Connection, which the package holds, so the check
                // fails.
                Assert.False(import.CheckAllowedTypes(new SerializableDictionary<CoreObjectType, int> { { CoreObjectType.AstArchive, 1 }, { CoreObjectType.Archive, 0 } }, out contained));
            }

            // An entity the server does not take, and an xml file that is none.
            Write("damaged/package.xml", "<PersistentStorageData><Entities><Entity name='Archive' id='1'><Parameter name='FieldData' value='../../outside'/></Entity></Entities></PersistentStorageData>");
            // An xml file cut off after its opening elements, which cannot be parsed.
            Write("damaged/broken.xml", "<PersistentStorageData><Entities>");
            FileCompressor.Compress(Path.Combine(dir, "damaged"), Path.Combine(dir, "damaged.psi"));
            using (var import = new ImportFile(Path.Combine(dir, "damaged.psi"), client))
            {
                // Both problems are gathered into one AggregatePSException with at least one inner
                // exception.
                var error = Assert.Throws<AggregatePSException>(() => import.Import());
                Assert.NotEmpty(error.InnerExceptions);
            }
        }

        [Fact]
        public void APackageCutShortIsAnInvalidPackageAndNothingIsStored()
        {
            var items = new Items(client);
            string package = items.Export(client, dir);
            Assert.True(client.Del(CoreObjectType.Archive, items.Archive.Id));
            byte[] bytes = File.ReadAllBytes(package);
            // Drops the last 9 bytes, so the compressed data ends early.
            File.WriteAllBytes(package, bytes.Take(bytes.Length - 9).ToArray());
            // The constructor already refuses the package, with the message "Invalid package",
            // before any import runs.
            Assert.Equal("Invalid package", Assert.Throws<InvalidDataException>(() => new ImportFile(package, client)).Message);
            // The deleted archive has not come back, so nothing from the damaged package was
            // stored.
            Assert.DoesNotContain(client.SelectAll(CoreObjectType.Archive).OfType<ArchiveDto>(), a => a.Name == items.Name);
        }

        [Fact]
        public void FileCompressorPacksAFolderAndRefusesAnEntryLeavingTheTarget()
        {
            // 300000 bytes from a generator seeded with 1, so the data is the same on every run.
            var big = new byte[300000];
            new Random(1).NextBytes(big);
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(Write("in/sub/big.bin", "")), "big.bin"), big);
            Write("in/top.txt", "top");
            // Packs "in" with its sub folder, then unpacks it into "out" to compare both files.
            FileCompressor.Compress(Path.Combine(dir, "in"), Path.Combine(dir, "in.psi"));
            FileCompressor.Decompress(Path.Combine(dir, "in.psi"), Path.Combine(dir, "out"));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(dir, "out", "sub", "big.bin")));
            Assert.Equal("top", File.ReadAllText(Path.Combine(dir, "out", "top.txt")));

            // A package whose entry's folder is "../escaped", written as Compress writes one.
            Type entry = typeof(FileCompressor).Assembly.GetType("FenteVo.PersistentStorageModules.ImportExportDll.CompressedFile");
            // The first constructor takes the entry's file and the root folder it is relative to.
            object file = entry.GetConstructors()[0].Invoke(new object[] { new FileInfo(Path.Combine(dir, "in", "top.txt")), Path.Combine(dir, "in") });
            // Overwrites the relative folder so the entry points one level above the target.
            entry.GetProperty("RelativePath").SetValue(file, ".." + Path.DirectorySeparatorChar + "escaped");
            // A List of the entry type is built through reflection, because the element type is
            // only known at run time.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entry));
            list.Add(file);
            using (var stream = File.Create(Path.Combine(dir, "evil.psi")))
            using (var deflate = new DeflateStream(stream, CompressionMode.Compress))
            {
                // The list is serialized into the deflate stream, followed by the entry's content.
                new BinaryFormatter().Serialize(deflate, list);
                deflate.Write(new byte[] { 116, 111, 112 }, 0, 3);
            }
            // Decompress refuses the entry with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => FileCompressor.Decompress(Path.Combine(dir, "evil.psi"), Path.Combine(dir, "target")));
            // Nothing was written beside the target folder, in dir/escaped.
            Assert.False(Directory.Exists(Path.Combine(dir, "escaped")));
        }

        /// <summary>
        /// Runs the PS Import program (039) from its folder in its console mode, against the tests'
        /// server. A path given to it is relative to that folder: a leading '/' marks a switch.
        /// </summary>
        private static int RunProgram(out string output, params string[] args)
        {
            // Trims a trailing '/' from the test's base folder, which is also the program's
            // folder.
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            string exe = "FenteVo.PersistentStorage.Import.exe";
            // The Mono.Runtime type exists only under Mono. There the exe is started through the
            // mono host with the exe name as its first argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Each argument is wrapped in double quotes, so paths with spaces stay one argument.
            var start = new ProcessStartInfo(mono ? "mono" : Path.Combine(bin, exe), (mono ? exe + " " : "") + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                // Working from the program's folder makes relative paths resolve against it, as
                // FromProgram expects.
                WorkingDirectory = bin,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // Passes the server address variable on, so the child process connects to the same
            // test server.
            start.EnvironmentVariables[PsParametrizationFactory.AddressVariable] = Environment.GetEnvironmentVariable(PsParametrizationFactory.AddressVariable);
            using (Process process = Process.Start(start))
            {
                // Reading starts before the wait, so the child cannot block on a full output pipe
                // and never exit.
                var read = process.StandardOutput.ReadToEndAsync();
                bool exited = process.WaitForExit(60000);
                // After 60 seconds the process is killed, and the assert then fails the test.
                if (!exited)
                    process.Kill();
                Assert.True(exited);
                output = read.Result;
                return process.ExitCode;
            }
        }

        private static string FromProgram(string path)
        {
            // Strips '/' at both ends, so splitting gives exactly one segment per folder.
            string bin = AppDomain.CurrentDomain.BaseDirectory.Trim('/');
            // A path starting with '/' is rewritten relative to the program folder by climbing one
            // "../" per segment. For example, with bin "/a/b" and path "/tmp/x" the result is
            // "../../tmp/x". Other paths are returned unchanged.
            return path.StartsWith("/") ? string.Concat(Enumerable.Repeat("../", bin.Split('/').Length)) + path.TrimStart('/') : path;
        }

        [Fact]
        public void ConsoleModeImportsThePathOnlyNewerWhenAskedAndAnswersHelpAndAMissingPath()
        {
            string output;
            // -help exits with 0, and its text names the -newer switch.
            Assert.Equal(0, RunProgram(out output, "-help"));
            Assert.Contains("-newer", output);
            // -p without a path exits with 1 and reports it missing.
            Assert.Equal(1, RunProgram(out output, "-p"));
            Assert.Contains("missing", output);

            Write("v2/engine.esf", EngineControlUnitTests.Esf);
            Write("v2/list.esl", "<esflist code='8' major='2' minor='0'><esfitem code='5' name='Engine' major='2' minor='1' file='engine.esf'/></esflist>");
            // Imports list code 8 at version 2.0 first, so the server holds the newer version.
            using (var import = new ImportFile(Path.Combine(dir, "v2"), client))
                Assert.True(import.Import());
            Write("v1/engine.esf", EngineControlUnitTests.Esf);
            Write("v1/list.esl", "<esflist code='8' major='1' minor='0'><esfitem code='5' name='Engine' major='2' minor='1' file='engine.esf'/></esflist>");
            // Importing the older list with -newer still exits with 0, but the stored 2.0 list is
            // kept.
            Assert.Equal(0, RunProgram(out output, "-p", FromProgram(Path.Combine(dir, "v1")), "-newer"));
            Assert.Equal(new Version(2, 0), Named<EcuListDto>(CoreObjectType.EcuList, l => l.EcuListType == 8).DtoFdDataVersion);
            // Without the switch, an import does replace the list with version 1.0.
            using (var import = new ImportFile(Path.Combine(dir, "v1"), client))
                Assert.True(import.Import());
            Assert.Equal(new Version(1, 0), Named<EcuListDto>(CoreObjectType.EcuList, l => l.EcuListType == 8).DtoFdDataVersion);
            // output still holds the run with -newer, which reports the import as completed.
            Assert.Contains("completed", output);
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a non-public instance field of the owner's run-time type, for controls and
            // state the form does not expose.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Runs the action on the shared window thread, answering a file dialog that it opens with
        /// the given file.
        /// </summary>
        private static void Ui(Action action, string file = null)
        {
            // Runs on the shared window thread, so the form and its dialogs belong to that
            // thread's message loop.
            IAsyncResult run = WindowThread.Window.BeginInvoke(new Action(() =>
            {
                // A Forms timer ticks on the window thread even while a modal dialog runs its own
                // loop inside action(), so it can reach that dialog.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    // The last visible modal form is taken as the dialog the action opened.
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    // Takes an editable drop-down of exactly type ComboBox, the dialog's file name
                    // box.
                    ComboBox name = dialog?.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button open = dialog?.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Open");
                    if (name != null && open != null && file != null)
                    {
                        name.Text = file;
                        // Cleared so the dialog is answered only once, even if later ticks find it
                        // again.
                        file = null;
                        // The click is posted to the dialog, so it runs after this tick handler
                        // returns.
                        dialog.BeginInvoke(new Action(open.PerformClick));
                    }
                };
                timer.Start();
                try
                {
                    action();
                    // Lets messages posted by the action run before the timer is disposed.
                    Application.DoEvents();
                }
                finally
                {
                    timer.Dispose();
                }
            }));
            // Fails if the window thread has not finished within 30 seconds.
            Assert.True(run.AsyncWaitHandle.WaitOne(30000));
            // EndInvoke completes the call and raises any exception the action threw on the window
            // thread.
            WindowThread.Window.EndInvoke(run);
        }

        [Fact]
        public void WindowImportsThePackageChosenInItAndLogsTheResult()
        {
            var items = new Items(client);
            string package = items.Export(client, dir);
            Assert.True(client.Del(CoreObjectType.Archive, items.Archive.Id));
            // Assigned inside Ui on the window thread, and null-checked in finally in case
            // creation failed.
            PSImport form = null;
            try
            {
                Ui(() =>
                {
                    // The form's PS client connects in its constructor; Mono's WCF may wait there for
                    // completions posted to the window thread's context, which is blocked, so the
                    // form is made without one.
                    SynchronizationContext context = SynchronizationContext.Current;
                    // Without this, creating the form's first control could install a new Forms
                    // context despite the null set below.
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(null);
                    try
                    {
                        form = new PSImport(false, CustomizationMode.UnitTests);
                    }
                    finally
                    {
                        // Both changes are undone in finally, so the window thread keeps its
                        // context even if the constructor throws.
                        SynchronizationContext.SetSynchronizationContext(context);
                        WindowsFormsSynchronizationContext.AutoInstall = true;
                    }
                    form.Show();
                });
                // The form was created with false, so it runs as a window rather than in console
                // mode.
                Assert.False(form.IsConsoleVersion);
                Assert.NotNull(Field<Button>(form, "openFileButton").Image);
                // Otherwise Mono's file dialog opens in the desktop folder, which a test machine may lack.
                Field<OpenFileDialog>(form, "openFileDialog").InitialDirectory = dir;
                // Clicks the open button and answers the file dialog with the exported package
                // path.
                Ui(Field<Button>(form, "openFileButton").PerformClick, package);
                Assert.Equal(package, Field<TextBox>(form, "fileTextBox").Text);
                Ui(Field<Button>(form, "importFileButton").PerformClick);
                string text = null;
                // The log box is read on the window thread that owns it.
                Ui(() => text = Field<RichTextBox>(form, "messagesRtb").Text);
                Assert.Contains("Entity successfully inserted", text);
                Assert.Contains(string.Format("import of {0} was completed", package), text);
                // The deleted archive is back on the server.
                Named<ArchiveDto>(CoreObjectType.Archive, a => a.Name == items.Name);
            }
            finally
            {
                if (form != null)
                {
                    // Closed on the window thread, then the form's own client is disposed.
                    Ui(form.Close);
                    Field<PsClient>(form, "_psClient")?.Dispose();
                    // Every RichTextBoxLogger in the shared PsLogger is removed, so later tests do
                    // not log into a closed form. ToArray copies them first so the set is not
                    // changed while it is enumerated.
                    var loggers = Field<ISet<ILogger>>(PsLogger.Instance, "_internalLoggers");
                    foreach (ILogger logger in loggers.Where(l => l.GetType().Name == "RichTextBoxLogger").ToArray())
                        PsLogger.Instance.RemoveCustomLogger(logger);
                }
            }
        }
    }
}
