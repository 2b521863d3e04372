using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenteVo.NanoEdit.Programmer.LMDFU;
using FenteVo.NanoEdit.Programmer.Nano;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// Firmware download through the lmdfu.dll stand-in (stubs/NanoDfu): its devices are the lines of
    /// the file that LMDFU_DEVICES names, each with the file that stands for its flash.
    /// </summary>
    public class NanoEditProgrammerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "nanodfu-" + Guid.NewGuid().ToString("N"));
        private readonly NanoProgrammer programmer = new NanoProgrammer();
        internal static readonly Control window = WindowThread();
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim();
        private RunWorkerCompletedEventArgs result;
        private int lastPercent = -1;

        public NanoEditProgrammerTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("LMDFU_DEVICES", Path.Combine(dir, "devices.txt"));
            programmer.VendorID = 0x1CC9;
            programmer.ProductID = 0x0016;
            programmer.SerialNumber = "1002";
            programmer.IgnoreSerialNumber = false;
            programmer.FlashAddress = 0x1800;
            programmer.DownloadProgressChanged += (s, e) => lastPercent = e.ProgressPercentage;
            programmer.DownloadComplete += (s, e) => { result = e; completed.Set(); };
        }

        /// <summary>
        /// The programmer runs on a window thread with its message loop, as in the program. Mono's
        /// Windows Forms posts every completion to the thread of the process's first control, so
        /// that control is made there and the thread serves all tests.
        /// </summary>
        private static Control WindowThread()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            new Thread(() => { control = new Control(); control.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true }.Start();
            ready.Wait();
            return control;
        }

        public void Dispose()
        {
            window.Invoke(new Action(programmer.StopProgramming));
            Directory.Delete(dir, true);
        }

        private void Devices(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(dir, "devices.txt"), lines.Select(l => l + " " + Path.Combine(dir, l.Split(' ')[2] + ".flash")));
        }

        private byte[] Image(int size)
        {
            var image = new byte[size];
            new Random(size).NextBytes(image);
            programmer.FileName = Path.Combine(dir, "firmware.bin");
            File.WriteAllBytes(programmer.FileName, image);
            return image;
        }

        private bool Start()
        {
            return (bool)window.Invoke(new Func<bool>(programmer.StartProgramming));
        }

        [Fact]
        public void ImageIsProgrammedIntoTheOneMatchingDfuDevice()
        {
            Devices("0x1cc9 0x0016 1001 1 0x1800 0x40000", "0x1cc9 0x0016 1002 0 0x1800 0x40000",
                    "0x1cc9 0x0016 1002 1 0x1800 0x40000");
            byte[] image = Image(5000);

            Assert.True(Start());
            Assert.True(completed.Wait(30000));
            Assert.Null(result.Error);
            Assert.False(result.Cancelled);
            byte[] flash = File.ReadAllBytes(Path.Combine(dir, "1002.flash"));
            Assert.Equal(image, flash.Skip(0x1800).ToArray());
            Assert.False(File.Exists(Path.Combine(dir, "1001.flash")));
            Assert.True(SpinWait.SpinUntil(() => lastPercent == 100, 10000));
        }

        [Fact]
        public void TwoMatchingDevicesGiveDuplicityError()
        {
            Devices("0x1cc9 0x0016 1002 1 0x1800 0x40000", "0x1cc9 0x0016 1003 1 0x1800 0x40000");
            programmer.IgnoreSerialNumber = true;
            Image(100);

            Assert.True(Start());
            Assert.True(completed.Wait(30000));
            Assert.Equal(2, Assert.IsType<DeviceDuplicityException>(result.Error).NumDevices);
        }

        [Fact]
        public void WithoutMatchingDeviceScanningGoesOnUntilStopped()
        {
            Devices("0x1cc9 0x0017 1002 1 0x1800 0x40000", "0x1cd9 0x0016 1002 1 0x1800 0x40000");
            Image(100);

            Assert.True(Start());
            Assert.False(completed.Wait(2000));
            Assert.False(Start());
            window.Invoke(new Action(programmer.StopProgramming));
            Assert.True(completed.Wait(10000));
            Assert.True(result.Cancelled);
        }

        [Fact]
        public void ImageLargerThanTheFlashIsRefused()
        {
            Devices("0x1cc9 0x0016 1002 1 0x1800 0x2000");
            Image(0x801);

            Assert.True(Start());
            Assert.True(completed.Wait(30000));
            Assert.IsType<FileSizeException>(result.Error);
            Assert.False(File.Exists(Path.Combine(dir, "1002.flash")));
        }
    }
}
