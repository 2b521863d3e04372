/*
 * Drives a controller through cmpDirectController's event-based calls as blocking operations. Each
 * request starts a call and then waits on a shared AutoResetEvent; the matching handler sets that
 * event after storing the result code in operationInfo and, for reads, a copy of the bytes in
 * data. Read and CfgHeader first read the table length and then the whole table. Read goes on to
 * fill the archive from subtables, values, parameters, states and history. Write sends subtables
 * in offset-prefixed chunks and then every parameter, between writes to the begin and end objects.
 * Failures are retried with growing delays or raise nested exceptions, either typed or as code
 * strings.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;

using FenteVo;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.DirectController;


namespace FenteVo.NanoEdit.Configuration
{
    public class DirectArchiveManipulator
    {
        /// <summary>
        /// Builds the string codes used when exceptionsInCodes is set; for example, ErrorCode(5)
        /// gives "mec5" and ResultCode(3) gives "mrc3".
        /// </summary>
        public class ManipulatorExceptionCode
        {
            public static string ErrorCodePrefix = "mec";
            public static string ResultCodePrefix = "mrc";

            public static string ErrorCode(int errorCode)
            {
                return ErrorCodePrefix + errorCode.ToString();
            }
            public static string ResultCode(int resultCode)
            {
                return ResultCodePrefix + resultCode.ToString();
            }
        }

        public class BasicManipulatorException : ApplicationException
        {
            public BasicManipulatorException()
            {
            }

            public BasicManipulatorException(string message)
                : base(message)
            { }
        }

        /// <summary>
        /// Carries only a code string and, for object failures, the object number. Its Message is
        /// the default one from the base class.
        /// </summary>
        public class ManipulatorException : BasicManipulatorException
        {
            private string errorCode;
            private ushort number;

            public ManipulatorException(string errorCode)
            {
                this.errorCode = errorCode;
            }

            public ManipulatorException(string errorCode, ushort number)
                : this(errorCode)
            {
                this.number = number;
            }

            public string ErrorCode
            {
                get { return errorCode; }
            }

            public ushort Number
            {
                get { return number; }
            }
        }

        public class UnknownObjectException : BasicManipulatorException
        {
            private ushort[] unknownObjects;
            private UserTextsXml _userTexts;

            /// <summary>
            /// Copies the collected object numbers into an array, so later changes to the list do
            /// not affect this exception. Each list entry must be a boxed ushort for the unboxing
            /// cast to work.
            /// </summary>
            public UnknownObjectException(ArrayList unknownObjects, UserTextsXml userTexts)
            {
                _userTexts = userTexts;
                
                this.unknownObjects = new ushort[unknownObjects.Count];
                for (int i = 0; i < this.unknownObjects.Length; i++)
                {
                    this.unknownObjects[i] = (ushort)unknownObjects[i];
                }
            }
            /// <summary>
            /// Starts with the user text for the header and adds one line per object, using the
            /// same "co" plus number key that CfgCommunicationObject.Name uses.
            /// </summary>
            override public string Message
            {
                get
                {
                    string result = _userTexts.GetText("nedUnknownObjects");
                    foreach (ushort number in unknownObjects)
                    {
                        result += Environment.NewLine + _userTexts.GetText("co" + number.ToString());
                    }
                    return result;
                }
            }

            public ushort[] UnknownObjects
            {
                get { return unknownObjects; }
            }
        }

        /// <summary>
        /// The message names the uploaded branch first and then the required branch.
        /// </summary>
        public class IncompatibleBranchException : BasicManipulatorException
        {
            private CfgHeader.BranchType branchRequired;
            private CfgHeader.BranchType branchUploaded;
            
            public IncompatibleBranchException(CfgHeader.BranchType required, CfgHeader.BranchType uploaded)
            {
                branchRequired = required;
                branchUploaded = uploaded;
            }

            override public string Message
            {
                get
                {
                    return String.Format("Incompatible branch. Can't upload {0} to {1}", branchUploaded, branchRequired);
                }
            }

            public CfgHeader.BranchType Required
            {
                get { return branchRequired; }
            }

            public CfgHeader.BranchType Uploaded
            {
                get { return branchUploaded; }
            }
        }

        public class InvalidArchiveException : BasicManipulatorException
        {
            public InvalidArchiveException()
            { }
            public InvalidArchiveException(string message)
                : base(message)
            { }
        }

        public class InvalidControllerException : BasicManipulatorException
        {
            private byte controllerId;

            public InvalidControllerException(byte controllerId)
            {
                this.controllerId = controllerId;
            }

            public byte ControllerId
            {
                get { return controllerId; }
            }
        }

        public abstract class RWCommObjException : ApplicationException
        {
            /// <summary>
            /// Produces text such as "Read communication object number: 8205, Error code: Access",
            /// using the enum name.
            /// </summary>
            protected static string ErrorMessage(ushort commObjNumber, ErrorCodes error, bool read)
            {
                string operation;
                if (read)
                {
                    operation = "Read";
                }
                else
                {
                    operation = "Write";
                }
                return String.Format("{0} communication object number: {1}, Error code: {2}", operation, commObjNumber, error);
            }

            public RWCommObjException(ushort commObjNumber, ErrorCodes error, bool read)
                : base(ErrorMessage(commObjNumber, error, read))
            {
                CommObjNumber = commObjNumber;
                ErrorCode = error;
            }

            public ushort CommObjNumber
            {
                set;
                get;
            }

            public ErrorCodes ErrorCode
            {
                set;
                get;
            }
        }

        public class ReadCommObjException : RWCommObjException
        {
            public ReadCommObjException(ushort commObjNumber, ErrorCodes error)
                : base(commObjNumber, error, true)
            { }
        }

        public class WriteCommObjException : RWCommObjException
        {
            public WriteCommObjException(ushort commObjNumber, ErrorCodes error)
                : base(commObjNumber, error, false)
            { }
        }


        /// <summary>
        /// Same pattern as RWCommObjException, but for opening and closing the connection, with a
        /// ResultCodes value.
        /// </summary>
        public abstract class OCConnectionException : ApplicationException
        {
            protected static string ErrorMessage(ResultCodes error, bool open)
            {
                string operation;
                if (open)
                {
                    operation = "Open";
                }
                else
                {
                    operation = "Close";
                }
                return String.Format("{0} connection error Code: {1}", operation, error);
            }

            public OCConnectionException(ResultCodes error, bool open)
                : base(ErrorMessage(error, open))
            {
                ErrorCode = error;
            }

            public ResultCodes ErrorCode
            {
                set;
                get;
            }
        }

        public class OpenConnectionException : OCConnectionException
        {
            public OpenConnectionException(ResultCodes error)
                : base(error, true)
            { }
        }

        public class CloseConnectionException : OCConnectionException
        {
            public CloseConnectionException(ResultCodes error)
                : base(error, false)
            { }
        }


        /// <summary>
        /// Per-operation state that the result handlers write and the waiting call reads. It is a
        /// struct held in a field and changed only through that field, so the retry delay carries
        /// across the recursive retries.
        /// </summary>
        private struct CommObjOperationInfo
        {
            const int MinRepeatDelay = 100;
            const int MaxRepeatDelay = 1000;

            public ushort Number;
            public int MaxLength;
            public int RepeatDelay;
            public ErrorCodes ErrorCode;
            public ResultCodes ResultCode;

            public void ClearErrors()
            {
                ErrorCode = ErrorCodes.OK;
                ResultCode = ResultCodes.OK;
            }

            public void Clear()
            {
                Number = 0;
                MaxLength = 0;
                RepeatDelay = MinRepeatDelay;
                ClearErrors();
            }

            /// <summary>
            /// Only an Access error or code 184 is retried, and only while the delay is at most
            /// 1000 ms. Starting at 100 ms and growing by 100 ms per retry, this allows ten retries
            /// that sleep 100, 200, … 1000 ms, 5.5 s in all; the eleventh failure is raised.
            /// </summary>
            public bool CanRepeat()
            {
                return (ErrorCode == ErrorCodes.Access || (int)ErrorCode == 184) &&
                    (RepeatDelay <= MaxRepeatDelay);
            }

            /// <summary>
            /// Returns the delay to sleep now and raises the stored delay by 100 ms for the next
            /// retry.
            /// </summary>
            public int GetAndIncreaseRepeateDelay()
            {
                int result = RepeatDelay;
                RepeatDelay += MinRepeatDelay;

                return result;
            }
        }

        /// <summary>
        /// Shared by every operation; each call waits for its own result before the next call is
        /// issued.
        /// </summary>
        private CommObjOperationInfo operationInfo;
        private cmpDirectController directController;
        /// <summary>
        /// Set by each result handler. It starts unset and resets itself when a WaitOne returns, so
        /// each wait consumes exactly one signal.
        /// </summary>
        private AutoResetEvent autoEvent;

        /// <summary>
        /// Bytes of the last successful read. The next read replaces this field, so callers parse
        /// or clone it before reading again.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// When true, failures throw ManipulatorException with an "mec" or "mrc" code, and failed
        /// object operations also close the connection before throwing.
        /// </summary>
        private bool exceptionsInCodes;
        
        /// <summary>
        /// Object numbers that the controller rejected with NotObject during writes, each listed
        /// once.
        /// </summary>
        public ArrayList UnknownObjects { get; private set; }

        private void WriteToConsole(ushort number, byte[] data)
        {
            string s = "";
            foreach(byte b in data)
            {
                s += String.Format("{0:X2} ", b);
            }
        }

        /// <summary>
        /// Linear duplicate check, so a rejected object appears once no matter how often it is
        /// written.
        /// </summary>
        private void AddUnknownObjectToList(ushort number)
        {
            foreach (object o in UnknownObjects)
            {
                if ((ushort)o == number)
                {
                    return;
                }
            }
            this.UnknownObjects.Add(number);
        }


        /// <summary>
        /// Starts a read and blocks until ReadCommObjResult fires. On failure it either retries
        /// recursively with rereading set, which keeps the growing delay, or throws. On success the
        /// bytes are left in data.
        /// </summary>
        void ReadCommObj(ushort number, int maxLength, bool rereading = false)
        {
            if (!rereading)
            {
                operationInfo.Clear();
                operationInfo.Number = number;
                operationInfo.MaxLength = maxLength;
            }
            directController.ReadCommObj(number, maxLength);
            autoEvent.WaitOne();
            if (operationInfo.ErrorCode != ErrorCodes.OK)
            {
                if (operationInfo.CanRepeat())
                {
                    Thread.Sleep(operationInfo.GetAndIncreaseRepeateDelay());
                    ReadCommObj(number, maxLength, true);
                }
                else
                {
                    if (exceptionsInCodes)
                    {
                        try
                        {
                            // Thrown inside try, so the finally closes the connection before the
                            // exception leaves this method.
                            throw new ManipulatorException(ManipulatorExceptionCode.ErrorCode((int)operationInfo.ErrorCode), number);
                        }
                        finally
                        {
                            this.Disconnect();
                        }
                    }
                    else
                    {
                        throw new ReadCommObjException(number, operationInfo.ErrorCode);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same retry scheme as ReadCommObj, except that a NotObject error is recorded
        /// in UnknownObjects and the write counts as done. A configuration write therefore
        /// continues past objects the controller does not have.
        /// </summary>
        void WriteCommObj(ushort number, byte[] data, bool rewriting = false)
        {
            if (!rewriting)
            {
                operationInfo.Clear();
                operationInfo.Number = number;
            }
            directController.WriteCommObj(number, data);
            autoEvent.WaitOne();
            if (operationInfo.ErrorCode != ErrorCodes.OK)
            {
                if (operationInfo.ErrorCode == ErrorCodes.NotObject)
                {
                    AddUnknownObjectToList(number);
                }
                else
                {
                    if (operationInfo.CanRepeat())
                    {
                        Thread.Sleep(operationInfo.GetAndIncreaseRepeateDelay());
                        WriteCommObj(number, data, true);
                    }
                    else
                    {
                        if (exceptionsInCodes)
                        {
                            try
                            {
                                throw new ManipulatorException(ManipulatorExceptionCode.ErrorCode((int)operationInfo.ErrorCode), number);
                            }
                            finally
                            {
                                this.Disconnect();
                            }
                        }
                        else
                        {
                            throw new WriteCommObjException(number, operationInfo.ErrorCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the stream's full contents whatever its Position is, since ToArray ignores the
        /// position.
        /// </summary>
        void WriteCommObj(ushort number, MemoryStream data)
        {
            WriteCommObj(number, data.ToArray(), false);
        }

        /// <summary>
        /// Sends a table as chunks of up to 125 data bytes, each prefixed by the first two bytes of
        /// BitConverter's output for the chunk's start offset; copying the data in at index 2
        /// overwrites the remaining bytes. The offset of the last chunk also has bit 15 set. For
        /// 300 bytes, chunksCount is 3: chunks go at offsets 0 and 125, and then 50 bytes with the
        /// prefix 0x8000|250 = 0x80FA.
        /// </summary>
        void WriteCommObjCfgTable(ushort number, MemoryStream data)
        {
            ushort chunksCount = (ushort)Math.Ceiling(data.Length / (decimal)125);

            byte[] tempData = new byte[125];
            byte[] chunk = new Byte[125 + 2];
            data.Position = 0;
            ushort i;
            for (i = 0; i < chunksCount - 1; i++)
            {
                data.Read(tempData, 0, 125);
                BitConverter.GetBytes(i*125).CopyTo(chunk, 0);
                tempData.CopyTo(chunk, 2);
                WriteCommObj(number, chunk, false);
            }

            // The remainder after the full chunks. A table of 125 bytes or fewer goes as this
            // single flagged chunk, and an empty table as just the two-byte 0x8000 prefix.
            tempData = new byte[data.Length - data.Position];
            chunk = new byte[2 + tempData.Length];
            data.Read(tempData, 0, (int)(data.Length - data.Position));

            BitConverter.GetBytes((ushort)((0x8000) | i * 125)).CopyTo(chunk, 0);
            tempData.CopyTo(chunk, 2);
            WriteCommObj(number, chunk, false);
        }

        /// <summary>
        /// The connection handlers store the controller's result and release the waiting call.
        /// </summary>
        private void ConnectionOpended(cmpDirectController Sender, int Result)
        {
            operationInfo.ResultCode = (ResultCodes)Result;
            autoEvent.Set();
        }

        private void ConnectionClosed(cmpDirectController Sender, int Result)
        {
            operationInfo.ResultCode = (ResultCodes)Result;
            autoEvent.Set();
        }

        /// <summary>
        /// Copies the bytes only on success, so after a failed read the data field still holds the
        /// previous result.
        /// </summary>
        private void ReadCommObjResult(cmpDirectController Sender, byte[] Data, int Result)
        {
            operationInfo.ErrorCode = (ErrorCodes)Result;
            if (operationInfo.ErrorCode == ErrorCodes.OK)
            {
                this.data = (byte[])Data.Clone();
            }
            autoEvent.Set();
        }

        private void WriteCommObjResult(cmpDirectController Sender, int Result)
        {
            operationInfo.ErrorCode = (ErrorCodes)Result;
            autoEvent.Set();
        }

        /// <summary>
        /// Registers all four handlers before any call can be made. The controller address is
        /// passed one lower than given, so address 1 becomes 0.
        /// </summary>
        public DirectArchiveManipulator(uint com, SByte address)
        {
            autoEvent = new AutoResetEvent(false);
            UnknownObjects = new ArrayList();

            directController = new cmpDirectController();
            directController.OnOpenConnection += new cmpDirectController.CommObjResultDelegate(ConnectionOpended);
            directController.OnReadCommObjResult += new cmpDirectController.CommObjReadResultDelegate(ReadCommObjResult);
            directController.OnWriteCommObjResult += new cmpDirectController.CommObjResultDelegate(WriteCommObjResult);
            directController.OnCloseConnection += new cmpDirectController.CommObjResultDelegate(ConnectionClosed);

            operationInfo = new CommObjOperationInfo();

            directController.AutoDetect = true;
            directController.COM = com;
            directController.ContrAddress = (SByte)(address - 1);
        }

        public DirectArchiveManipulator(uint com, SByte address, bool exceptionsInCodes)
            : this(com, address)
        {
            this.exceptionsInCodes = exceptionsInCodes;
        }

        /// <summary>
        /// Blocks until the open handler reports back; any result other than OK raises an
        /// exception.
        /// </summary>
        public void Connect()
        {
            operationInfo.Clear();
            directController.OpenConnection();

            autoEvent.WaitOne();

            if (operationInfo.ResultCode != ResultCodes.OK)
            {
                if (exceptionsInCodes)
                {
                    throw new ManipulatorException(ManipulatorExceptionCode.ResultCode((int)operationInfo.ResultCode));
                }
                else
                {
                    throw new OpenConnectionException(operationInfo.ResultCode);
                }
            }
        }


        /// <summary>
        /// When closing, AlreadyConnected is accepted as well as OK.
        /// </summary>
        public void Disconnect()
        {
            operationInfo.Clear();
            directController.CloseConnection();

            autoEvent.WaitOne();

            if (operationInfo.ResultCode != ResultCodes.OK &&
                operationInfo.ResultCode != ResultCodes.AlreadyConnected)
            {
                if (exceptionsInCodes)
                {
                    throw new ManipulatorException(ManipulatorExceptionCode.ResultCode((int)operationInfo.ResultCode));
                }
                else
                {
                    throw new CloseConnectionException(operationInfo.ResultCode);
                }
            }
        }

        /// <summary>
        /// Writes a single zero byte to the begin object. Write pairs this with EndConfiguration
        /// around all table and parameter writes.
        /// </summary>
        public void BeginConfiguration()
        {
            WriteCommObj(CommunicationObject.ConfigurationBegin, new byte[] { 0 }, false);
        }

        public void EndConfiguration()
        {
            WriteCommObj(CommunicationObject.ConfigurationEnd, new byte[] { 0 }, false);
        }

        public void Read(InteliNanoArchive Archive)
        {
            // Reads the 4-byte length object to learn the table size, then reads the whole
            // configuration table in one read.
            ReadCommObj(CommunicationObject.CfgLength, CommunicationObjectSize.CfgLength, false);
            ReadCommObj(CommunicationObject.CfgTab, DataParser.ToInt(data), false);

            MemoryStream cfgStream = new MemoryStream(data);
            // Byte 6 of the table holds the application id. It is checked before any parsing, so
            // an unsupported controller fails with InvalidControllerException.
            cfgStream.Seek(6, SeekOrigin.Begin);
            byte appId = (byte)cfgStream.ReadByte();
            if (!Enum.IsDefined(typeof(SupportedControllerIdentifier), appId))
            {
                throw new InvalidControllerException(appId);
            }

            Archive.Cfg.ReadFromStream(cfgStream);
            
            for (int i = 0; i < Archive.Cfg.SubTables.Count; i++)
            {
                CfgSubTableHeader header = Archive.Cfg.SubTables[i];
                // Entries with code 0 or item size 0 are skipped.
                if (((int)header.Code != 0) && (header.ItemSize != 0))
                {
                    MemoryStream stream;
                    // Read-only main tables are parsed from the table stream already loaded, at
                    // their offset. Other tables are separate objects numbered down from
                    // CfgSubTables, so code 1 reads 0xFFFE, the UserCurves object.
                    if (header.Type == CfgSubTableHeader.TableType.ReadOnlyMain)
                    {
                        stream = cfgStream;
                        stream.Position = header.Offset;
                    }
                    else
                    {
                        ReadCommObj((ushort)(CommunicationObject.CfgSubTables - (int)header.Code), header.Size, false);
                        stream = new MemoryStream(data);
                    }
                    // When no table object matches the code, the bytes read for that header are
                    // not parsed.
                    ICfgSubTable table = Archive.Cfg.SubTables.Table(header.Code);
                    if (table != null)
                    {
                        table.ReadFromStream(stream, header.MaxItems);
                    }
                }
            }

            for (int i = 0; i < Archive.Cfg.Values.Count; i++)
            {
                // One read per value, sized by its data type. The clone gives the archive its own
                // copy, because data is replaced on the next read.
                ReadCommObj(Archive.Cfg.Values[i].Number, DataTypeConversions.TypeSize(Archive.Cfg.Values[i].Type), false);
                Archive.ValuesData.AddRawData((byte[])data.Clone());
            }

            for (int i = 0; i < Archive.Cfg.Parameters.Count; i++)
            {
                ReadCommObj(Archive.Cfg.Parameters[i].Number, DataTypeConversions.TypeSize(Archive.Cfg.Parameters[i].Type), false);
                Archive.ParametersData.AddRawData((byte[])data.Clone());
            }

            // Asks for StatesCount bytes and hands the same count to the parser.
            ReadCommObj(CommunicationObject.States, Archive.Cfg.StatesCount, false);
            Archive.States.ReadFromStream(new MemoryStream(data), Archive.Cfg.StatesCount);

            ReadCommObj(CommunicationObject.HistoryCount, CommunicationObjectSize.HistoryCount, false);
            // The 2-byte history count times the item size gives the length; for example, 10
            // records of 16 bytes read 160 bytes.
            ReadCommObj(CommunicationObject.History, DataParser.ToInt(data) * Archive.History.ItemSize, false);
            Archive.History.ReadFromStream(new MemoryStream(data));

            // The serial number and id string are separate reads, done last.
            Archive.SerialNumber = this.SerialNumber();
            Archive.IdString = this.IdString();
        }

        public byte[] Read(ushort number, int maxLength)
        {
            ReadCommObj(number, maxLength, false);
            return (byte[])data.Clone();
        }

        /// <summary>
        /// Writes in this order: the begin object; grouped-write tables, but only when all of them
        /// are supported; read-write tables; every parameter from its group; then the end object.
        /// Objects the controller lacks are collected in UnknownObjects instead of stopping the
        /// write.
        /// </summary>
        public void Write(InteliNanoArchive Archive)
        {
            BeginConfiguration();

            MemoryStream tableStream;
            if (Archive.Cfg.SubTables.AllTablesSupported(CfgSubTableHeader.TableType.ReadGroupWrite))
            {
                foreach (ICfgSubTable table in Archive.Cfg.SubTables.SubTablesByType(CfgSubTableHeader.TableType.ReadGroupWrite))
                {
                    tableStream = new MemoryStream();
                    table.SaveToStream(tableStream);
                    WriteCommObjCfgTable((ushort)(CommunicationObject.CfgSubTables - (ushort)table.TabCode), tableStream);
                }
            }
            foreach (ICfgSubTable table in Archive.Cfg.SubTables.SubTablesByType(CfgSubTableHeader.TableType.ReadWrite))
            {
                tableStream = new MemoryStream();
                table.SaveToStream(tableStream);
                WriteCommObjCfgTable((ushort)(CommunicationObject.CfgSubTables - (ushort)table.TabCode), tableStream);
            }

            // Every entry in ParametersGroups must be a CfgGroupParameters, or the cast throws.
            foreach (CfgGroup group in Archive.Cfg.ParametersGroups)
                foreach (CfgGroupItemParameter item in ((CfgGroupParameters)group).Items)
                    WriteCommObj(item.Number, item.Parameter.Data.RawData, false);

            EndConfiguration();
        }

        public void Write(ushort number, byte[] data)
        {
            WriteCommObj(number, data, false);
        }

        /// <summary>
        /// Reads the whole table as Read does, but parses only its header and skips the controller
        /// id check.
        /// </summary>
        public CfgHeader CfgHeader()
        {
            ReadCommObj(CommunicationObject.CfgLength, CommunicationObjectSize.CfgLength, false);
            ReadCommObj(CommunicationObject.CfgTab, DataParser.ToInt(data), false);

            MemoryStream cfgStream = new MemoryStream(data);
            CfgHeader cfgHeader = new CfgHeader();
            cfgHeader.ReadFromStream(cfgStream);

            return cfgHeader;
        }

        public uint SerialNumber()
        {
            ReadCommObj(CommunicationObject.SerialNumber, CommunicationObjectSize.SerialNumber, false);
            uint result = 0;
            // Packs the first 4 of the 8 bytes read, most significant first: bytes 01 02 03 04
            // give 0x01020304.
            for (int i = 0; i < 4; i++)
            {
                result |= ((uint)data[i]) << 8 * (3 - i);
            }
            return result;
        }

        public byte ControllerHWType()
        {
            ReadCommObj(CommunicationObject.DongleAndIDChip, CommunicationObjectSize.DongleAndIDChip, false);
            // Returns byte 34 of the 68-byte block as the hardware type.
            return data[34];
        }

        public string IdString()
        {
            ReadCommObj(CommunicationObject.ControllerIdString, CommunicationObjectSize.ControllerIdString, false);
            string result = "";
            // Stops at the first zero byte; if there is none, all returned bytes are used. Each
            // byte is cast straight to a char.
            foreach (byte b in data)
            {
                if (b == 0)
                {
                    break;
                }
                result += ((char)b).ToString();
            }
            return result;
        }

        public void SwitchToDfuMode()
        {
            // Writes four zero bytes to the program-begin object.
            WriteCommObj(CommunicationObject.ProgrammBegin, new byte[4], false);
        }
    }
}
