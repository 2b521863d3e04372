using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.Library.EngineControlUnit
{
    public class EcuList : CustomEcuFile
    {
        /// <summary>
        /// The kinds of <see cref="EcuListItem.ItemType"/>, under the list's name.
        /// </summary>
        public static class EcuListItemType
        {
            public const EcuListItem.ItemType Esf = EcuListItem.ItemType.Esf;
        }

        public EcuList(string fileName)
        {
            Items = new EcuListItems();
            // Directory where it lies
            Items.Directory = Path.GetDirectoryName(fileName);
            // Items and its Directory must be set before loading, because LoadFromFile fills Items
            // through LoadFromXml.
            LoadFromFile(fileName);
        }

        public EcuListItems Items { get; private set; }

        public int Code { get; private set; }


        /// <summary>
        /// looks for item with specified code in this esl list
        /// </summary>
        /// <param name="code">engine code in this esl (is unique within esl)</param>
        /// <returns>null if code not found</returns>
        public EcuListItem Item(int code)
        {
            foreach (EcuListItem eli in Items)
            {
                if (eli.Code == code) 
                    return eli;
            }

            return null;
        }

      
        public override void LoadFromXml(XmlNode node)
        {          
            // Walks siblings until the first "esflist" node; later ones are ignored, and if none
            // is found Code stays 0 and Items stays empty.
            while (node != null)
            {
                if (node.Name == "esflist")
                {
                    // general esf information
                    base.LoadFromXml(node);

                    // code
                    Code = GetAttributeValueAsInt(node, "code", true).GetValueOrDefault();

                    //load all items
                    Items.LoadFromXml(node);
                    break;
                }
                node = node.NextSibling;
            }
        }

        public override string ToString()
        {
            // Shows only the file name, without its directory, followed by the version.
            return string.Format("{0} - {1}", Path.GetFileName(FileName), Version);
        }
    }

    /// <summary>
    /// List of ESF list items
    /// </summary>
    public class EcuListItems : List<EcuListItem>
    {
        /// <summary>
        /// parent ESL list directory
        /// </summary>
        public string Directory { get; set; }

        public void LoadFromXml(XmlNode node)
        {
            node = node.FirstChild;
            
            while (node != null)
            {
                // Only "esfitem" elements are taken; text, comments and other elements are
                // skipped.
                if ((node.NodeType == XmlNodeType.Element) && (node.Name == "esfitem")) 
                {
                    // Each item is given this collection as its parent before loading, so it can
                    // reach Directory.
                    EcuListItem item = new EcuListItem(this);
                    item.LoadFromXml(node);
                    Add(item);
                }
                node = node.NextSibling;

            }
        }
    }

    /// <summary>
    /// Represents list of ESL files within ESF files' folder
    /// </summary>
    public class EcuLists
    {
        /// <summary>
        /// Creates instance for specified directory
        /// </summary>
        /// <param name="directory"></param>
        public EcuLists(string directory)
        {
            EslDirectory = directory;
            Files = new System.Collections.Specialized.StringCollection();
            // Load all "esl" files
            Files.AddRange(System.IO.Directory.GetFiles(directory, "*.esl"));
            // EcuList are created lazily
            ecuLists = new EcuList[Files.Count];
        }

        /// <summary>
        /// Return number of found ESL files
        /// </summary>
        public int Count { get { return Files.Count; } }
        public string EslDirectory { get; private set; }
        public System.Collections.Specialized.StringCollection Files { get; private set; }
        EcuList[] ecuLists;

        /// <summary>
        /// Each list is parsed at most once, on first access by index; later reads return the same
        /// instance. The index must be below Count.
        /// </summary>
        public EcuList this[int index]
        {
            get
            {
                // Create if it does not exist
                if (ecuLists[index] == null)
                {
                    ecuLists[index] = new EcuList(Files[index]);
                }
                return ecuLists[index];
            }
        }

    }
}
