/*
 * Drives the USB device manager through its shared instance and through the program's entry point,
 * with a RunningUDMService supplying the devices and COM database files. Because
 * UDMClient.Instance lives across tests, each test adds its Answer, Stopped or Error handler and
 * removes it in finally, and the Collection attribute keeps these tests from running in parallel
 * with each other. WaitUntil polls a condition, RunAndWait gathers answers until the manager
 * reports Stopped, CloseWindow answers a dialog from a pool thread, and RunProgram runs Main on a
 * background thread with a time limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenteVo.IPC;
using FenteVo.IPC.UDM;
using FenteVo.USBDeviceManager;
using Xunit;
using UDMClient = FenteVo.USBDeviceManager.USBDeviceManager;

namespace FenteVo.Tests
{
    [Collection("USB device manager")]
    public class USBDeviceManagerTests
    {
        private static UDMClient Manager
        {
            get { return UDMClient.Instance; }
        }

        /// <summary>
        /// Polls up to 300 times, 100 ms apart (about 30 seconds), then checks once more so a
        /// condition met on the last try still passes.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Runs the action and returns the answers the manager passes on until its client stops.
        /// </summary>
        private static List<IIPCAnswer> RunAndWait(Action action)
        {
            List<IIPCAnswer> answers = new List<IIPCAnswer>();
            // Handlers are attached before the action starts so no answer or stop is missed; the
            // manager then has 60 seconds to report Stopped.
            ManualResetEvent stopped = new ManualResetEvent(false);
            IPCAnswerDelegate onAnswer = (sender, args) => answers.Add(args.Answer);
            EventHandler onStopped = (sender, args) => stopped.Set();
            Manager.Answer += onAnswer;
            Manager.Stopped += onStopped;
            try
            {
                action();
                Assert.True(stopped.WaitOne(60000));
            }
            finally
            {
                Manager.Answer -= onAnswer;
                Manager.Stopped -= onStopped;
            }
            return answers;
        }

        /// <summary>
        /// Waits on another thread for a window with the title and closes it with the result;
        /// true once it was found and is gone.
        /// </summary>
        private static Task<bool> CloseWindow(string title, DialogResult result)
        {
            // Polls up to 300 times, 200 ms apart. Application.OpenForms can change while it is
            // enumerated here, which throws InvalidOperationException; continue then retries at
            // once without sleeping.
            return Task.Run(() =>
            {
                bool found = false;
                for (int i = 0; i < 300; i++)
                {
                    Form form = null;
                    try
                    {
                        form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                    }
                    catch (InvalidOperationException)
                    {
                        continue;
                    }
                    // True only once the window was seen and has since gone; if the 300 polls end
                    // first, the task returns false.
                    if (form == null && found)
                        return true;
                    if (form != null)
                    {
                        found = true;
                        // DialogResult is set on the form's own thread through BeginInvoke, and
                        // setting it on a modal dialog closes that dialog; it is set again on each
                        // poll while the window stays visible.
                        form.BeginInvoke((MethodInvoker)(() => form.DialogResult = result));
                    }
                    Thread.Sleep(200);
                }
                return false;
            });
        }

        /// <summary>
        /// Program.Main on its own thread; fails when it hasn't returned in time.
        /// </summary>
        private static int RunProgram(params string[] args)
        {
            int exitCode = -1;
            // The entry point takes the argument array as its single parameter, hence the wrapping
            // object[], and returns the exit code as an int; as a background thread, a Main that
            // never returns does not hold the process open.
            Thread main = new Thread(() => exitCode = (int)typeof(NoGUIManager).Assembly.EntryPoint.Invoke(null, new object[] { args }));
            main.IsBackground = true;
            main.Start();
            Assert.True(main.Join(60000), "Program.Main did not return");
            return exitCode;
        }

        [Fact]
        public void MainWindowListsDevicesAndRefreshListsThemAgain()
        {
            using (RunningUDMService service = RunningUDMService.WithConflict(1, 3))
            {
                FormMain form = null;
                ManualResetEvent shown = new ManualResetEvent(false);
                // The form runs on its own thread with its own message loop, and Shown signals
                // that it is ready for the checks.
                Thread ui = new Thread(() =>
                {
                    form = new FormMain();
                    form.Shown += (sender, args) => shown.Set();
                    Application.Run(form);
                });
                ui.IsBackground = true;
                ui.Start();
                Assert.True(shown.WaitOne(30000));

                ListView list = (ListView)form.Controls.Find("listViewDevices", true).Single();
                Button refresh = (Button)form.Controls.Find("buttonRefresh", true).Single();
                // Controls belong to the ui thread, so every read goes through form.Invoke; a row
                // is its sub-item texts joined by "|", and an enabled Refresh button is taken as
                // the list being settled.
                Func<string[]> rows = () => (string[])form.Invoke(new Func<string[]>(() => list.Items.Cast<ListViewItem>()
                    .Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))).ToArray()));
                Func<bool> idle = () => (bool)form.Invoke(new Func<bool>(() => refresh.Enabled));

                WaitUntil(() => rows().Length == 5 && idle());
                Assert.Contains("COM3|Port " + RunningUDMService.Vendor1 + "|" + RunningUDMService.Vendor1 + "|ERROR|OK", rows());
                Assert.Contains("COM4|Port " + RunningUDMService.Other + "|" + RunningUDMService.Other + "|OK|ERROR", rows());
                Assert.Contains(@"LPT1|Port ACPI\PNP0401\0|ACPI\PNP0401\0|OK|N/A", rows());

                // Appending one more device to the service's devices file and clicking Refresh
                // must raise the row count from 5 to 6.
                File.AppendAllText(service.DevicesFile, RunningUDMService.Device(@"USB\VID_1CC9&PID_0004\5&2B3C&0&3", "COM5"));
                form.Invoke((MethodInvoker)refresh.PerformClick);
                WaitUntil(() => rows().Length == 6);

                form.Invoke((MethodInvoker)form.Close);
                Assert.True(ui.Join(10000));
            }
        }

        [Fact]
        public void RepairRemovesConflictingVendorDeviceOrOnlyRepairsComDatabase()
        {
            using (RunningUDMService service = RunningUDMService.WithConflict(1, 3))
            {
                RunAndWait(Manager.RefreshUSBDeviceList);
                Assert.True(Manager.IsAnyFenteVoDeviceInConflict());

                List<IIPCAnswer> answers = RunAndWait(Manager.RepairAll);
                Assert.Equal(new[] { typeof(UDMAnswerRemoveUSBDevices), typeof(UDMAnswerClaimCOMDatabase), typeof(UDMAnswerScanForNewUSBDevices), typeof(UDMAnswerUSBDeviceList) },
                             answers.Select(answer => answer.GetType()));
                Assert.False(Manager.IsAnyFenteVoDeviceInError());
                // Of the two vendor devices on COM3 the first is removed and comes back on the lowest free port.
                Assert.Equal("COM2", Manager.USBDeviceList.Items.Single(device => device.DeviceInstanceID == RunningUDMService.Vendor1).COMPortName);
                Assert.Equal("COM3", Manager.USBDeviceList.Items.Single(device => device.DeviceInstanceID == RunningUDMService.Vendor2).COMPortName);
                Assert.Equal(new[] { "1", "2", "3", "4" }, File.ReadAllLines(service.ComDBFile));

                // With only "4" taken out of the COM database and no device conflict left, the
                // repair only claims the database and reports the list, and "4" is back
                // afterwards.
                File.WriteAllLines(service.ComDBFile, new[] { "1", "2", "3" });
                answers = RunAndWait(Manager.RepairAll);
                Assert.Equal(new[] { typeof(UDMAnswerClaimCOMDatabase), typeof(UDMAnswerUSBDeviceList) }, answers.Select(answer => answer.GetType()));
                Assert.Equal(new[] { "1", "2", "3", "4" }, File.ReadAllLines(service.ComDBFile));
            }
        }

        [Fact]
        public void NoGuiWithoutProblemShowsNoWindowAndExitsWithZero()
        {
            // A service with one vendor device on COM3: -nogui exits with 0 and the manager's list
            // holds exactly that device.
            using (new RunningUDMService(RunningUDMService.Device(RunningUDMService.Vendor1, "COM3"), 3))
            {
                Assert.Equal(0, RunProgram("-nogui"));
                Assert.False(Manager.IsAnyFenteVoDeviceInError());
                Assert.Equal(RunningUDMService.Vendor1, Manager.USBDeviceList.Items.Single().DeviceInstanceID);
            }
        }

        [Fact]
        public void NoGuiWithConflictAsksToRepairAndYesOpensMainWindow()
        {
            int packagesDone = 0;
            EventHandler onStopped = (sender, args) => Interlocked.Increment(ref packagesDone);
            Manager.Stopped += onStopped;
            try
            {
                using (RunningUDMService.WithConflict(1, 3))
                {
                    // Both searches start before Main so they are polling when the dialogs open;
                    // the second runs only after the prompt was answered Yes, and closes the main
                    // window with Cancel.
                    Task<bool> prompt = CloseWindow("FenteVo USB device error", DialogResult.Yes);
                    Task<bool> mainWindow = prompt.ContinueWith(answered => answered.Result && CloseWindow("USB Device Manager", DialogResult.Cancel).Result);

                    Assert.Equal(0, RunProgram("-nogui"));
                    Assert.True(prompt.Result);
                    Assert.True(mainWindow.Result);
                    // The check's device list, then the main window's own.
                    WaitUntil(() => packagesDone == 2);
                }
            }
            finally
            {
                Manager.Stopped -= onStopped;
            }
        }

        [Fact]
        public void NoGuiWithoutServiceShowsClientError()
        {
            List<IPCErrorType> errors = new List<IPCErrorType>();
            IPCErrorDelegate onError = (sender, args) => errors.Add(args.ErrorType);
            Manager.Error += onError;
            try
            {
                // No service is running here, so the client's one error is a connection timeout,
                // and the program still exits with 0 once its error box is closed with OK.
                Task<bool> errorBox = CloseWindow("Error", DialogResult.OK);
                Assert.Equal(0, RunProgram("-nogui"));
                Assert.True(errorBox.Result);
                Assert.Equal(IPCErrorType.ConnectionTimeOut, Assert.Single(errors));
            }
            finally
            {
                Manager.Error -= onError;
            }
        }

        [Fact]
        public void CommandLineReadsNoGuiAndKeepsOnlyAnExistingWindowHandle()
        {
            // 123456 is not the handle of an existing window, so WindowHandle stays IntPtr.Zero
            // while -nogui is still read.
            UDMCommandLineArguments noWindow = new UDMCommandLineArguments(new[] { "-nogui", "-hwnd", "123456" });
            Assert.True(noWindow.NoGUI);
            Assert.Equal(IntPtr.Zero, noWindow.WindowHandle);

            using (Form form = new Form())
            {
                // The slash form in upper case is accepted as well; reading form.Handle creates
                // the window, so its handle is kept.
                UDMCommandLineArguments withWindow = new UDMCommandLineArguments(new[] { "/HWND", form.Handle.ToString() });
                Assert.False(withWindow.NoGUI);
                Assert.Equal(form.Handle, withWindow.WindowHandle);
            }
        }
    }
}
