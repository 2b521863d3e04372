/*
 * These tests start the USB device manager service inside the test process and talk to it over its
 * IPC pipe. Each RunningUDMService writes a device table and a COM database to its own temporary
 * directory, points the WINSYS_DEVICES and WINSYS_COMDB environment variables at them, and then
 * calls OnStart. Send packs requests into one package and sends it through an IPCClient. It
 * gathers answers and errors from the client's events and blocks until the client raises Stopped.
 * Dispose stops the service if the test has not already done so, then deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FenteVo.IPC;
using FenteVo.IPC.UDM;
using FenteVo.USBDeviceManagerService;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// The service started in-process (OnStart/OnStop as mono-service calls them) over the device
    /// layer stand-in, with its device table and COM database in temporary files.
    /// </summary>
    internal sealed class RunningUDMService : UDMService
    {
        /// <summary>
        /// Every line that Device writes starts with this value as its first tab-separated field.
        /// </summary>
        public const string Ports = "{4D36E978-E325-11CE-BFC1-08002BE10318}";
        /// <summary>
        /// Vendor1 and Vendor2 differ only in their last character, and WithConflict puts both on
        /// COM3 so that they conflict.
        /// </summary>
        public const string Vendor1 = @"USB\VID_1CC9&PID_0004\5&2B3C&0&1";
        public const string Vendor2 = @"USB\VID_1CC9&PID_0004\5&2B3C&0&2";
        public const string Other = @"FTDIBUS\VID_0403+PID_6001+A1B2\0000";

        /// <summary>
        /// The file paths are kept so tests can read the database back and Dispose can find the
        /// directory to delete.
        /// </summary>
        public readonly string DevicesFile;
        public readonly string ComDBFile;

        /// <summary>
        /// Built-in COM1, two vendor devices on COM3, another USB device on COM4 and LPT1;
        /// the database holds the given ports.
        /// </summary>
        public static RunningUDMService WithConflict(params int[] claimedPorts)
        {
            // With claimedPorts (1, 3), the database holds lines "1" and "3", so COM3 is claimed
            // and COM4 is free.
            return new RunningUDMService(Device(@"ACPI\PNP0501\0", "COM1") + Device(Vendor1, "COM3") + Device(Vendor2, "COM3")
                                         + Device(Other, "COM4") + Device(@"ACPI\PNP0401\0", "LPT1"), claimedPorts);
        }

        public static string Device(string instanceID, string portName)
        {
            // For example, Device("X", "COM3") gives Ports + "\tX\tPort X\tCOM3\n": class,
            // instance ID, description and port name.
            return Ports + "\t" + instanceID + "\tPort " + instanceID + "\t" + portName + "\n";
        }

        public RunningUDMService(string devices, params int[] claimedPorts)
        {
            // A fresh GUID gives each service its own directory, so tests that run one after
            // another never share files.
            string dir = Path.Combine(Path.GetTempPath(), "udm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            DevicesFile = Path.Combine(dir, "devices.txt");
            ComDBFile = Path.Combine(dir, "comdb.txt");
            File.WriteAllText(DevicesFile, devices);
            // The database has one port number per line, and it is an empty file when no ports are
            // given.
            File.WriteAllLines(ComDBFile, claimedPorts.Select(port => port.ToString()).ToArray());
            // These variables are process-wide and are set before OnStart, so the service started
            // next uses this instance's files.
            Environment.SetEnvironmentVariable("WINSYS_DEVICES", DevicesFile);
            Environment.SetEnvironmentVariable("WINSYS_COMDB", ComDBFile);
            // OnStart gets an empty argument array, the same as a service started with no
            // arguments.
            OnStart(new string[0]);
        }

        /// <summary>
        /// The flag stops Dispose from running OnStop a second time after a test has already called
        /// Stop.
        /// </summary>
        private bool stopped;

        public void Stop(TimeSpan within)
        {
            // The flag is set before the thread starts, so Dispose does not retry even if the join
            // below times out and the assertion throws.
            stopped = true;
            // OnStop runs on its own thread so that, if it hangs, the join fails the test instead
            // of blocking the test run.
            Thread stop = new Thread(OnStop);
            stop.Start();
            Assert.True(stop.Join(within), "OnStop did not return");
        }

        protected override void Dispose(bool disposing)
        {
            // The service is stopped before its directory is deleted below.
            if (disposing && !stopped)
                Stop(TimeSpan.FromSeconds(10));
            if (disposing)
                Directory.Delete(Path.GetDirectoryName(DevicesFile), true);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sends the requests in one package through 013's client and returns the answers.
        /// </summary>
        public static List<IIPCAnswer> Send(params IIPCRequest[] requests)
        {
            List<IPCErrorArgs> errors;
            List<IIPCAnswer> answers = Send(out errors, requests);
            // Errors are turned into strings so that a failure message shows their text.
            Assert.Empty(errors.Select(error => error.ToString()));
            return answers;
        }

        public static List<IIPCAnswer> Send(out List<IPCErrorArgs> errors, params IIPCRequest[] requests)
        {
            List<IIPCAnswer> answers = new List<IIPCAnswer>();
            // A lambda cannot capture an out parameter, so the handlers add to the local
            // errorList, which is the same list.
            List<IPCErrorArgs> errorList = errors = new List<IPCErrorArgs>();
            ManualResetEvent stopped = new ManualResetEvent(false);
            // Timeouts are in milliseconds: 3 s to connect and 30 s to read.
            IPCClient client = new IPCClient { PipeName = UDMServerSettings.PIPE_NAME, ConnectionTimeOut = 3000, ReadTimeOut = 30000 };
            client.Answer += (sender, args) => answers.Add(args.Answer);
            client.Error += (sender, args) => errorList.Add(args);
            client.Stopped += (sender, args) => stopped.Set();
            client.SendPackageToServer(new RequestQueue(requests));
            // Answers arrive through the Answer event, and the list is returned only after Stopped
            // fires or after 60 s, which fails the test.
            Assert.True(stopped.WaitOne(60000));
            return answers;
        }

        /// <summary>
        /// RequestQueue hands the requests out one at a time in the order given, and Reset does
        /// nothing to it.
        /// </summary>
        private class RequestQueue : IIPCPackage
        {
            private readonly Queue<IIPCRequest> requests;

            public RequestQueue(IIPCRequest[] requests)
            {
                this.requests = new Queue<IIPCRequest>(requests);
            }

            public IIPCRequest NextRequest()
            {
                // Once every request has been taken, it returns null.
                return requests.Count > 0 ? requests.Dequeue() : null;
            }

            public void Reset()
            {
            }
        }
    }

    /// <summary>
    /// Parallel runs are turned off because the tests share the process environment variables and
    /// the pipe name.
    /// </summary>
    [CollectionDefinition("USB device manager", DisableParallelization = true)]
    public class USBDeviceManagerCollection
    {
    }

    [Collection("USB device manager")]
    public class USBDeviceManagerServiceTests
    {
        private static UDMUSBDevice Find(IUDMAnswerUSBDeviceList list, string instanceID)
        {
            // Single also checks that the ID appears exactly once, and it throws when there is no
            // match or more than one.
            return list.Items.Single(device => device.DeviceInstanceID == instanceID);
        }

        [Fact]
        public void DeviceListGroupsByPortNameWithConflictsAndDatabaseState()
        {
            using (RunningUDMService.WithConflict(1, 3))
            {
                UDMAnswerUSBDeviceList list = (UDMAnswerUSBDeviceList)RunningUDMService.Send(new UDMRequestUSBDeviceList()).Single();

                Assert.Equal(5, list.Items.Count);
                UDMUSBDevice vendor1 = Find(list, RunningUDMService.Vendor1);
                Assert.Equal(3, vendor1.COMPortNumber);
                Assert.Equal(RunningUDMService.Vendor2, vendor1.ConflictDevices.Single().DeviceInstanceID);
                Assert.Equal(RunningUDMService.Vendor1, Find(list, RunningUDMService.Vendor2).ConflictDevices.Single().DeviceInstanceID);
                Assert.Empty(Find(list, RunningUDMService.Other).ConflictDevices);

                Assert.Equal(UDMCOMPortState.Claimed, vendor1.COMPortState);
                Assert.Equal(UDMCOMPortState.Free, Find(list, RunningUDMService.Other).COMPortState);
                UDMUSBDevice printerPort = Find(list, @"ACPI\PNP0401\0");
                // LPT1 has no COM number, so the list reports -1 and an Unknown state.
                Assert.Equal(-1, printerPort.COMPortNumber);
                Assert.Equal(UDMCOMPortState.Unknown, printerPort.COMPortState);
            }
        }

        [Fact]
        public void ComDatabaseStateClaimAutoClaimAndAlreadyClaimedPort()
        {
            using (RunningUDMService service = RunningUDMService.WithConflict(1, 3))
            {
                // In order, the requests are: a state query, a claim of 7, an auto claim, a second
                // state query, a repeat claim of 3, and a claim with neither a number nor
                // AutoClaim set.
                List<IIPCAnswer> answers = RunningUDMService.Send(
                    new UDMRequestCOMDatabaseState(),
                    new UDMRequestClaimCOMDatabase { COMPortNumber = 7 },
                    new UDMRequestClaimCOMDatabase { AutoClaim = true },
                    new UDMRequestCOMDatabaseState(),
                    new UDMRequestClaimCOMDatabase { COMPortNumber = 3 },
                    new UDMRequestClaimCOMDatabase());

                Func<IIPCAnswer, int[]> claimed = answer => ((IUDMAnswerCOMDatabaseState)answer).Items
                    .Where(item => item.COMPortState == UDMCOMPortState.Claimed).Select(item => item.COMPortNumber).ToArray();
                Assert.Equal(new[] { 1, 3 }, claimed(answers[0]));
                Assert.Equal(UDMCOMPortState.Free, ((IUDMAnswerCOMDatabaseState)answers[0]).Items[6].COMPortState);
                Assert.IsType<UDMAnswerClaimCOMDatabase>(answers[1]);
                Assert.IsType<UDMAnswerClaimCOMDatabase>(answers[2]);
                // With 1 and 3 already claimed, claiming 7 and then auto-claiming leaves 1, 3, 4
                // and 7. The file below lists the same ports in the same order.
                Assert.Equal(new[] { 1, 3, 4, 7 }, claimed(answers[3]));
                Assert.Equal(new[] { "1", "3", "4", "7" }, File.ReadAllLines(service.ComDBFile));

                // Claiming 3 a second time returns an error answer that carries the failing
                // request.
                UDMAnswerError alreadyClaimed = Assert.IsType<UDMAnswerError>(answers[4]);
                Assert.IsType<UDMRequestClaimCOMDatabase>(alreadyClaimed.Request);
                Assert.Contains("ClaimPort failed (error 32)", alreadyClaimed.ErrorMessage);
                Assert.Contains("ClaimPortNumberOutOfRange", Assert.IsType<UDMAnswerError>(answers[5]).ErrorMessage);
            }
        }

        [Fact]
        public void RemovedDeviceIsGoneUntilRescanInstallsItOnAFreePort()
        {
            using (RunningUDMService.WithConflict(1, 3))
            {
                // This device is built locally to name Vendor2 in the remove request.
                UDMUSBDevice vendor2 = new UDMUSBDevice(3, "COM3", UDMCOMPortState.Claimed, RunningUDMService.Vendor2, "");
                List<IIPCAnswer> answers = RunningUDMService.Send(
                    new UDMRequestRemoveUSBDevices { DevicesToRemove = { vendor2 } },
                    new UDMRequestUSBDeviceList(),
                    new UDMRequestScanForNewUSBDevices(),
                    new UDMRequestUSBDeviceList());

                Assert.IsType<UDMAnswerRemoveUSBDevices>(answers[0]);
                UDMAnswerUSBDeviceList afterRemove = (UDMAnswerUSBDeviceList)answers[1];
                Assert.DoesNotContain(afterRemove.Items, device => device.DeviceInstanceID == RunningUDMService.Vendor2);
                Assert.Empty(Find(afterRemove, RunningUDMService.Vendor1).ConflictDevices);

                Assert.IsType<UDMAnswerScanForNewUSBDevices>(answers[2]);
                UDMUSBDevice reinstalled = Find((UDMAnswerUSBDeviceList)answers[3], RunningUDMService.Vendor2);
                // Here COM1 is held by the ACPI port and claimed, COM3 by Vendor1 and COM4 by
                // Other, so the reinstalled device gets COM2.
                Assert.Equal("COM2", reinstalled.COMPortName);
                Assert.Equal(UDMCOMPortState.Claimed, reinstalled.COMPortState);
            }
        }

        private class UnsupportedRequest : IIPCRequest
        {
        }

        [Fact]
        public void UnsupportedRequestGetsErrorAnswer()
        {
            IIPCAnswer answer;
            UnsupportedRequest request = new UnsupportedRequest();
            // The executor is called directly, with no service or pipe involved.
            new UDMRequestExecutor(new FenteVo.USBDeviceManagerService.USBDeviceManager()).ExecuteRequest(request, out answer);

            UDMAnswerError error = Assert.IsType<UDMAnswerError>(answer);
            Assert.Same(request, error.Request);
            Assert.Equal("Request is not supported", error.ErrorMessage);
        }

        [Fact]
        public void ServiceStopsCleanlyAndNoLongerAnswers()
        {
            using (RunningUDMService service = RunningUDMService.WithConflict(1, 3))
            {
                Assert.Single(RunningUDMService.Send(new UDMRequestUSBDeviceList()));
                service.Stop(TimeSpan.FromSeconds(10));

                List<IPCErrorArgs> errors;
                // After Stop, the client gets no answers and reports at least one error.
                Assert.Empty(RunningUDMService.Send(out errors, new UDMRequestUSBDeviceList()));
                Assert.NotEmpty(errors);
            }
        }

        [Fact]
        public void AServerWhosePipeCannotBeMadeWaitsBetweenTriesAndStops()
        {
            IPCServer server = new IPCServer(); // no pipe name: every try to make the pipe fails
            System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
            // Processor time is measured across a one-second sleep. Staying under 500 ms shows
            // that the server waits between its failed attempts to make the pipe.
            TimeSpan before = process.TotalProcessorTime;
            server.Start();
            Thread.Sleep(1000);
            process.Refresh();
            Assert.True(process.TotalProcessorTime - before < TimeSpan.FromMilliseconds(500), "the server spins");

            // Stop runs on its own thread with a 10 s join, so a Stop that hangs fails the test.
            Thread stop = new Thread(server.Stop);
            stop.Start();
            Assert.True(stop.Join(TimeSpan.FromSeconds(10)), "Stop did not return");
        }
    }
}
