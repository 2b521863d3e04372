/*
 * Keeps the contents of the settings XML file in memory, grouped by product GUID. Reload replaces
 * the content from a parsed document. Its settings root holds productGuid elements, each carrying
 * a productGuid attribute and containing setting elements. WriteXmlToStream emits the same shape,
 * so a file written here is read back unchanged. SaveData, GetData and GetItemIds act only on
 * memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    class XmlFileSettingItems
    {
        private const string RootNode = "settings"; // root node name for xml file
        private const string FenteVoProductNode = "productGuid";

        private readonly Dictionary<Guid, SettingsItems> _settingsByGuidProducts;

        public XmlFileSettingItems()
        {
           _settingsByGuidProducts = new Dictionary<Guid, SettingsItems>();
        }


       

        public bool Reload(XmlDocument xmlDoc)
        {
            _settingsByGuidProducts.Clear();
            // Only the first top-level settings element is read. A document without one loads as
            // empty and still returns true.
            foreach (XmlNode node in xmlDoc.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == RootNode)
                {
                    return ReloadFenteVoProductItems(node.ChildNodes);                    
                }
            }
            return true;
        }

        public void WriteXmlToStream(Stream s)
        {
			XmlWriterSettings xws = new XmlWriterSettings();
			xws.Indent = true;
			// The writer is flushed but not closed, so the caller's stream stays open; Indent puts
			// each element on its own line.
			XmlWriter w = XmlWriter.Create(s, xws);
            w.WriteStartElement(RootNode);
            foreach (var keyPair in _settingsByGuidProducts)
            {
                w.WriteStartElement(FenteVoProductNode);
                // Written with this class's constant but read back through
                // SettingsHelperFuncClass.GuidProductAttrName. Both are productGuid, and changing
                // only one breaks reloading.
                w.WriteAttributeString(FenteVoProductNode, keyPair.Key.ToString());
                keyPair.Value.WriteToXmlWriter(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.Flush();
        }

        public bool GetData(out MemoryStream ms, string itemId, Guid productGuid)
        {
            ms = null;
            return _settingsByGuidProducts.ContainsKey(productGuid) && _settingsByGuidProducts[productGuid].GetData(out ms, itemId);
        }

        private bool ReloadFenteVoProductItems(XmlNodeList nodeList)
        {
            foreach (XmlNode node in nodeList)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == FenteVoProductNode)
                {
                    Guid productGuid;
                    // A missing or malformed product GUID aborts the whole reload with false. Any
                    // products read before it stay in memory, since the clear already happened.
                    if (!SettingsHelperFuncClass.TryParseProductGuidFromXmlNode(node, out productGuid))
                        return false;
                    if (!ReloadSettingsItemsToFenteVoProduct(node.ChildNodes, productGuid))
                        return false;
                }
            }
            return true;
        }

        private bool ReloadSettingsItemsToFenteVoProduct(XmlNodeList nodeList, Guid productGuid)
        {
            foreach (XmlNode settingsNode in nodeList)
            {
                // Other child nodes are ignored here, unlike SettingsItems(XmlNode), which throws
                // on them. Entries without an item id are dropped.
                if (settingsNode.NodeType == XmlNodeType.Element && settingsNode.Name == SettingsItems.SettingNode)
                {
                    var itemId = SettingsHelperFuncClass.GetItemIdFromXmlNode(settingsNode);
                    var ms = SettingsHelperFuncClass.GetMemoryStreamFromSettingXmlNode(settingsNode);
                    if (!string.IsNullOrEmpty(itemId))
                        SaveData(ms, itemId, productGuid);
                }
            }
            return true;
        }

        public void SaveData(MemoryStream ms, string itemId, Guid productGuid)
        {
            SettingsItems si;
            if (_settingsByGuidProducts.ContainsKey(productGuid))
            {
                si = _settingsByGuidProducts[productGuid];
            }
            else
            {
                // The first save for a product creates its group, so the file can gain products at
                // run time.
                si = new SettingsItems();
                _settingsByGuidProducts.Add(productGuid, si);
            }
            si.SaveData(ms, itemId);
        }

		public bool GetItemIds(out List<string> itemIdList, Guid productGuid = new Guid())
		{
            if (_settingsByGuidProducts.ContainsKey(productGuid))
            {
                return _settingsByGuidProducts[productGuid].GetItemIds(out itemIdList);
            }
			// An unknown product yields an empty list and true, the same as a product with no
			// settings.
			itemIdList = new List<string>();
			return true;
		}
    }
}
