/*
 * Holds one product's settings as a map from item id to the raw bytes of the value, where a null
 * stream stands for a stored null. It can be built from the child nodes of an XML element and
 * written back as setting elements, which callers wrap in their own parent element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    class SettingsItems
    {
        public const string SettingNode = "setting";
        private readonly Dictionary<string, MemoryStream> _dataByStringItem;

        public SettingsItems()
        {
            _dataByStringItem = new Dictionary<string, MemoryStream>();
        }

        public SettingsItems(XmlNode node):this()
        {
            // Every child must be a setting element, otherwise FormatException is thrown. Children
            // without an item id are skipped, and a repeated item id makes Add throw.
            foreach (XmlNode settingNode in node.ChildNodes)
            {
                if (settingNode.NodeType == XmlNodeType.Element && settingNode.Name == SettingNode)
                {
                    var itemId = SettingsHelperFuncClass.GetItemIdFromXmlNode(settingNode);
                    var ms = SettingsHelperFuncClass.GetMemoryStreamFromSettingXmlNode(settingNode);
                    if (!string.IsNullOrEmpty(itemId))
                    {
                        _dataByStringItem.Add(itemId, ms);
                    }

                }
                else
                {
                    throw new FormatException();
                }
            }
        }

        /// <summary>
        /// Copies only the dictionary; the MemoryStream objects are shared with this instance.
        /// </summary>
        public Dictionary<string, MemoryStream> GetDataByItemId()
        {
            var dic = new Dictionary<string, MemoryStream>();
            foreach (var keyPair in _dataByStringItem)
            {
                dic.Add(keyPair.Key, keyPair.Value);
            }
            return dic;
        }

        /// <summary>
        /// The stream passed in is stored as is, and the one it replaces is disposed. A stream
        /// previously returned by GetData for this id therefore becomes unusable.
        /// </summary>
        public void SaveData(MemoryStream ms, string itemId)
        {
            if (_dataByStringItem.ContainsKey(itemId))
            {
                if (_dataByStringItem[itemId] != null)
                    _dataByStringItem[itemId].Dispose();
                _dataByStringItem.Remove(itemId);
            }
            _dataByStringItem.Add(itemId, ms);
        }

        public bool GetData(out MemoryStream ms, string itemId)
        {
            ms = null;
            if (_dataByStringItem.ContainsKey(itemId))
            {
                // Returns the stored stream itself, which may be null and whose position is not
                // reset.
                ms = _dataByStringItem[itemId];
                return true;
            }
            return false;
        }

        public void WriteToXmlWriter(XmlWriter w)
        {
            foreach (var keyPair in _dataByStringItem)
            {
                w.WriteStartElement(SettingNode);
                w.WriteAttributeString(SettingsHelperFuncClass.ItemIdAttrName, keyPair.Key);
                w.WriteValue(SettingsHelperFuncClass.GetTextBytesFormMemoryStream(keyPair.Value));                
                w.WriteEndElement();
            }
        }

        public bool GetItemIds(out List<string> itemIdList)
        {
            // The dictionary is set in the constructor that every constructor chains to, so this
            // branch always returns true.
            if (_dataByStringItem != null)
            {
                itemIdList = new List<string>(from item in _dataByStringItem select item.Key);
                return true;
            }
            itemIdList = null;
            return false;
        }
    }
}
