// Stand-in for the COM server class DirectControllerCOM (type library "zalleVik"), which reaches an
// InteliNano controller over a serial port; COM does not exist here. It has the members that 028
// cmpDirectController calls and raises the IDirectControllerCOMEvents events on its own
// communication thread, one request after another, over simulated controllers kept in the XML file
// that the environment variable DIRECTCONTROLLERCOM_FILE names:
//   <Controllers>
//     <Controller COM="5" Address="0" Velocity="3" Password="1234">
//       <Object Number="24548">000003EA</Object>            data in hex
//       <Object Number="24546" Protected="true">00000000</Object>   written only with the password
//       <Object Number="65534" Table="true">…</Object>      written in chunks: offset (bit 15 = last), data
//       <Config>…</Config> <Firmware>…</Firmware>
//     </Controller>
//   </Controllers>
// What is written is kept in the file. Without the file no controller is there: an open fails.
namespace FenteVo.zalleVik
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading.Tasks;
    using System.Xml;
    using FenteVo.NanoEdit.DirectController;

    public class DirectControllerCOM : IConnectionPointContainer, IConnectionPoint
    {
        private const int BlockSize = 256;

        private readonly Dictionary<int, IDirectControllerCOMEvents> sinks = new Dictionary<int, IDirectControllerCOMEvents>();
        private int nextCookie = 1;
        private Task queue = Task.FromResult(0);
        private XmlDocument document;
        private XmlElement controller;

        public bool AutoDetect { get; set; }
        public uint COM { get; set; }
        public bool CommCanRepeat { get; set; }
        public ushort CommMaxRepeat { get; set; }
        public uint CommTimeout { get; set; }
        public sbyte ContrAddress { get; set; }
        public int Length100Percent { get; set; }
        public TParityCOM Parity { get; set; }
        public TThreadPriorityCOM Priority { get; set; }
        public TVelocityCOM Velocity { get; set; }
        public bool ReadFirstBlockOnly { get; set; }

        public bool CommRunning
        {
            get { return !queue.IsCompleted; }
        }

        private void Request(Action<IDirectControllerCOMEvents[]> work)
        {
            lock (sinks)
            {
                queue = queue.ContinueWith(t =>
                {
                    IDirectControllerCOMEvents[] targets;
                    lock (sinks)
                    {
                        targets = new List<IDirectControllerCOMEvents>(sinks.Values).ToArray();
                    }
                    work(targets);
                });
            }
        }

        public void OpenConnection()
        {
            Request(targets =>
            {
                ResultCodes result = ResultCodes.OK;
                if (controller != null)
                {
                    result = ResultCodes.AlreadyConnected;
                }
                else
                {
                    var file = new XmlDocument();
                    string path = Environment.GetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE");
                    if (File.Exists(path))
                    {
                        file.Load(path);
                    }
                    XmlElement found = (XmlElement)file.SelectSingleNode("/Controllers/Controller[@COM='" + COM + "']");
                    if (found == null)
                    {
                        result = ResultCodes.InvalidCOM;
                    }
                    else if (found.GetAttribute("Address") != ContrAddress.ToString() ||
                             (!AutoDetect && found.GetAttribute("Velocity") != ((int)Velocity).ToString()))
                    {
                        result = ResultCodes.ConnectError;
                    }
                    else
                    {
                        Velocity = (TVelocityCOM)int.Parse(found.GetAttribute("Velocity"));
                        document = file;
                        controller = found;
                        foreach (var sink in targets) sink.OnConnectionState(this, (int)StateCodes.Connected);
                    }
                }
                foreach (var sink in targets) sink.OnOpenConnection(this, (int)result);
            });
        }

        public void CloseConnection()
        {
            Request(targets =>
            {
                ResultCodes result = controller == null ? ResultCodes.AlreadyDisconnected : ResultCodes.OK;
                if (controller != null)
                {
                    controller = null;
                    foreach (var sink in targets) sink.OnConnectionState(this, (int)StateCodes.Disconnected);
                }
                foreach (var sink in targets) sink.OnCloseConnection(this, (int)result);
            });
        }

        public void ReadCommObj(ushort ACommObj, int AMaxLen, out bool AResult)
        {
            AResult = true;
            Request(targets =>
            {
                byte[] data = new byte[0];
                XmlElement item;
                ErrorCodes error = Find(ACommObj, out item);
                if (error == ErrorCodes.OK)
                {
                    data = FromHex(item.InnerText);
                    if (data.Length > AMaxLen)
                    {
                        data = new byte[0];
                        error = ErrorCodes.ShortDataBuff;
                    }
                }
                foreach (var sink in targets) sink.OnReadCommObjResult(this, data, (int)error);
            });
        }

        public void WriteCommObj(ushort ACommObj, byte[] AData, out bool AResult)
        {
            WriteCommObj(ACommObj, AData, null, out AResult);
        }

        public void WriteCommObjWithPassword(ushort ACommObj, byte[] AData, ushort APassword, out bool AResult)
        {
            WriteCommObj(ACommObj, AData, APassword, out AResult);
        }

        private void WriteCommObj(ushort number, byte[] data, ushort? password, out bool accepted)
        {
            accepted = true;
            Request(targets =>
            {
                XmlElement item;
                ErrorCodes error = Find(number, out item);
                if (error == ErrorCodes.OK)
                {
                    if ((password != null || item.GetAttribute("Protected") == "true") &&
                        controller.GetAttribute("Password") != password.ToString())
                    {
                        error = ErrorCodes.BadPassword;
                    }
                    else
                    {
                        item.InnerText = ToHex(item.GetAttribute("Table") == "true" ? Chunk(FromHex(item.InnerText), data) : data);
                        document.Save(Environment.GetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE"));
                    }
                }
                foreach (var sink in targets) sink.OnWriteCommObjResult(this, (int)error);
            });
        }

        /// <summary>
        /// A table object is written in chunks: a 2-byte offset (bit 15 marks the last chunk),
        /// then the bytes to put there.
        /// </summary>
        private static byte[] Chunk(byte[] table, byte[] chunk)
        {
            int offset = BitConverter.ToUInt16(chunk, 0) & 0x7FFF;
            byte[] result = new byte[Math.Max(table.Length, offset + chunk.Length - 2)];
            table.CopyTo(result, 0);
            Array.Copy(chunk, 2, result, offset, chunk.Length - 2);
            return result;
        }

        private ErrorCodes Find(ushort number, out XmlElement item)
        {
            item = null;
            if (controller == null)
            {
                return ErrorCodes.NoConnection;
            }
            item = (XmlElement)controller.SelectSingleNode("Object[@Number='" + number + "']");
            return item == null ? ErrorCodes.NotObject : ErrorCodes.OK;
        }

        public void ReadConfig(out bool AResult)
        {
            AResult = true;
            Request(targets =>
            {
                byte[] data = controller == null ? new byte[0] : FromHex(Element("Config").InnerText);
                ReportPercent(targets, data.Length);
                foreach (var sink in targets) sink.OnReadConfigResult(this, data, (int)(controller == null ? ErrorCodes.NoConnection : ErrorCodes.OK));
            });
        }

        public void WriteConfig(byte[] AData, out bool AResult)
        {
            AResult = true;
            Request(targets =>
            {
                ErrorCodes error = ErrorCodes.NoConnection;
                if (controller != null)
                {
                    ReportPercent(targets, AData.Length);
                    Element("Config").InnerText = ToHex(AData);
                    document.Save(Environment.GetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE"));
                    error = ErrorCodes.OK;
                }
                foreach (var sink in targets) sink.OnWriteConfigResult(this, (int)error);
            });
        }

        /// <summary>
        /// The configuration starts with its CRC (2 bytes, low byte first), as its header says.
        /// </summary>
        public void VerifyConfig(ushort ACrc, out bool AResult)
        {
            AResult = true;
            Request(targets =>
            {
                ErrorCodes error = ErrorCodes.NoConnection;
                if (controller != null)
                {
                    byte[] config = FromHex(Element("Config").InnerText);
                    error = config.Length >= 2 && BitConverter.ToUInt16(config, 0) == ACrc ? ErrorCodes.OK : ErrorCodes.UnmatchedCRC;
                }
                foreach (var sink in targets) sink.OnVerifyConfigResult(this, (int)error);
            });
        }

        /// <summary>
        /// The boot loader is opened and closed through OnBootLoaderRequest; a refusal cancels.
        /// </summary>
        public void WriteFirmware(string AFWFileName, out bool AResult)
        {
            AResult = true;
            Request(targets =>
            {
                ErrorCodes error = ErrorCodes.NoConnection;
                if (controller != null)
                {
                    bool open = targets.Length > 0;
                    foreach (var sink in targets) sink.OnBootLoaderRequest(this, true, out open);
                    error = ErrorCodes.ProgrammingCancelled;
                    if (open)
                    {
                        error = ErrorCodes.OpenFile;
                        if (File.Exists(AFWFileName))
                        {
                            byte[] firmware = File.ReadAllBytes(AFWFileName);
                            ReportPercent(targets, firmware.Length);
                            Element("Firmware").InnerText = ToHex(firmware);
                            document.Save(Environment.GetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE"));
                            error = ErrorCodes.OK;
                        }
                        foreach (var sink in targets) sink.OnBootLoaderRequest(this, false, out open);
                    }
                }
                foreach (var sink in targets) sink.OnWriteFirmwareResult(this, (int)error);
            });
        }

        private void ReportPercent(IDirectControllerCOMEvents[] targets, int length)
        {
            int full = Length100Percent > 0 ? Length100Percent : Math.Max(length, 1);
            for (int done = Math.Min(BlockSize, length); ; done = Math.Min(done + BlockSize, length))
            {
                foreach (var sink in targets) sink.OnPercent(this, Math.Min(100, (int)(done * 100L / full)));
                if (done >= length) break;
            }
        }

        private XmlElement Element(string name)
        {
            XmlElement element = (XmlElement)controller.SelectSingleNode(name);
            return element ?? (XmlElement)controller.AppendChild(document.CreateElement(name));
        }

        private static byte[] FromHex(string text)
        {
            text = string.Concat(text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            byte[] data = new byte[text.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
            }
            return data;
        }

        private static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        #region Connection point of IDirectControllerCOMEvents
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(IDirectControllerCOMEvents).GUID)
            {
                throw new COMException("No such connection point", unchecked((int)0x80040200));
            }
            ppCP = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(IDirectControllerCOMEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
            {
                pdwCookie = nextCookie++;
                // A sink that lacks the event interface makes this cast throw
                // InvalidCastException, whereas a COM connection point's Advise returns
                // CONNECT_E_CANNOTCONNECT for it.
                sinks.Add(pdwCookie, (IDirectControllerCOMEvents)pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
            {
                // An unknown cookie is silently ignored here, whereas a COM connection point's
                // Unadvise reports CONNECT_E_NOCONNECTION for it.
                sinks.Remove(dwCookie);
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
