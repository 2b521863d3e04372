// Stand-in for a controller (a device, not rebuilt here): its memory is a controller archive file
// in 004's format (MemoryArchiveBinarySerializer), given at the start. It answers the objects that
// the archive holds (setpoints, values, uncommon objects, identification, configuration table,
// alarm list, history records), keeps the setpoints, configuration and history changes written to
// it (and saves them back to the file), checks the passwords it is given, runs the history clearing
// command and takes other commands as accepted, and stores a programmed region in a file beside the
// archive (a programmed configuration becomes its configuration table).
namespace FenteVo.ControllerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using FenteVo.Communication.ConnectionManager.Archive;
    using FenteVo.Communication.Core;
    using FenteVo.Communication.Core.Contexts;
    using FenteVo.Controller.Archives;
    using FenteVo.Controller.Common;
    using FenteVo.Controller.Configuration;
    using FenteVo.Controller.Entities;
    using FenteVo.Cooperation;
    using FenteVo.GlobalShared;

    using C = FenteVo.Controller.Common.CommunicationObject;

    public class Controller
    {
        private readonly object _lock = new object();
        private readonly string _archivePath;
        private readonly ConnectionArchive _archive;
        private readonly IList<string> _passwords;
        private readonly SortedDictionary<uint, byte[]> _programData = new SortedDictionary<uint, byte[]>();
        private byte[] _programBegin;
        private ProgrammingResultCode _programResult = ProgrammingResultCode.NoResult;
        private uint _commandArgument;
        private ushort _access;
        private ushort _readIndex;
        private int _setpointWrites;

        /// <param name="passwords">The passwords of levels 1, 2, 3…</param>
        public Controller(string archivePath, IList<string> passwords)
        {
            _archivePath = archivePath;
            using (var file = File.OpenRead(archivePath))
            {
                _archive = new ConnectionArchive(file);
            }

            _passwords = passwords;
        }

        /// <summary>
        /// Answers one request (a read, the next block of a read, a write or a block of a write)
        /// with the reply's parameters, or with an error reply carrying the controller's error code.
        /// </summary>
        internal Message.Parameters Answer(Message request, Session session)
        {
            var reply = new Message.Parameters
            {
                MessageType = Message.Type.ServerToClient,
                ControllerAddress = request.ControllerAddress,
                CommunicationObject = request.CommunicationObject,
                MessageOperation = Message.Operation.Acknowledgment,
            };
            try
            {
                lock (_lock)
                {
                    switch (request.MessageOperation)
                    {
                        case Message.Operation.SendMe:
                            session.PendingRead = session.Read(request.CommunicationObject) ?? Read(request.CommunicationObject, session);
                            session.ReadBlock = 0;
                            if (session.PendingRead.Length <= session.BlockLength)
                            {
                                reply.MessageOperation = Message.Operation.SendTo;
                                reply.Data = session.PendingRead;
                                return reply;
                            }

                            return NextBlock(reply, session);
                        case Message.Operation.Next:
                            return NextBlock(reply, session);
                        case Message.Operation.SendToBlock:
                            if (request.BlockIndex == 0)
                            {
                                session.BlockWrite.Clear();
                            }

                            session.BlockWrite.AddRange(request.Data);
                            if (request.IsLastBlock == true)
                            {
                                Write(request.CommunicationObject, session.BlockWrite.ToArray(), session);
                            }

                            return reply;
                        default:
                            Write(request.CommunicationObject, request.Data, session);
                            return reply;
                    }
                }
            }
            catch (ConnectionException exception) when (exception.ControllerError.HasValue)
            {
                reply.MessageOperation = Message.Operation.Error;
                reply.Data = BitConverter.GetBytes((uint)exception.ControllerError.Value);
                return reply;
            }
        }

        private static Message.Parameters NextBlock(Message.Parameters reply, Session session)
        {
            reply.MessageOperation = Message.Operation.SendToBlock;
            reply.Data = session.PendingRead.Skip(session.ReadBlock * session.BlockLength).Take(session.BlockLength).ToArray();
            reply.BlockIndex = (byte)(session.ReadBlock % 128);
            reply.IsLastBlock = (session.ReadBlock + 1) * session.BlockLength >= session.PendingRead.Length;
            session.ReadBlock++;
            return reply;
        }

        private byte[] Read(C communicationObject, Session session)
        {
            if (communicationObject == C.CommunicationState)
            {
                // A setpoint written since this connection last asked is a changed P parameter.
                var state = CommunicationState.Load(BitConverter.ToUInt32(_archive.ReadObject(communicationObject, null, new EmptyContext()), 0));
                state.IsPParameterChanged = session.SetpointWritesSeen != _setpointWrites;
                session.SetpointWritesSeen = _setpointWrites;
                return BitConverter.GetBytes(state.Save());
            }

            if (communicationObject == C.CommandArgument) return BitConverter.GetBytes(_commandArgument);
            if (communicationObject == C.PasswordForWrite) return BitConverter.GetBytes(_access);
            if (communicationObject == C.ProgramResult) return BitConverter.GetBytes((ushort)_programResult);
            if (communicationObject == C.AllowProgramming) return BitConverter.GetBytes((ushort)1);
            if (communicationObject == C.MemoryAvailableForBlockWrite) return BitConverter.GetBytes(ushort.MaxValue);
            if (communicationObject == C.SerialNumber) return BitConverter.GetBytes(_archive.SerialNumber ?? 0);
            if (communicationObject == C.ConfigurationTable) return _archive.ConfigurationTable;
            if (communicationObject == C.ConfigurationTableLength) return BitConverter.GetBytes((uint)_archive.ConfigurationTable.Length);
            if (communicationObject == C.ConfigurationTableCrc16) return _archive.ConfigurationTable.Take(2).ToArray();
            if (communicationObject == C.ConfigurationTableCrc32) return _archive.ConfigurationTable.Take(4).ToArray();
            if (communicationObject == C.ControllerIdentificationString) return _archive.IdString.ToByteArray(C.ControllerIdentificationString.Size.Value);
            if (communicationObject == C.AlarmList && _archive.AlarmList != null) return AlarmListHelper.GetStandardAlarmList(_archive.AlarmList);
            if (communicationObject == C.AlarmListExtended && AlarmListHelper.IsExtended(_archive.AlarmList)) return _archive.AlarmList;
            if (communicationObject == C.IdentificationChip && _archive.IdentificationChip != null) return _archive.IdentificationChip;
            if (communicationObject == C.DiagnosticCodes && _archive.DiagnosticCodes != null) return _archive.DiagnosticCodes;
            if (communicationObject == C.ConnectedPeripheryList && _archive.ConnectedModules?.Length > 0) return _archive.ConnectedModules;
            if (communicationObject == C.HistoryLength) return BitConverter.GetBytes((ushort)HistoryRecords().Count);
            if (communicationObject == C.ReadIndexInHistory) return BitConverter.GetBytes(_readIndex);
            if (communicationObject == C.EventHistoryRequestedRecords) return _archive.History.Data;
            if (communicationObject == C.ActualHistoryRecord) return HistoryRecord(_readIndex);
            if (communicationObject == C.YoungestHistoryRecord)
            {
                var count = HistoryRecords().Count;
                _readIndex = 0;
                return count == 0 ? new byte[0] : HistoryRecord(_readIndex);
            }

            var data = (CommunicationObjectData)_archive.SetpointsData.Find(communicationObject)
                       ?? (CommunicationObjectData)_archive.ValuesData.Find(communicationObject)
                       ?? _archive.UncommonObjectsData.Find(o => o.CommunicationObject == communicationObject);
            if (data == null)
            {
                // The objects that an archive connection derives from the archive and its configuration.
                return _archive.ReadObject(communicationObject, null, new EmptyContext());
            }

            return data.Storage;
        }

        private void Write(C communicationObject, byte[] data, Session session)
        {
            if (session.Write(communicationObject, data))
            {
                return;
            }

            if (communicationObject == C.CommandArgument)
            {
                _commandArgument = BitConverter.ToUInt32(WithoutPassword(data, 4), 0);
            }
            else if (communicationObject == C.Command)
            {
                Execute(BitConverter.ToUInt16(WithoutPassword(data, 2), 0));
            }
            else if (communicationObject == C.PasswordForWrite)
            {
                _access = Level(BitConverter.ToUInt16(data, 0).ToString());
            }
            else if (communicationObject == C.PasswordForWriteHash)
            {
                var level = _passwords.Select((password, index) => new { password, index })
                    .FirstOrDefault(p => Security.GetHashedCredentials(session.Nonce, p.password).SequenceEqual(data));
                _access = level == null ? throw new ConnectionException(ControllerError.InvalidPassword, communicationObject) : (ushort)(level.index + 1);
            }
            else if (communicationObject == C.ReadIndexInHistory)
            {
                _readIndex = BitConverter.ToUInt16(data, 0);
            }
            else if (communicationObject == C.ProgramBeginX)
            {
                _programBegin = data;
                _programData.Clear();
                _programResult = ProgrammingResultCode.InProgress;
            }
            else if (communicationObject == C.ProgramDataX)
            {
                _programData[BitConverter.ToUInt32(data, 0)] = data.Skip(4).ToArray();
            }
            else if (communicationObject == C.ProgramEndX)
            {
                EndProgramming();
            }
            else
            {
                var setpoint = _archive.SetpointsData.Find(communicationObject);
                if (setpoint == null)
                {
                    if (_archive.ValuesData.Find(communicationObject) != null)
                    {
                        throw new ConnectionException(ControllerError.NotAllowedAccess, communicationObject);
                    }

                    // The objects that an archive connection derives from the archive (history window, …).
                    _archive.WriteObject(communicationObject, null, data, new EmptyContext());
                    return;
                }

                setpoint.Storage = WithoutPassword(data, setpoint.Storage.Length);
                _setpointWrites++;
                Save();
            }
        }

        /// <summary>
        /// A write may carry a password in its first two bytes; a wrong one refuses the write.
        /// </summary>
        private byte[] WithoutPassword(byte[] data, int length)
        {
            if (data.Length == length + 2)
            {
                Level(BitConverter.ToUInt16(data, 0).ToString());
                return data.Skip(2).ToArray();
            }

            return data;
        }

        private ushort Level(string password)
        {
            var index = _passwords.IndexOf(password);
            if (index < 0)
            {
                throw new ConnectionException(ControllerError.InvalidPassword, C.PasswordForWrite);
            }

            return (ushort)(index + 1);
        }

        /// <summary>
        /// The result is the argument's upper half plus one: the command is done.
        /// </summary>
        private void Execute(ushort command)
        {
            if (command == KnownCommands.ClearHistory.Number && _commandArgument == KnownCommands.ClearHistory.Argument)
            {
                _archive.History.Data = new byte[0];
                _readIndex = 0;
                Save();
            }

            Console.WriteLine($"Command {command}, argument 0x{_commandArgument:X8}");
            _commandArgument = (_commandArgument >> 16) + 1;
        }

        /// <summary>
        /// The region (category in bit 5, type in bits 0-4 of the first byte) gets the data
        /// written at its addresses; gaps are 0xFF. A configuration region becomes the
        /// configuration table, any region is stored in a file beside the archive.
        /// </summary>
        private void EndProgramming()
        {
            uint length = BitConverter.ToUInt32(_programBegin, 1);
            if (_programData.Count == 0 || _programData.Sum(d => d.Value.Length) != length)
            {
                _programResult = ProgrammingResultCode.InvalidData;
                return;
            }

            var start = _programData.Keys.First();
            var image = Enumerable.Repeat((byte)0xFF, (int)(_programData.Keys.Last() + _programData.Values.Last().Length - start)).ToArray();
            foreach (var data in _programData)
            {
                data.Value.CopyTo(image, data.Key - start);
            }

            int category = _programBegin[0] >> 5, type = _programBegin[0] & 0x1F;
            File.WriteAllBytes($"{_archivePath}.region-{category}-{type}.bin", image);
            if (category == 0 && type == 1)
            {
                _archive.ConfigurationTable = image;
                Save();
            }

            Console.WriteLine($"Programmed region {category}/{type}: {length} bytes from 0x{start:X}");
            _programResult = ProgrammingResultCode.Success;
        }

        /// <summary>
        /// The archive's history records, as the configuration lays them out.
        /// </summary>
        private List<HistoryRecord> HistoryRecords()
        {
            if (_archive.History.Data.Length == 0)
            {
                return new List<HistoryRecord>();
            }

            try
            {
                var manager = new ConfigurationTableManager();
                manager.LoadFromStream(new MemoryStream(_archive.ConfigurationTable));
                var history = new History(manager.Configuration);
                history.Load(_archive.History.Data);
                return history.Records;
            }
            catch (Exception exception)
            {
                Console.WriteLine("History not readable: " + exception.Message);
                throw new ConnectionException(ControllerError.BadHistoryRecord, C.HistoryLength);
            }
        }

        /// <summary>
        /// The read index counts back from the last record of the list.
        /// </summary>
        private byte[] HistoryRecord(int readIndex)
        {
            var records = HistoryRecords();
            if (readIndex >= records.Count)
            {
                throw new ConnectionException(ControllerError.UnknownHistoryRecord, C.ActualHistoryRecord);
            }

            using (var stream = new MemoryStream())
            using (var writer = new FenteVo.Cooperation.IO.BinaryWriter(stream, true))
            {
                records[records.Count - 1 - readIndex].Save(writer);
                return stream.ToArray();
            }
        }

        private void Save()
        {
            new MemoryArchiveBinarySerializer().Save(_archivePath, _archive, _archive.ProgramIdentification);
        }
    }
}
