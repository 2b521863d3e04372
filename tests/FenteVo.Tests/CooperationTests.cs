/*
 * Checks the suite's folder and product-name lookups, the numbering of concurrent program
 * instances through their mutexes, and how ConsoleApplication turns OnRun results and exceptions
 * into exit codes and console output.
 */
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
            // A product without a suite name maps to Paths.NoneProduct, and an unknown name back
            // to ProgramCode.None.
            Assert.Equal(Paths.NoneProduct, Paths.GetProductName(ProgramCode.MCDAQ));
            Assert.Equal(ProgramCode.None, Paths.GetProductFromName("genconfig"));
        }

        [Fact]
        public void ProgramInstancesTakeTheFirstFreeNumber()
        {
            // A fresh product name, so instances left by other runs take no numbers.
            var product = "Test" + Guid.NewGuid().ToString("N");
            var first = new ProgramInstance(product);
            var second = new ProgramInstance(product);
            Assert.Equal(1, first.InstanceNumber);
            Assert.Equal(2, second.InstanceNumber);
            // Releasing and disposing the first mutex frees number 1, which the third instance
            // takes instead of 3. ReleaseMutex must run on the thread that took the mutex, as it
            // does here.
            first.ProgramMutex.ReleaseMutex();
            first.ProgramMutex.Dispose();
            var third = new ProgramInstance(product);
            Assert.Equal(1, third.InstanceNumber);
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
            // Console.Out is shared by the whole process, so finally restores it even when an
            // assertion fails.
            Console.SetOut(output);
            try
            {
                var application = new SampleApplication { Body = arguments => arguments.SwitchExists("ok") ? 0 : 3 };
                Assert.Equal(0, application.Run(new[] { "-ok" }));
                // By default Run prints a version line before the body runs.
                Assert.Contains("[Version ", output.ToString());
                Assert.Equal(3, application.Run(new string[0]));

                application.Body = arguments => throw new InvalidOperationException("broken");
                // With the version output off and the buffer cleared, the exception text is the
                // start of the output.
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
