/*
 * Runs the licence service executable as a separate mono-service process and checks it both
 * through its WCF endpoint and through its effect on persistent storage. The constructor opens a
 * data-collection server with an uploads folder and a PsClient, and saves the service's settings
 * before any ServiceProcess is started. ServiceProcess copies the executable, rewrites its config
 * with a free WCF address and the data-collection server's address, and launches it. Tests add
 * buffered archives through the PsClient, wait with WaitFor until each archive is marked as a
 * known configuration, and inspect the XML metadata files saved in the uploads folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using FenteVo.Cooperation;
using FenteVo.LicenceService.PsCommunication;
using FenteVo.LicenceService.ServerWcfLib;
using FenteVo.LicenceService.Start;
using FenteVo.LicenceService.WebLayer;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using Xunit;
using DataCollection = FenteVo.DataCollectionServer.DataCollectionServer;

namespace FenteVo.Tests
{
    /// <summary>
    /// The licence and data-collection service (015–017, started by 040) under mono-service,
    /// against the tests' PS server and the data-collection stand-in, both in this process.
    /// </summary>
    public class LicenceServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory, service
        /// copy and uploads folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "licence-tests-" + Guid.NewGuid().ToString("N"));
        private readonly DataCollection _web;
        private readonly PsClient _ps;

        public LicenceServiceTests()
        {
            // A null address means the PS server for tests is not available, and every later PS
            // call would fail.
            Assert.NotNull(PsTestServer.Address);
            _web = new DataCollection(Path.Combine(_dir, "uploads"));
            _ps = new PsClient(null, CustomizationMode.UnitTests);
            // A pass every 200 ms with no random extra (the service's PS settings).
            Assert.True(_ps.SaveSettings(TimeSpan.FromMilliseconds(200), "DelayBetweenSent", ComponentsGuids.LicenceService));
            // Both settings are stored under the LicenceService component GUID; with a zero random
            // extra, the interval between passes stays at the 200 ms set above.
            Assert.True(_ps.SaveSettings(TimeSpan.Zero, "DelayAddRandomTime", ComponentsGuids.LicenceService));
        }

        public void Dispose()
        {
            _ps.Dispose();
            _web.Dispose();
            // An IOException while deleting is swallowed, so cleanup never fails a test.
            try
            {
                Directory.Delete(_dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The service program under mono-service, from a copy with its app.config set to free
        /// ports: the WCF endpoint, and the stand-in as the data-collection server. The PS server's
        /// address comes from the environment (PsTestServer).
        /// </summary>
        private sealed class ServiceProcess : IDisposable
        {
            /// <summary>
            /// Built once per instance from a free port; IsLicenceProductOk connects to this same
            /// address.
            /// </summary>
            public readonly string Address = "net.tcp://localhost:" + PsTestServer.FreePort() + "/FenteVo/LicenceService";
            public readonly string LockFile;
            private readonly Process _process;

            public ServiceProcess(string dir, string webServer)
            {
                // The executable is located through the assembly that defines
                // FenteVoLicenceService, and the .config beside it serves as the template.
                var exe = typeof(FenteVoLicenceService).Assembly.Location;
                var name = Path.GetFileName(exe);
                dir = Path.Combine(dir, "service");
                Directory.CreateDirectory(dir);
                // The copy has its own folder, so the rewritten config leaves the build output
                // untouched; File.Copy throws if the file already exists, so only one
                // ServiceProcess can run per test directory.
                File.Copy(exe, Path.Combine(dir, name));
                var config = XDocument.Load(exe + ".config");
                // Single() throws unless the config has exactly one endpoint element and exactly
                // one add element with the server key, so a changed config breaks this setup at
                // once.
                config.Descendants("endpoint").Single().SetAttributeValue("address", Address);
                config.Descendants("add").Single(e => (string)e.Attribute("key") == WebCommConst.ServerSetting).SetAttributeValue("value", webServer);
                config.Save(Path.Combine(dir, name + ".config"));
                LockFile = Path.Combine(dir, "service.lock");
                // --no-daemon keeps mono-service in the foreground so that _process tracks the
                // service itself; -l names the lock file that the first test checks, and -d sets
                // the working directory to the copy's folder.
                var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + LockFile + " -d:" + dir + " " + name) { UseShellExecute = false };
                // MONO_PATH points at the build output, so the copied executable still resolves
                // its dependent assemblies from there.
                start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(exe);
                _process = Process.Start(start);
            }

            public bool Exited => _process.HasExited;

            public bool IsLicenceProductOk(ProgramCode product)
            {
                var factory = new ChannelFactory<ILicenceWcfService>(new NetTcpBinding(SecurityMode.None), Address);
                try
                {
                    // Retries every 100 ms for up to 60 seconds, because the endpoint does not
                    // accept connections until the process is up. Only communication and socket
                    // errors are retried, and only while the process is running, so a crashed
                    // service or any other error surfaces at once.
                    for (var until = DateTime.Now.AddSeconds(60); ; Thread.Sleep(100))
                    {
                        try
                        {
                            return factory.CreateChannel().IsLicenceProductOk(product);
                        }
                        catch (Exception ex) when ((ex is CommunicationException || ex is System.Net.Sockets.SocketException) && DateTime.Now < until && !_process.HasExited)
                        {
                        }
                    }
                }
                finally
                {
                    // Abort tears down the factory without waiting, including after a failed
                    // channel.
                    factory.Abort();
                }
            }

            /// <summary>Stops the service as its README command does (kill, i.e. SIGTERM).</summary>
            public void Stop()
            {
                // Skipped if the process has already ended; waiting for the kill command does not
                // mean the service has finished shutting down.
                if (!_process.HasExited)
                    using (var kill = Process.Start("kill", _process.Id.ToString()))
                        kill.WaitForExit();
                // The service gets 10 seconds to end after SIGTERM and is then killed outright, so
                // the test cannot hang.
                if (!_process.WaitForExit(10000))
                    _process.Kill();
            }

            public void Dispose()
            {
                Stop();
                _process.Dispose();
            }
        }

        /// <summary>
        /// Polls every 50 ms for up to 60 seconds and returns false instead of throwing, so callers
        /// wrap it in Assert.True.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (var until = DateTime.Now.AddSeconds(60); !condition(); Thread.Sleep(50))
                if (DateTime.Now > until) return false;
            return true;
        }

        /// <summary>
        /// The archive payload; each uploaded .file is compared with it byte for byte.
        /// </summary>
        private static readonly byte[] ArchiveData = { 0x41, 0x52, 0x0D, 0x0A, 0x00, 0xFF, 0x2D, 0x2D, 0x0D };

        /// <summary>A buffered archive whose configuration last changed long ago: the first to send.</summary>
        private BufferedArchiveDto AddBufferedArchive()
        {
            // A random serial number lets Uploads pick out this archive's metadata among the
            // others in the shared uploads folder.
            var archive = new BufferedArchiveDto(Guid.NewGuid())
            {
                SerialNumber = (uint)new Random().Next(), HwName = "IL3", ArchiveExtension = ".ail3",
                LastConfigurationChange = new DateTime(2001, 1, 1)
            };
            Assert.True(_ps.Add(CoreObjectType.BufferedArchive, archive, null, ArchiveData));
            return archive;
        }

        private bool IsSent(Guid id)
        {
            // The tests treat IsKnownConfiguration as the sent mark, read fresh from PS on each
            // call.
            return ((BufferedArchiveDto)_ps.GetSingle(CoreObjectType.BufferedArchive, id)).IsKnownConfiguration;
        }

        /// <summary>The metadata files that the stand-in stored for the archive (by its serial number).</summary>
        private string[] Uploads(BufferedArchiveDto archive)
        {
            // Loads every XML file in the uploads folder on each call and keeps those with a
            // Parameter named SerialNumber whose value equals the archive's serial number in
            // decimal.
            return Directory.GetFiles(_web.Folder, "*.xml").Where(f => XDocument.Load(f).Descendants("Parameter")
                .Any(p => (string)p.Attribute("name") == "SerialNumber" && (string)p.Attribute("value") == archive.SerialNumber.ToString())).ToArray();
        }

        [Fact]
        public void ServiceStartsUnderMonoServiceAnswersTheLicenceQueryAndStops()
        {
            using (var service = new ServiceProcess(_dir, _web.Address))
            {
                // A true answer also shows the process is up, because IsLicenceProductOk retries
                // until the endpoint answers.
                Assert.True(service.IsLicenceProductOk(ProgramCode.NanoEdit));
                Assert.True(File.Exists(service.LockFile));
                service.Stop();
                // Stop waits up to 10 seconds and then kills, so Exited holds either way; Dispose
                // calls Stop again, which then only waits on the ended process.
                Assert.True(service.Exited);
            }
        }

        [Fact]
        public void BufferedArchivesAreUploadedOnceAndMarkedAsSent()
        {
            // More than two in one run: a finished upload's connection is given back.
            var archives = new[] { AddBufferedArchive(), AddBufferedArchive(), AddBufferedArchive() };
            using (new ServiceProcess(_dir, _web.Address))
            {
                // Waits until PS shows all three archives as sent.
                Assert.True(WaitFor(() => archives.All(a => IsSent(a.Id))));
                var uploads = archives.Select(Uploads).ToArray();
                // u[0] is an archive's first metadata file, and its payload is the file with the
                // same name and the .file extension.
                Assert.All(uploads, u => Assert.Equal(ArchiveData, File.ReadAllBytes(Path.ChangeExtension(u[0], ".file"))));

                // Later passes find nothing new to send.
                Thread.Sleep(700);
                // 700 ms allows about three more 200 ms passes, and the number of metadata files
                // per archive must not change.
                Assert.Equal(uploads.Select(u => u.Length), archives.Select(a => Uploads(a).Length));
            }
        }

        [Fact]
        public void RefusedUploadLeavesTheArchiveForTheNextPass()
        {
            // Refusal is switched on before the service starts, so the first pass is refused.
            _web.Refuse = true;
            var archive = AddBufferedArchive();
            using (new ServiceProcess(_dir, _web.Address))
            {
                // Once the refusal count rises, the archive must still be unmarked and have no
                // metadata file.
                Assert.True(WaitFor(() => _web.Refused > 0));
                Assert.False(IsSent(archive.Id));
                Assert.Empty(Uploads(archive));

                // With refusal off, a later pass sends the archive; a single metadata file shows
                // that the refused attempt stored nothing.
                _web.Refuse = false;
                Assert.True(WaitFor(() => IsSent(archive.Id)));
                Assert.Single(Uploads(archive));
            }
        }
    }
}
