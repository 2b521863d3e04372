using System;
using System.IO;
using FenteVo.Cooperation;
using Xunit;

namespace FenteVo.Tests
{
    public class CooperationTests
    {
        [Fact]
        public void PathsGiveTheSuiteFoldersOfAProduct()
        {
            var data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            Assert.Equal(Path.Combine(data, "FenteVo PC Suite", "NanoEdit"), Paths.GetProductDataDir(ProgramCode.NanoEdit, false));
            Assert.Equal(Path.Combine(data, "FenteVo PC Suite", "Tools", "USBDeviceManager"), Paths.GetProductDataDir(ProgramCode.USBDeviceManager, true));
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            Assert.Equal(Path.Combine(documents, "FenteVo PC Suite", "LiteEdit3", "App", "Displays"), Paths.GetProductDisplaysDir(ProgramCode.LiteEdit3, true));
            Assert.Equal(Path.Combine(data, "FenteVo PC Suite", "Database"), Paths.GetDatabaseDir());

            Assert.Equal("Persistent Storage", Paths.GetProductName(ProgramCode.FenteVoPersistentStorage));
            Assert.Equal(ProgramCode.FenteVoPersistentStorage, Paths.GetProductFromName("Persistent Storage"));
            Assert.Equal(Paths.NoneProduct, Paths.GetProductName(ProgramCode.MCDAQ));
            Assert.Equal(ProgramCode.None, Paths.GetProductFromName("genconfig"));
        }

        [Fact]
        public void ProgramInstancesTakeTheFirstFreeNumber()
        {
            var product = "Test" + Guid.NewGuid().ToString("N");
            var first = new ProgramInstance(product);
            var second = new ProgramInstance(product);
            Assert.Equal(1, first.InstanceNumber);
            Assert.Equal(2, second.InstanceNumber);
            first.ProgramMutex.ReleaseMutex();
            first.ProgramMutex.Dispose();
            var third = new ProgramInstance(product);
            Assert.Equal(1, third.InstanceNumber);
        }

        [Fact]
        public void ProgramIdentificationCarriesCodeAndVersion()
        {
            var identification = new ProgramIdentification(ProgramCode.NanoEdit, new ApplicationVersion("2.3.1.12"));
            Assert.Equal(0x10, (int)identification.Code);
            Assert.Equal("2.3.1.12", identification.Version.ToString());
            Assert.True(identification.Version.HasBuild);

            // The two controller words: major * 100 + minor, patch * 1000 + build.
            var fromWords = new ApplicationVersion((ushort)203, (ushort)1012);
            Assert.Equal(identification.Version, fromWords);
            Assert.Equal(fromWords, new ApplicationVersion(fromWords.ToUint()));
            Assert.Equal("2.3", new ApplicationVersion((byte)23).ToString());
            Assert.Equal(23, new ApplicationVersion((byte)23).ToByte());
            Assert.Equal("1.4.2", new ApplicationVersion(1, 4, 2).ToString());
            Assert.False(new ApplicationVersion("1.4.2").HasBuild);
            Assert.True(new ApplicationVersion(1, 10).CompareTo(new ApplicationVersion(1, 9, 9, 9)) > 0);
            Assert.Throws<FormatException>(() => new ApplicationVersion("7"));
        }

        [Fact]
        public void ArgumentsParseIntoSwitchesAndParameters()
        {
            // As the PS Import console passes them.
            var import = new CommandLineArgumentsParser(new[] { "-P", @"c:\pkg.psi", "-Newer" }, ParseTypes.CaseInsensitive);
            Assert.True(import.ParameterExists("p", out var path));
            Assert.Equal(@"c:\pkg.psi", path);
            Assert.True(import.SwitchExists("newer"));
            Assert.False(import.SwitchExists("help"));
            Assert.False(import.SwitchExists("p"));

            // As the PS service passes its start parameters.
            var service = new CommandLineArgumentsParser(new[] { "Clear" }, ParseTypes.Switches);
            Assert.True(service.SwitchExists("clear"));

            var classic = new CommandLineArgumentsParser(new[] { "/Mode", "fast", "-v" }, ParseTypes.Classic);
            Assert.True(classic.ParameterExists("Mode", out var mode));
            Assert.Equal("fast", mode);
            Assert.False(classic.ParameterExists("mode", out _));
            Assert.True(classic.SwitchExists("v"));
        }

        private class SampleApplication : ConsoleApplication
        {
            public Func<CommandLineArgumentsParser, int> Body;

            protected override int OnRun()
            {
                return Body(CommandLineArguments);
            }
        }

        [Fact]
        public void ConsoleApplicationRunsAndTurnsExceptionsIntoExitCodeOne()
        {
            var output = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(output);
            try
            {
                var application = new SampleApplication { Body = arguments => arguments.SwitchExists("ok") ? 0 : 3 };
                Assert.Equal(0, application.Run(new[] { "-ok" }));
                Assert.Contains("[Version ", output.ToString());
                Assert.Equal(3, application.Run(new string[0]));

                application.Body = arguments => throw new InvalidOperationException("broken");
                application.ShowVersionInfo = false;
                output.GetStringBuilder().Clear();
                Assert.Equal(1, application.Run(new string[0]));
                Assert.StartsWith("System.InvalidOperationException: broken", output.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
            }
        }
    }
}
