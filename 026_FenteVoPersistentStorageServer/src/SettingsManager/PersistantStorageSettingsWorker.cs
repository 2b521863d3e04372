/*
 * Stores settings for several products inside the persistent storage, one stored item per product.
 * An index, kept through XmlConfiguration in the same module, lists productSettings nodes that
 * pair a product GUID with the GUID of its settings item. At construction every listed item is
 * loaded into memory. Two dictionaries then map product GUID to item GUID, and item GUID to its
 * SettingsItems. Reads and id listings are answered from memory. Each save changes the in-memory
 * SettingsItems and rewrites that product's whole item as XML under a settings root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LogLevel = FenteVo.PersistentStorage.Logging.LogLevel;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    class PersistantStorageSettingsWorker
    {
        #region FIELDS
        private const string RootNodeName = "settings";
        private const string LoadSettinsItemsFromFileError = "In metohod LoadSettinsItemsFromFile(Guid settingsFileGuid, out  SettingsItems si) error occurs. Exception: {0}";
        private readonly XmlConfiguration _indexFile;

        private readonly Guid _moduleGuid;
        private readonly IPersistentStorage _persistentStorage;
        private Dictionary<Guid, Guid> _filesGuidByProductsGuids;
        private Dictionary<Guid, SettingsItems> _settingsItemsByFilesGuids;

        /// <summary>
        /// One index node type whose two attributes are read by position in PrepareData: index 0 is
        /// the product GUID, index 1 is the settings item GUID.
        /// </summary>
        private static readonly XmlNodeDescription[] XmlDescriptions = new[]
                                                                                       {
                                                                                         new XmlNodeDescription("productSettings", new []{"guidProduct", "productSettingsFile"})
                                                                                       };
        #endregion

        #region CONCTRUCTORS
        public PersistantStorageSettingsWorker(IPersistentStorage persitantStorage, Guid moduleGuid)
        {
            _persistentStorage = persitantStorage;
            _moduleGuid = moduleGuid;
            _indexFile = new XmlConfiguration(persitantStorage, moduleGuid, Guid.Empty, RootNodeName, XmlDescriptions);
            PrepareData();
        }
        #endregion

        #region PRIVATE
        private void PrepareData()
        {
            _filesGuidByProductsGuids = new Dictionary<Guid, Guid>();
            _settingsItemsByFilesGuids = new Dictionary<Guid, SettingsItems>();
            var nodes = _indexFile.GetNodes();
            if (nodes != null)
                foreach (var xmlNodeAttributeValue in nodes)
                {
                    // Guid.Parse throws on a malformed attribute, and Add throws if the index
                    // lists the same product or item twice. Either way the constructor fails.
                    var productGuid = Guid.Parse(xmlNodeAttributeValue.AttributeValue[0]);
                    var settingsFileGuid = Guid.Parse(xmlNodeAttributeValue.AttributeValue[1]);
                    SettingsItems si;
                    // Index entries whose item is no longer registered, or cannot be parsed, are
                    // skipped. That product then starts with no settings here.
                    if (_persistentStorage.IsItemRegistred(_moduleGuid, settingsFileGuid) && LoadSettinsItemsFromFile(settingsFileGuid, out si))
                    {
                        _filesGuidByProductsGuids.Add(productGuid, settingsFileGuid);
                        _settingsItemsByFilesGuids.Add(settingsFileGuid, si);
                    }
                }
        }

        private bool LoadSettinsItemsFromFile(Guid settingsFileGuid, out SettingsItems si)
        {
            si = null;
            var bytes = _persistentStorage.GetItemBytes(_moduleGuid, settingsFileGuid);
            if (bytes != null)
                try
                {
                    using (var mss = new MemoryStream(bytes) { Position = 0 })
                    {
                        var xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(mss);
                        // Only the first top-level element named settings is used. If there is
                        // none, the method returns false without logging.
                        foreach (XmlNode node in xmlDoc.ChildNodes)
                        {
                            if (node.NodeType == XmlNodeType.Element && node.Name == RootNodeName)
                            {
                                si = new SettingsItems(node);
                                return true;
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Parsing errors are logged and turned into a false result instead of
                    // propagating.
                    _persistentStorage.LogObjectMessage(this, string.Format(LoadSettinsItemsFromFileError, ex), LogLevel.Error);
                }
            return false;
        }

        private bool GetFileGuidByProductGuid(out Guid fileGuid, Guid productGuid, bool create = false)
        {
            fileGuid = Guid.Empty;
            if (_filesGuidByProductsGuids.ContainsKey(productGuid))
            {
                fileGuid = _filesGuidByProductsGuids[productGuid];
                return true;
            }
            if (create)
            {
                // A new product gets an empty item written at once so that it has a GUID. fileGuid
                // starts as Guid.Empty and is passed by ref. Whatever value SaveItemBytes leaves
                // there becomes the key recorded in the index and in both dictionaries.
                using (var ms = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(ms))
                    {
                        var si = new SettingsItems();
                        // Only SaveStream passes create as true, and it rewrites the item through
                        // UpdateSettingsFile straight afterwards, so this initial content is
                        // short-lived.
                        si.WriteToXmlWriter(writer);
                        writer.Flush();
                        if (_persistentStorage.SaveItemBytes(_moduleGuid, ref fileGuid, ms.ToArray()))
                        {
                            _filesGuidByProductsGuids.Add(productGuid, fileGuid);
                            _indexFile.AddNode(new[] { productGuid.ToString(), fileGuid.ToString() });
                            _settingsItemsByFilesGuids.Add(fileGuid,si);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool UpdateSettingsFile(Guid fileGuid)
        {
            if (_settingsItemsByFilesGuids.ContainsKey(fileGuid))
            {
                var settingsItems = _settingsItemsByFilesGuids[fileGuid];
                using (var mss = new MemoryStream())
                {
                    using (XmlWriter wr = XmlWriter.Create(mss))
                    {
                        // The settings root element is what LoadSettinsItemsFromFile looks for on
                        // the next start; without it the item would be skipped.
                        wr.WriteStartElement(RootNodeName);
                        settingsItems.WriteToXmlWriter(wr);
                        wr.WriteEndElement();
                        wr.Flush();
                    }
                    mss.Position = 0;
                    // The whole product item, with all of its settings, is replaced on every save.
                    return _persistentStorage.UpdateItemBytes(_moduleGuid, fileGuid, mss.ToArray());
                }
            }
            return false;
        }
        #endregion

        #region INTERNAL

        public bool SaveStream(MemoryStream ms, string itemId, Guid productGuid)
        {
            Guid fileGuid;
            // Saving creates the product's item on demand; reading and listing never do.
            if (GetFileGuidByProductGuid(out fileGuid, productGuid, true))
            {
                // The in-memory value is replaced before the stored item is updated. A failed
                // update returns false, while reads in this process already see the new value.
                _settingsItemsByFilesGuids[fileGuid].SaveData(ms, itemId);
                return UpdateSettingsFile(fileGuid);
            }
            return false;
        }

        public bool GetStream(out MemoryStream ms, string itemId, Guid productGuid)
        {
            ms = null;
            Guid fileGuid;
            return (GetFileGuidByProductGuid(out fileGuid, productGuid) && 
                    fileGuid != Guid.Empty && _settingsItemsByFilesGuids.ContainsKey(fileGuid) &&
                    _settingsItemsByFilesGuids[fileGuid].GetData(out ms, itemId));
        }

        public bool GetItemIds(out List<string> itemIdList, Guid productGuid = new Guid())
        {
            Guid fileGuid;
            // A product with no item, or whose item is not in memory, yields an empty list and
            // true, the same as a product with no settings.
            if (GetFileGuidByProductGuid(out fileGuid, productGuid) &&
                    fileGuid != Guid.Empty && _settingsItemsByFilesGuids.ContainsKey(fileGuid))
                return _settingsItemsByFilesGuids[fileGuid].GetItemIds(out itemIdList);
            itemIdList = new List<string>();
            return true;
        }
        #endregion
    }
}
