/*
 * Parses and writes the description a controller reports during network discovery, either as a
 * fixed binary header followed by 21-byte unit records or as the same fields in an XML element.
 * DiscoveryDevice reads the header fields first, then creates one DiscoveryUnit per record and
 * passes itself as the parent. Each unit can then derive its address from the parent's
 * ConnectedUnits bits and its own position in Units. FormatVersion is read first and decides the
 * layout of the rest. Version 0 has a one-word firmware version and a 0/non-zero access byte.
 * Later versions add a second firmware word and store the access flags directly.
 */
namespace FenteVo.Communication.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Xml.Linq;

    using Cooperation;

    public class DiscoveryDevice
    {
        /// <summary>
        /// The version 0 header is 1+1+4+2+4+6+2+1+16+4+1 = 42 bytes: format, type, serial,
        /// firmware, IP, MAC, port, access, identifier, connected bits and completeness flag.
        /// Version 1 adds a two-byte firmware word, giving 44.
        /// </summary>
        private const int HeaderSizeVersion0 = 42;
        private const int HeaderSizeVersion1 = 44;
        /// <summary>
        /// Each unit record is a type byte, a 16-byte ASCII name and a four-byte serial number, so
        /// 1 + 16 + 4 = 21.
        /// </summary>
        private const int UnitDescriptionSize = 21;

        /// <summary> Type of connection to device</summary>
        [Flags]
        public enum AccessType : byte
        {
            /// <summary>
            /// These are flag values, so a device reachable both ways carries IpAddress | AirGate =
            /// 3.
            /// </summary>
            IpAddress = 1,
            AirGate = 2,
        }

        /// <summary> Type of controller</summary>
        public enum DeviceType : byte
        {
            IbNt = 0,
            IbCom = 1,
            IbLite = 2,
            CmEthernet = 4,
            IG500BuiltInEthernet = 5,
        }

        public DiscoveryDevice()
        {
            // Units starts empty and both Load overloads only append to it, so loading twice into
            // one instance accumulates the units of both sources.
            Units = new List<DiscoveryUnit>();
        }

        public byte FormatVersion { get; private set; }

        public DeviceType Type { get; private set; }

        public uint SerialNumber { get; private set; }

        public ApplicationVersion FirmwareVersion { get; private set; }

        public IPAddress IPAddress { get; private set; }

        public PhysicalAddress MACAddress { get; private set; }

        public ushort CommunicationPort { get; private set; }

        public AccessType SelectedAccessType { get; private set; }

        public string AirgateIdentifier { get; private set; }

        /// <summary>
        /// DiscoveryUnit.Address maps bit n of this array to address n + 1.
        /// </summary>
        public BitArray ConnectedUnits { get; private set; }

        public bool IsUnitsListComplete { get; private set; }

        public List<DiscoveryUnit> Units { get; private set; }

        private ushort GetHeaderSize()
        {
            // Only format version 0 uses the short header; every other version, including those
            // above 1, is sized as version 1.
            if (FormatVersionIsInRange(0, 0))
            {
                return HeaderSizeVersion0;
            }

            return HeaderSizeVersion1;
        }

        private bool FormatVersionIsInRange(byte low = 0, byte hi = 255)
        {
            return FormatVersion >= low && FormatVersion <= hi;
        }

        /// <summary>
        /// Reads the binary record. length is the full record size in bytes and only decides how
        /// many unit records follow the header. Disposing the BinaryReader at the end also closes
        /// the stream.
        /// </summary>
        public void Load(Stream stream, int length)
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                FormatVersion = reader.ReadByte();
                Type = (DeviceType)reader.ReadByte();
                SerialNumber = reader.ReadUInt32();

                ushort nMajor = reader.ReadUInt16();

                // From version 1 on, the firmware version spans two words; version 0 has only the
                // first.
                if (FormatVersionIsInRange(1, 255))
                {
                    ushort nBuildMinor = reader.ReadUInt16();
                    FirmwareVersion = new ApplicationVersion(nMajor, nBuildMinor);
                }
                else
                {
                    FirmwareVersion = new ApplicationVersion(nMajor);
                }

                IPAddress = new IPAddress(reader.ReadUInt32());
                MACAddress = new PhysicalAddress(reader.ReadBytes(6));
                CommunicationPort = reader.ReadUInt16();

                if (FormatVersionIsInRange(0, 0))
                {
                    // Version 0 stores a plain byte: 0 means IP only, and any other value means IP
                    // and AirGate (3).
                    SelectedAccessType = reader.ReadByte() == 0 ? AccessType.IpAddress : AccessType.IpAddress | AccessType.AirGate;
                }
                else
                {
                    SelectedAccessType = (AccessType)reader.ReadByte();
                }

                // The identifier is a fixed 16-byte ASCII field, padded with nulls and trimmed
                // after decoding.
                AirgateIdentifier = Encoding.ASCII.GetString(reader.ReadBytes(16)).TrimNullTerminated();
                // Four bytes give 32 bits, and bit 0 is the lowest bit of the first byte.
                ConnectedUnits = new BitArray(reader.ReadBytes(4));

                byte isUnitsListComplete = reader.ReadByte();
                // Only 0 and 1 are accepted. Any other value aborts the load with the earlier
                // properties already assigned.
                if (isUnitsListComplete > 1)
                {
                    throw new NotSupportedException("IsUnitsListComplete has unsupported value " + isUnitsListComplete);
                }

                IsUnitsListComplete = isUnitsListComplete == 1;

                // Integer division drops a trailing partial record. For example, a version 1
                // record of 86 bytes gives (86 - 44) / 21 = 2 units. A length at or below the
                // header size gives zero or a negative count, so no units are read.
                int nUnits = (length - GetHeaderSize()) / UnitDescriptionSize;
                for (int index = 0; index < nUnits; index++)
                {
                    DiscoveryUnit unit = new DiscoveryUnit(this);
                    unit.Load(reader);
                    Units.Add(unit);
                }
            }
        }

        /// <summary>
        /// Reads the same fields from XML, looking elements up by lower-case names such as
        /// "formatversion". A missing element makes .Value throw a NullReferenceException.
        /// </summary>
        public void Load(XElement element)
        {
            FormatVersion = byte.Parse(element.Element("formatVersion".ToLower()).Value);
            Type = (DeviceType)byte.Parse(element.Element("type").Value);
            SerialNumber = uint.Parse(element.Element("serialNumber".ToLower()).Value);

            if (FormatVersionIsInRange(1, 255))
            {
                FirmwareVersion = new ApplicationVersion(
                    ushort.Parse(element.Element("firmwareVersion".ToLower()).Value),
                    ushort.Parse(element.Element("firmwareBuildVersion".ToLower()).Value));
            }
            else
            {
                FirmwareVersion = new ApplicationVersion(ushort.Parse(element.Element("firmwareVersion".ToLower()).Value));
            }

            IPAddress = IPAddress.Parse(element.Element("ipAddress".ToLower()).Value);
            MACAddress = PhysicalAddress.Parse(element.Element("macAddress".ToLower()).Value);
            CommunicationPort = ushort.Parse(element.Element("communicationPort".ToLower()).Value);

            if (FormatVersionIsInRange(0, 0))
            {
                // This uses the same 0 / non-zero rule as the binary version 0 access byte.
                SelectedAccessType =
                    byte.Parse(element.Element("accessType".ToLower()).Value) == 0 ? AccessType.IpAddress : AccessType.IpAddress | AccessType.AirGate;
            }
            else
            {
                SelectedAccessType = (AccessType)byte.Parse(element.Element("accessType".ToLower()).Value);
            }

            AirgateIdentifier = element.Element("airgateIdentifier".ToLower()).Value;

            // connectedUnits is a hexadecimal number. On a little-endian host, bit n of the value
            // becomes index n, so "12" sets indexes 1 and 4.
            ConnectedUnits = new BitArray(
                BitConverter.GetBytes(Convert.ToUInt32(element.Element("connectedUnits".ToLower()).Value, 16)));
            IsUnitsListComplete = bool.Parse(element.Element("isUnitsListComplete".ToLower()).Value);

            // The order of unit elements fixes each unit's index in Units, and with it the unit's
            // derived Address.
            foreach (XElement unitElement in element.Element("units").Elements("unit"))
            {
                DiscoveryUnit unit = new DiscoveryUnit(this);
                unit.Load(unitElement);
                Units.Add(unit);
            }
        }

        /// <summary>
        /// Writes the binary layout that Load(Stream, int) reads, choosing the variant by
        /// FormatVersion. Units follow the header without a count, so a reader must know the total
        /// length. Disposing the writer also closes the stream.
        /// </summary>
        public void Save(Stream stream)
        {
            using (var writer = new System.IO.BinaryWriter(stream))
            {
                writer.Write(FormatVersion);
                writer.Write((byte)Type);
                writer.Write(SerialNumber);

                if (FormatVersionIsInRange(1, 255))
                {
                    // Version 1 firmware words are Major * 100 + Minor, then Patch * 1000 + Build;
                    // e.g. Major 3, Minor 12, Patch 4 and Build 25 give 312 and 4025.
                    writer.Write((ushort)(FirmwareVersion.Major * 100 + FirmwareVersion.Minor));
                    writer.Write((ushort)(FirmwareVersion.Patch * 1000 + FirmwareVersion.Build));
                }
                else
                {
                    // Version 0 packs Major into the high byte and Minor into the low byte of one
                    // word.
                    writer.Write((ushort)(FirmwareVersion.Major << 8 | FirmwareVersion.Minor));
                }

                writer.Write(IPAddress.GetAddressBytes());
                writer.Write(MACAddress.GetAddressBytes());
                writer.Write(CommunicationPort);

                if (FormatVersionIsInRange(0, 0))
                {
                    // Reverses the version 0 read: IpAddress (1) is written as 0 and IpAddress |
                    // AirGate (3) as 2, which Load maps back to 3.
                    writer.Write((byte)((byte)SelectedAccessType - 1));
                }
                else
                {
                    writer.Write((byte)SelectedAccessType);
                }

                // Unused characters stay '\0', so the field is null-padded to exactly 16 bytes. An
                // identifier longer than 16 characters makes CopyTo throw.
                var chars = new char[16];
                AirgateIdentifier.CopyTo(0, chars, 0, AirgateIdentifier.Length);
                writer.Write(Encoding.ASCII.GetBytes(chars));

                // The bits must fit the four-byte field that Load reads back as 32 bits.
                if (ConnectedUnits.Count > 32)
                {
                    throw new InvalidOperationException();
                }

                uint connectedUnitsValue = 0;
                // Packs BitArray index i into bit i of the word, so indexes 0 and 2 give 5.
                // BinaryWriter writes the word little-endian, which is the byte order the BitArray
                // constructor expects on load.
                for (int connectedUnitsIndex = 0; connectedUnitsIndex < ConnectedUnits.Count; connectedUnitsIndex++)
                {
                    connectedUnitsValue |= (Convert.ToUInt32(ConnectedUnits[connectedUnitsIndex]) << connectedUnitsIndex);
                }

                writer.Write(connectedUnitsValue);
                writer.Write(IsUnitsListComplete ? (byte)0x01 : (byte)0x00);

                foreach (DiscoveryUnit unit in Units)
                {
                    unit.Save(writer);
                }
            }
        }
    }

    /// <summary>
    /// One entry of a device's unit list. It keeps its parent so that Address can be computed from
    /// the parent's state.
    /// </summary>
    public class DiscoveryUnit
    {
        private DiscoveryDevice _discoveryDevice;

        public DiscoveryUnit(DiscoveryDevice parent)
        {
            _discoveryDevice = parent;
        }

        /// <summary>
        /// Walks bits 0 to 31 of the parent's ConnectedUnits, counting set bits until the count
        /// passes this unit's index in Units, and returns that bit position plus one. With bits 1
        /// and 4 set, the first unit gets 2 and the second gets 5. Returns 0 when there are fewer
        /// set bits than the unit's position needs. Requires ConnectedUnits to hold at least 32
        /// bits, as both device loaders produce.
        /// </summary>
        public uint Address
        {
            get
            {
                int remainingIndexInUnits = _discoveryDevice.Units.IndexOf(this);
                for (uint index = 0; index < 32; index++)
                {
                    if (_discoveryDevice.ConnectedUnits[(int)index])
                    {
                        remainingIndexInUnits--;
                    }

                    if (remainingIndexInUnits < 0)
                    {
                        return Convert.ToUInt32(++index);
                    }
                }

                return 0;
            }
        }

        public byte Type { get; private set; }

        public string Name { get; private set; }

        public uint SerialNumber { get; private set; }

        public void Load(BinaryReader binaryReader)
        {
            Type = binaryReader.ReadByte();
            Name = Encoding.ASCII.GetString(binaryReader.ReadBytes(16)).TrimNullTerminated();
            SerialNumber = binaryReader.ReadUInt32();
        }

        /// <summary>
        /// Writes the 21-byte record that Load(BinaryReader) reads, with the name null-padded to 16
        /// bytes. A name longer than 16 characters makes CopyTo throw.
        /// </summary>
        public void Save(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(Type);

            var chars = new char[16];
            Name.CopyTo(0, chars, 0, Name.Length);
            binaryWriter.Write(Encoding.ASCII.GetBytes(chars));

            binaryWriter.Write(SerialNumber);
        }

        public void Load(XElement element)
        {
            Type = byte.Parse(element.Element("type").Value);
            // The explicit string conversion yields null when the name element is absent, whereas
            // the other fields throw.
            Name = (string)element.Element("name");
            SerialNumber = uint.Parse(element.Element("serialNumber".ToLower()).Value);
        }
    }
}
