/*
 * Wraps one byte array of archive data and converts it to and from a string form through
 * DataParser for XML. It reaches its archive, and the communication object that describes it,
 * through the owning CfgData. Setting the bytes by either property reports a change to the
 * archive.
 */
using System;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgDataItem
    {
        /// <summary>
        /// Null until RawData or RawDataAsString is set; Size reads its Length directly.
        /// </summary>
        byte[] rawData;

        private CfgData parent;

        public CfgDataItem(CfgData parent)
        {
            this.parent = parent;
        }

        public virtual void ReadFromXml(XmlNode node)
        {
            if (node.Name == "DataItem")
            {
                // Assigns through the RawDataAsString setter, so loading an item from XML also
                // calls Archive.Change.
                RawDataAsString = node.Attributes["RawData"].Value;
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            try
            {
                // The descriptive comment is best effort. Any exception while building it is
                // swallowed and only the comment is left out. That includes the null reference
                // when GetCommunicationObject returns null.
                writer.WriteComment(CommunicationObject.Number.ToString() + " " + CommunicationObject.Name);
            }
            catch (Exception)
            {
            }
            writer.WriteStartElement("DataItem");
            writer.WriteAttributeString("RawData", this.RawDataAsString);
            writer.WriteEndElement();
        }
            
        public byte[] RawData
        {
            get
            {
                return this.rawData;
            }
            set
            {
                rawData = value;
                // Every assignment reports a change to the archive. This covers XML loading and
                // AddRawData, so the parent chain must already lead to an archive.
                this.Archive.Change();
            }
        }

        public string RawDataAsString
        {
            get
            {
                return DataParser.RawDataToString(RawData);
            }

            set
            {
                RawData = DataParser.StringToRawData(value);
            }
        }

        public int Size
        {
            get
            {
                return this.rawData.Length;
            }
        }

        public InteliNanoArchive Archive
        {
            get
            {
                return this.parent.Archive;
            }
        }

        public int Index
        {
            get
            {
                // Reference search in the parent list, so the cost grows with list length. The
                // result is -1 once the item is no longer in the list.
                return this.parent.IndexOf(this);
            }
        }

        public CfgCommunicationObject CommunicationObject
        {
            get
            {                
                // The item's position in the data list is used directly as the position in the
                // configuration's object list.
                return this.parent.GetCommunicationObject(this.Index);
            }
        }
    }
}
