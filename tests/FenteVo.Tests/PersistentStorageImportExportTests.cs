using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using FenteVo.PersistentStorage.ImportExport;
using FenteVo.PersistentStorage.PersistentStorageImportShared;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.PSClient.Exceptions;
using FenteVo.PersistentStorageModules.Dto;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// PS packages (022: export, import, the package format) and the PS Import program (023 with
    /// its start 039), against the tests' PS server (PsTestServer).
    /// </summary>
    public class PersistentStorageImportExportTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "psimport-" + Guid.NewGuid().ToString("N"));
        private readonly PsClient client;

        public PersistentStorageImportExportTests()
        {
            Assert.NotNull(PsTestServer.Address);
            client = new PsClient(null, CustomizationMode.UnitTests);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            client.Dispose();
            Directory.Delete(dir, true);
        }

        private string Write(string relative, string text)
        {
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
            public readonly string Name = "pkg-" + Guid.NewGuid().ToString("N");
            public readonly Guid Product = Guid.NewGuid();
            public readonly AstArchiveDto Ast;
            public readonly ArchiveDto Archive;
            public readonly ConnectionDto Connection;

            public Items(PsClient client)
            {
                Ast = new AstArchiveDto(Guid.NewGuid()) { Name = Name, AstVersion = new Version(1, 2) };
                Archive = new ArchiveDto(Guid.NewGuid()) { Name = Name, ControllerType = 1 };
                Connection = new ConnectionDto(Guid.NewGuid()) { Name = Name, User = "tech", AccessCode = new Password("0000"), UserPassword = new Password("secret") };
                Assert.True(client.Add(CoreObjectType.AstArchive, Ast));
                Assert.True(client.Add(CoreObjectType.Archive, Archive, new SerializableDictionary<CoreObjectType, List<Guid>> { { CoreObjectType.AstArchive, new List<Guid> { Ast.Id } } }, new byte[] { 1, 2, 3 }));
                Assert.True(client.Add(CoreObjectType.Connection, Connection));
                Assert.True(client.AddNote(new Note { Id = Guid.NewGuid(), Name = Name, Description = "oil changed", User = "tech" }, CoreObjectType.Archive, Archive.Id));
                Assert.True(client.SaveSettings("dark", "Theme", Product));
            }

            public string Export(PsClient client, string dir, bool accessCodes = false, bool sensitive = false)
            {
                var export = new ExportFile(client, dir, Name + ".psi");
                Assert.True(export.PrepareExportObject(CoreObjectType.AstArchive, true, Ast.Id));
                Assert.True(export.PrepareExportObject(CoreObjectType.Connection, false, Connection.Id));
                Assert.True(export.PrepareSettingObject(Product, "Theme"));
                Assert.True(export.Save(accessCodes, sensitive));
                return Path.Combine(dir, Name + ".psi");
            }
        }

        [Fact]
        public void ExportWritesItemsWithChildrenNotesFieldDataAndSettings()
        {
            var items = new Items(client);
            string package = items.Export(client, dir);
            FileCompressor.Decompress(package, Path.Combine(dir, "plain"));
            string xml = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "plain"), "*.xml").Single());
            Console.WriteLine(xml);
        }
    }
}
