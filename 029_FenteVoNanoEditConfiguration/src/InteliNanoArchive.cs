using System;
using System.IO;
using System.Text;
using System.Xml;
using FenteVo.Cooperation.IO;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// InteliNano archive: the configuration with the data of its values and parameters, the
    /// states and the alarm history, read from and written to a controller or an XML file.
    /// </summary>
    public class InteliNanoArchive
    {
        /// <summary>
        /// Address of the controller on its serial line, 1-based as DirectArchiveManipulator
        /// takes it.
        /// </summary>
        private const sbyte ControllerAddress = 1;

        public InteliNanoArchive()
        {
            Cfg = new InteliNanoCfg(this);
            ValuesData = new CfgValuesData(this);
            ParametersData = new CfgParametersData(this);
            States = new CfgStates(this);
            History = new History(this);
            IdString = string.Empty;
        }

        public void Change()
        {
            Changed = true;
        }

        /// <summary>
        /// Reads the whole archive from the controller on the given serial port. A controller
        /// error comes as DirectArchiveManipulator.ManipulatorException (the manipulator has then
        /// closed the connection), a configuration that can't be parsed as InvalidArchiveException.
        /// </summary>
        public void ReadFromController(uint com)
        {
            DirectArchiveManipulator manipulator = new DirectArchiveManipulator(com, ControllerAddress, true);
            manipulator.Connect();
            try
            {
                manipulator.Read(this);
            }
            catch (DirectArchiveManipulator.ManipulatorException)
            {
                throw;
            }
            catch (DirectArchiveManipulator.BasicManipulatorException)
            {
                manipulator.Disconnect();
                throw;
            }
            catch (Exception e)
            {
                manipulator.Disconnect();
                throw new DirectArchiveManipulator.InvalidArchiveException(e.Message);
            }
            manipulator.Disconnect();
            Changed = false;
        }

        /// <summary>
        /// Writes the configuration tables and the parameters to the controller. Unless canSkip,
        /// the controller's application branch must be the archive's. Objects the controller
        /// does not know are skipped and reported afterwards as UnknownObjectException.
        /// </summary>
        public void WriteToController(uint com, bool canSkip)
        {
            DirectArchiveManipulator manipulator = new DirectArchiveManipulator(com, ControllerAddress, true);
            manipulator.Connect();
            try
            {
                if (!canSkip)
                {
                    CfgHeader header = manipulator.CfgHeader();
                    if (header.ApplicationBranch != Cfg.Header.ApplicationBranch)
                    {
                        throw new DirectArchiveManipulator.IncompatibleBranchException(header.ApplicationBranchType, Cfg.Header.ApplicationBranchType);
                    }
                }
                manipulator.Write(this);
            }
            catch (DirectArchiveManipulator.ManipulatorException)
            {
                throw;
            }
            catch
            {
                manipulator.Disconnect();
                throw;
            }
            manipulator.Disconnect();
            if (manipulator.UnknownObjects.Count > 0)
            {
                throw new DirectArchiveManipulator.UnknownObjectException(manipulator.UnknownObjects, UserTexts);
            }
        }

        public void ReadFromXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            ReadFromXml(document.DocumentElement);
        }

        /// <summary>
        /// Reads an Archive element, or an Encrypted element that holds one.
        /// </summary>
        public void ReadFromXml(XmlNode archiveNode)
        {
            if (archiveNode != null && archiveNode.Name == XmlTags.Encrypted)
            {
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(archiveNode.InnerText));
                StreamCryptoOperation.CryptoOperation(stream, false);
                stream.Position = 0;
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(stream);
                archiveNode = document.DocumentElement;
            }
            if (archiveNode == null || archiveNode.Name != XmlTags.Archive)
            {
                throw new DirectArchiveManipulator.InvalidArchiveException("No archive in the file.");
            }

            XmlNode controller = archiveNode.SelectSingleNode(XmlTags.Controller);
            IdString = controller.Attributes[XmlAttributes.IdString].Value;
            SerialNumber = XmlConvert.ToUInt32(controller.Attributes[XmlAttributes.SerialNumber].Value);
            Cfg.ReadFromXml(archiveNode.SelectSingleNode(XmlTags.Cfg));
            XmlNode data = archiveNode.SelectSingleNode(XmlTags.Data);
            ValuesData.ReadFromXml(data);
            ParametersData.ReadFromXml(data);
            States.ReadFromXml(archiveNode);
            History.ReadFromXml(archiveNode);
            Changed = false;
        }

        public void SaveToXml(string fileName, bool encrypted)
        {
            XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            SaveToXml(writer, encrypted);
            writer.WriteEndDocument();
            writer.Close();
            Changed = false;
        }

        /// <summary>
        /// Writes the Archive element, or, encrypted, an Encrypted element holding it in Base64
        /// after the DES operation of StreamCryptoOperation.
        /// </summary>
        public void SaveToXml(XmlWriter writer, bool encrypted)
        {
            if (!encrypted)
            {
                SaveArchiveToXml(writer);
                return;
            }
            MemoryStream stream = new MemoryStream();
            XmlTextWriter archiveWriter = new XmlTextWriter(stream, Encoding.UTF8);
            SaveArchiveToXml(archiveWriter);
            archiveWriter.Flush();
            StreamCryptoOperation.CryptoOperation(stream, true);
            byte[] buffer = stream.ToArray();
            writer.WriteStartElement(XmlTags.Encrypted);
            writer.WriteBase64(buffer, 0, buffer.Length);
            writer.WriteEndElement();
        }

        private void SaveArchiveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlTags.Archive);
            writer.WriteStartElement(XmlTags.Controller);
            writer.WriteAttributeString(XmlAttributes.IdString, IdString);
            writer.WriteAttributeString(XmlAttributes.SerialNumber, XmlConvert.ToString(SerialNumber));
            writer.WriteEndElement();
            Cfg.SaveToXml(writer);
            writer.WriteStartElement(XmlTags.Data);
            ValuesData.SaveToXml(writer);
            ParametersData.SaveToXml(writer);
            writer.WriteEndElement();
            States.SaveToXml(writer);
            History.SaveToXml(writer);
            writer.WriteEndElement();
        }

        public InteliNanoCfg Cfg { get; private set; }

        public CfgValuesData ValuesData { get; private set; }

        public CfgParametersData ParametersData { get; private set; }

        public CfgStates States { get; private set; }

        public History History { get; private set; }

        public UserTextsXml UserTexts { get; set; }

        /// <summary>
        /// Set by every change of the data; cleared when the archive has been read or saved.
        /// </summary>
        public bool Changed { get; private set; }

        public string IdString { get; set; }

        public uint SerialNumber { get; set; }
    }
}
