/*
 * Describes one firmware package kept as an XML file: a header with descriptive fields, an
 * encrypted flash address and an optional controller id and branch, then optional compatible
 * controllers, the firmware bytes in base64 and an optional archive element. LoadFromXml reads a
 * file and remembers its path in FileName. InteliNanoFirmwares reads only the header, and
 * GetFirmwareFile and GetArchive later reopen that path to get the bytes or the archive. Only the
 * flash address goes through the DES helpers, using a key and IV fixed in the class.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using FenteVo.NanoEdit.Configuration;
using System.Security.Cryptography;

namespace FenteVo.NanoEdit.Shared
{
    public class InteliNanoFirmware
    {
        public FirmwareCompatibleControllers CompatibleControllers
        {
            get;
            private set;
        }
        public string    Name             { get; set; }
        public bool      TranslateName    { get; set; }
        public string    Group            { get; set; }
        public bool      TranslateGroup   { get; set; }
        public string    Version          { get; set; }

        private MemoryStream _firmware;
        public MemoryStream Firmware
        {
            get { return _firmware; }
        }

        public DateTime ReleaseDate     { get; set; }
        public string   FileName        { get; set; }
        public UInt32   FlashAddress    { get; set; }
        public bool     DisableReset    { get; set; }
        public bool     ArchiveAppended { get; private set; }
        /// <summary>
        /// -2 marks these as absent: the loader sets it when an attribute is missing or outside
        /// 0–255, and the writer then omits both. A new object starts at 0, so it writes them
        /// unless they are set to -2.
        /// </summary>
        public short ControllerId { get; set; }
        public short ApplicationBranch { get; set; }
        /// <summary>
        /// Shared by Encrypt and Decrypt; with different values the flashaddressc attribute of
        /// existing files no longer decrypts and loading depends on the plain flashaddress
        /// attribute.
        /// </summary>
        private readonly byte[] _desKey = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };
        private readonly byte[] _desIv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        public InteliNanoFirmware()
        {
            CompatibleControllers = new FirmwareCompatibleControllers();
            _firmware = new MemoryStream();
            _firmware.Capacity = 0;
        }

        private void SaveFirmwareToFile(string targetTileName)
        {
            // Rereads the file named by FileName including the firmware bytes, since a header-only
            // load leaves the stream empty; a failed load throws InvalidDataException.
            if (!LoadFromXml(FileName, true))
            {
                throw new InvalidDataException("Firmware file could not be loaded.");
            }
            FileStream fileStream = File.OpenWrite(targetTileName);
            // Loading leaves the stream positioned after the written bytes, so without rewinding
            // CopyTo would copy nothing.
            Firmware.Position = 0;
            Firmware.CopyTo(fileStream);
            fileStream.Close();
        }

        private string Encrypt(string data)
        {
            DES         des       = new DESCryptoServiceProvider();
            MemoryStream stream    = new MemoryStream();
            // DESCryptoServiceProvider defaults to CBC with PKCS7 padding, so output comes in
            // 8-byte blocks: the text "8000" is 4 UTF-8 bytes, pads to one block and becomes 12
            // base64 characters.
            CryptoStream crStream  = new CryptoStream(stream, des.CreateEncryptor(_desKey, _desIv), CryptoStreamMode.Write);
            MemoryStream inStream  = new MemoryStream();
            StreamWriter inWriter  = new StreamWriter(inStream);
            inWriter.Write(data);
            inWriter.Close();
            byte[]      buffer     = inStream.ToArray();
            crStream.Write(buffer, 0, buffer.Length);
            // Closing the crypto stream flushes the final padded block; MemoryStream.ToArray still
            // works after close, so reading afterwards captures the whole ciphertext.
            crStream.Close();
            stream.Close();
            return Convert.ToBase64String(stream.ToArray());
        }

        private string Decrypt(string data)
        {
            DES          des     = new DESCryptoServiceProvider();
            // Bad base64, a wrong key or bad padding throws here or while reading, which
            // LoadFromXml uses to fall back to the plain attribute.
            MemoryStream stream  = new MemoryStream(Convert.FromBase64String(data));
            CryptoStream crStream = new CryptoStream(stream, des.CreateDecryptor(_desKey, _desIv), CryptoStreamMode.Read);
            string       result  = new StreamReader(crStream).ReadToEnd();
            crStream.Close();
            stream.Close();
            return result;
        }

        /// <summary>
        /// Writes the firmware element in the order the loader reads it: header, optional
        /// controllers, base64 data, then the archive's own element when one is given. The
        /// encrypted flag is only passed on to the archive.
        /// </summary>
        private void     SaveToXml(XmlWriter writer, InteliNanoArchive archive = null, bool encrypted = true)
        {
            writer.WriteStartElement("firmware");
            
            writer.WriteStartElement("header");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("trname", XmlConvert.ToString(TranslateName));
            writer.WriteAttributeString("group", Group);
            writer.WriteAttributeString("trgroup", XmlConvert.ToString(TranslateGroup));
            writer.WriteAttributeString("version", Version);
            writer.WriteAttributeString("releasedate", XmlConvert.ToString(ReleaseDate, XmlDateTimeSerializationMode.Utc));
            // Lowercase hex without a prefix, for example 0x8000 becomes "8000", which the loader
            // parses back with base 16.
            string flashAddress = Convert.ToString(FlashAddress, 16);
            writer.WriteAttributeString("flashaddressc", Encrypt(flashAddress));
            writer.WriteAttributeString("disablereset", XmlConvert.ToString(DisableReset));
            // If only one of the two is -2, both attributes are dropped.
            if (ControllerId != -2 && ApplicationBranch != -2)
            {
                writer.WriteAttributeString("ControllerId", XmlConvert.ToString(ControllerId));
                writer.WriteAttributeString("ApplicationBranch", XmlConvert.ToString(ApplicationBranch));
            }
            writer.WriteEndElement();

            CompatibleControllers.SaveToXml(writer);
            
            writer.WriteStartElement("data");
            byte[] buffer = Firmware.ToArray();
            writer.WriteBase64(buffer, 0, buffer.Length);
            writer.WriteEndElement();

            if (archive != null)
            {
                archive.SaveToXml(writer, encrypted);
            }

            writer.WriteEndElement();
        }

        public void      SaveToXml(string fileName, InteliNanoArchive archive = null, bool encrypted = true)
        {
            XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            SaveToXml(writer, archive, encrypted);
            writer.WriteEndDocument();
            writer.Close();
        }

        private void     LoadFromXml(XmlNode firmwareNode, bool readFirmware)
        {
            // The header attributes name, trname, group, trgroup, version, releasedate and one of
            // the flash address forms are required. A missing one throws, the public LoadFromXml
            // returns false, and fields assigned before it keep their new values.
            XmlNode node = firmwareNode.SelectSingleNode("header");
            if (node != null)
            {
                Name              = node.Attributes["name"].Value;
                TranslateName     = XmlConvert.ToBoolean(node.Attributes["trname"].Value);
                Group             = node.Attributes["group"].Value;
                TranslateGroup    = XmlConvert.ToBoolean(node.Attributes["trgroup"].Value);
                Version           = node.Attributes["version"].Value;
                ReleaseDate       = DateTime.Parse(node.Attributes["releasedate"].Value);
                string flashAddress;
                try
                {
                    // Any failure, a missing attribute included, falls back to the unencrypted
                    // flashaddress attribute; if that is missing too, the exception escapes.
                    flashAddress          = Decrypt(node.Attributes["flashaddressc"].Value);
                }
                catch
                {
                    flashAddress = node.Attributes["flashaddress"].Value;
                }
                FlashAddress              = Convert.ToUInt32(flashAddress, 16);
                
                try
                {
                    DisableReset = XmlConvert.ToBoolean(node.Attributes["disablereset"].Value);
                }
                catch
                {
                    DisableReset = false;
                }

                try
                {
                    ControllerId = XmlConvert.ToByte(node.Attributes["ControllerId"].Value);
                }
                catch
                {
                    ControllerId = -2;
                }

                try
                {
                    ApplicationBranch = XmlConvert.ToByte(node.Attributes["ApplicationBranch"].Value);
                }
                catch
                {
                    ApplicationBranch = -2;
                }
            }

            node = firmwareNode.SelectSingleNode("controllers");
            // Without a controllers element the existing list is left as it was, not cleared.
            if (node != null)
            {
                CompatibleControllers.LoadFromXml(node);
            }
 
            node = firmwareNode.SelectSingleNode("data");
            if (readFirmware && node != null)
            {
                // Earlier content is cleared so a reload does not append; with readFirmware false
                // the stream keeps what it had.
                _firmware.SetLength(0);
                BinaryWriter writer = new BinaryWriter(_firmware);
                writer.Write(Convert.FromBase64String(node.InnerXml));
            }

            node = firmwareNode.SelectSingleNode("Archive");
            if (node == null)
            {
                node = firmwareNode.SelectSingleNode("Encrypted");
            }
            // Only presence is recorded here; GetArchive reopens the file to read the element
            // itself.
            ArchiveAppended = node != null;
        }

        public bool      LoadFromXml(string fileName, bool readFirmware = false)
        {
            // Set before loading, so FileName holds the path even when the load fails.
            FileName = fileName;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(fileName);
                XmlNode firmwareNode = doc.DocumentElement;
                while (firmwareNode != null && firmwareNode.NodeType != XmlNodeType.Element)
                {
                    firmwareNode = firmwareNode.NextSibling;
                }
                // Any exception while loading or parsing, a null document element included, makes
                // this return false.
                LoadFromXml(firmwareNode, readFirmware);
                return true;
            }
            catch (Exception) { return false; }
        }

        public InteliNanoArchive GetArchive()
        {
            if (!ArchiveAppended)
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Errors opening or parsing the file are not caught here and reach the caller.
            doc.Load(FileName);
            XmlNode archiveNode = doc.DocumentElement.SelectSingleNode("Archive");
            if (archiveNode == null)
            {
                archiveNode = doc.DocumentElement.SelectSingleNode("Encrypted");
            }
            if (archiveNode == null)
            {
                return null;
            }
            InteliNanoArchive archive = new InteliNanoArchive();
            try
            {
                archive.ReadFromXml(archiveNode);
            }
            catch
            {
                // An archive that fails to read yields null, the same as having no archive.
                return null;
            }
            return archive;
        }

        public string GetFirmwareFile()
        {
            // Path.GetTempFileName creates an empty file; the caller receives its path and is left
            // to delete it.
            string tmpFileName = Path.GetTempFileName();
            SaveFirmwareToFile(tmpFileName);
            return tmpFileName;
        }

    }
}
