/*
 * Drives cmpDirectController and DirectArchiveManipulator against a simulated controller held in
 * an XML file, whose path is put in DIRECTCONTROLLERCOM_FILE. The constructor writes a controller
 * at COM 5, address 2 with several communication objects. It then hooks the asynchronous open,
 * read and write events so that each pushes a line of text into a blocking queue. Next takes one
 * line with a timeout, which turns each event into an ordered assertion, and Stored reads the file
 * back with XPath to check that writes persist.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.DirectController;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// cmpDirectController over the DirectControllerCOM stand-in (stubs/DirectControllerCOM): the
    /// simulated controller lives in the file that DIRECTCONTROLLERCOM_FILE names.
    /// </summary>
    public class NanoEditDirectControllerTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "controller-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly cmpDirectController controller = new cmpDirectController();
        private readonly BlockingCollection<string> results = new BlockingCollection<string>();

        public NanoEditDirectControllerTests()
        {
            // Object contents are hex strings; 24548 holds four bytes, and 8276 is marked
            // protected.
            File.WriteAllText(file,
                "<Controllers><Controller COM=\"5\" Address=\"2\" Velocity=\"3\" Password=\"1234\">" +
                "<Object Number=\"24548\">000003EA</Object>" +
                "<Object Number=\"8276\" Protected=\"true\">0010</Object>" +
                "<Object Number=\"24501\">494E2D4E5400FF</Object><Object Number=\"24546\">01</Object>" +
                "<Object Number=\"24438\">" + new string('0', 68) + "2A" + new string('0', 66) + "</Object>" +
                "<Config>3412AA0001</Config></Controller></Controllers>");
            // Set before any connection is opened; the variable is process-wide, so it is shared
            // with any test running at the same time.
            Environment.SetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE", file);
            controller.OnOpenConnection += (s, r) => results.Add("open " + (ResultCodes)r);
            // BitConverter.ToString renders bytes as dash-separated hex, for example 00-00-03-EA.
            controller.OnReadCommObjResult += (s, d, r) => results.Add("read " + (ErrorCodes)r + " " + BitConverter.ToString(d));
            controller.OnWriteCommObjResult += (s, r) => results.Add("write " + (ErrorCodes)r);
            controller.COM = 5;
            controller.ContrAddress = 2;
            controller.AutoDetect = true;
        }

        public void Dispose()
        {
            controller.Dispose();
            File.Delete(file);
        }

        private string Next()
        {
            string result;
            // Fails the test if no event arrives within 10 seconds, so it never blocks forever.
            Assert.True(results.TryTake(out result, 10000));
            return result;
        }

        private string Stored(string path)
        {
            var document = new XmlDocument();
            document.Load(file);
            // SelectSingleNode returns null for a missing node, so a wrong path throws
            // NullReferenceException here.
            return document.SelectSingleNode("/Controllers/Controller/" + path).InnerText;
        }

        [Fact]
        public void CommunicationObjectIsReadAndWrittenAndKept()
        {
            controller.OpenConnection();
            Assert.Equal("open OK", Next());
            // The true return only means the request was accepted; the value arrives later through
            // OnReadCommObjResult.
            Assert.True(controller.ReadCommObj(24548, 4));
            Assert.Equal("read OK 00-00-03-EA", Next());
            Assert.True(controller.WriteCommObj(24548, new byte[] { 0, 0, 4, 1 }));
            Assert.Equal("write OK", Next());
            // The second read shows the written bytes, and Stored shows they also reached the file
            // as 00000401.
            controller.ReadCommObj(24548, 4);
            Assert.Equal("read OK 00-00-04-01", Next());
            Assert.Equal("00000401", Stored("Object[@Number='24548']"));
        }

        [Fact]
        public void ManipulatorReadsIdentitySwitchesToDfuModeAndReportsUnknownObjects()
        {
            var manipulator = new DirectArchiveManipulator(5, 3);
            manipulator.Connect();
            // 1002 equals 0x3EA, the value stored in object 24548.
            Assert.Equal(1002u, manipulator.SerialNumber());
            Assert.Equal("IN-NT", manipulator.IdString());
            // 0x2A sits at byte 34 of object 24438, after 68 zero hex digits.
            Assert.Equal(0x2A, manipulator.ControllerHWType());
            manipulator.SwitchToDfuMode();
            // After the switch, object 24546 is stored as four zero bytes, although the file first
            // held one byte there.
            Assert.Equal("00000000", Stored("Object[@Number='24546']"));
            // The file has no object 1234, so the read fails with ErrorCodes.NotObject carried in
            // ReadCommObjException.
            var error = Assert.Throws<DirectArchiveManipulator.ReadCommObjException>(() => manipulator.Read(1234, 2));
            Assert.Equal(ErrorCodes.NotObject, error.ErrorCode);
            manipulator.Disconnect();
        }
    }
}
