using System;
using System.IO;
using System.Xml;
using FenteVo.PersistentStorage.Logging;


namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    /// <summary>
    /// Configuration of PS modules and item. Helps to store information for PersistentStorage.
    /// </summary>
    internal sealed class PSConfiguration
    {
        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="filePS">Instance of PS</param>
        public PSConfiguration(FilePersistentStorage filePS)
        {
            // The parent is kept for every operation; a null parent makes LoadXmlConfig return
            // false and every insert or remove report an error.
            _parent = filePS;
            _xmlConfiguration = new XmlDocument();
        }

        /// <summary>
        /// Load XML configuration of Persistent Storage.
        /// </summary>
        /// <returns><b>True</b> if load was successful.</returns>
        public bool LoadXmlConfig()
        {
            // A null parent returns false without logging, since there is nowhere to log to.
            if (_parent == null) return false;
            try
            {
                PrepareConfigFile();
                // Only the first "modules" element is used; if none exists, the loop is skipped
                // and the load still returns true.
                _xmlModulesNode = _xmlConfiguration.GetElementsByTagName("modules").Item(0);
                if (_xmlModulesNode != null) if (_xmlModulesNode.HasChildNodes)
                {
                    foreach (XmlNode node in _xmlModulesNode.ChildNodes)
                    {
                        if (node.NodeType != XmlNodeType.Element) continue;
                        if (node.Name == "module")
                        {
                            // A module element missing "uri", "extension" or "moduleId", or
                            // holding an invalid GUID, throws here and the whole load fails
                            // through the catch below.
                            string uri = node.Attributes["uri"].Value;
                            string extension = node.Attributes["extension"].Value;
                            Guid moduleId = new Guid(node.Attributes["moduleId"].Value);
                            // The first module that cannot be created stops the load; modules
                            // already created before it stay registered.
                            if ((_parent.CreateModule(uri, extension, moduleId)) == false)
                            {
                                _parent.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigLoadModuleError, moduleId), LogLevel.Error);
                                return false;
                            }
                            // Items are loaded only after the module exists, because LoadModule
                            // looks the module up in the parent's list.
                            LoadModule(moduleId, node);
                        }
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigLoadError, exc.Message), LogLevel.Error);
                _parent.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
            }
            return false;
        }

        /// <summary>
        /// Get or create file with configuration.
        /// </summary>
        private void PrepareConfigFile()
        {
            // The configuration itself is kept under the empty module and item GUIDs; a missing or
            // zero-length file is replaced by an empty default before it is parsed.
            var tmpBytes = _parent.GetBytes(Guid.Empty, Guid.Empty);
            if ((tmpBytes == null) || (tmpBytes.Length == 0)) CreateEmptyCfg();
            // The stream is closed after Load so the configuration handle is not held between
            // operations; SaveConfiguration opens it again.
            _xmlConfiguration.Load(_parent.GetStream(Guid.Empty, Guid.Empty));
            _parent.CloseStream(Guid.Empty, Guid.Empty);
        }


        /// <summary>
        /// Create empty default config
        /// </summary>
        private void CreateEmptyCfg()
        {
            // A new document is built so nothing from a partly loaded previous document is saved.
            _xmlConfiguration = new XmlDocument();
            var xmlVers = _xmlConfiguration.CreateXmlDeclaration(ConfigVersion, ConfigEncoding, string.Empty);
            _xmlConfiguration.AppendChild(xmlVers);
            var xmlModules = _xmlConfiguration.CreateElement("modules");
            _xmlConfiguration.AppendChild(xmlModules);
            SaveConfiguration();
        }

        /// <summary>
        /// Load information about module from configuration.
        /// </summary>
        /// <param name="moduleId">Identifier of module.</param>
        /// <param name="moduleNode">XML node with information.</param>
        private void LoadModule(Guid moduleId, XmlNode moduleNode)
        {
            // For the file-system storage, items are found by the parent itself and the item
            // elements in the XML are ignored.
            if (_parent.ToString() == PSConstants.PSFileSystem)
            {
                _parent.ModuleLoadItems(moduleId);
                return;
            }
            if (moduleNode.HasChildNodes)
            {
                foreach (XmlNode node in moduleNode.ChildNodes)
                {
                    // The module is looked up inside the loop and used without a null check, so a
                    // module missing from the parent's list fails on the first item element.
                    var psModule = _parent.Modules.Find(FilePersistentStorage.ByModuleID(moduleId));
                    if (node.NodeType != XmlNodeType.Element) continue;
                    if (node.Name == "item")
                    {
                        Guid itemId = new Guid(node.Attributes["itemId"].Value);
                        psModule.RegisterExistedItem(itemId);
                    }
                }
            }
            else _parent.LogMessage(string.Format(Properties.Resources.rsPSConfigLoadModuleEmpty, moduleId), LogLevel.Debug);
        }

        /// <summary>
        /// Save new module to XML configuration.
        /// </summary>
        /// <param name="moduleId">Identifier of module.</param>
        public bool InsertModule(Guid moduleId)
        {
            string checkError = CheckBaseParamsError();
            if (!string.IsNullOrEmpty(checkError))
            {
                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigInsertModuleError, checkError), LogLevel.Error);
                return false;
            }
            var psModule = _parent.Modules.Find(FilePersistentStorage.ByModuleID(moduleId));
            // The node is built from the registered module, so CreateModule must have added it to
            // the parent's list before this is called.
            XmlNode moduleNode = _xmlConfiguration.CreateNode(XmlNodeType.Element, "module", null);
            AddAttribute(moduleNode, "uri", GetSpecificModulePart(psModule.Uri));
            AddAttribute(moduleNode, "extension", psModule.Extension);
            AddAttribute(moduleNode, "moduleId", psModule.ModuleId.ToString());
            _xmlModulesNode.AppendChild(moduleNode);
            SaveConfiguration();
            return true;
        }

        /// <summary>
        /// Only specified part is stored in configuration.
        /// </summary>
        /// <param name="fullPath">Full URI to a file.</param>
        /// <returns>Specified part of the URI.</returns>
        private string GetSpecificModulePart(string fullPath)
        {
            if (_parent.PSPath == null)
            {
                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigMissingPath, fullPath), LogLevel.Debug);
                return fullPath;
            }
            // Strips the storage root and its separator. With PSPath "C:\ps" and fullPath
            // "C:\ps\mod", the 5 characters plus 1 are removed, leaving "mod"; with "C:\ps\" only
            // the 6 characters are removed.
            if (_parent.PSPath.LastIndexOf(Path.DirectorySeparatorChar) == _parent.PSPath.Length - 1) return fullPath.Substring(_parent.PSPath.Length);
            else return fullPath.Substring(_parent.PSPath.Length + 1);
        }

        /// <summary>
        /// Save new item to XML configuration.
        /// </summary>
        /// <param name="moduleId">Identifier of module.</param>
        /// <param name="itemId">Identifier of item.</param>
        public bool InsertItem(Guid moduleId, Guid itemId)
        {
            string checkError = CheckBaseParamsError();
            if (!string.IsNullOrEmpty(checkError))
            {
                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigInsertItemError, checkError), LogLevel.Error);
                return false;
            }
            // The file-system storage records no items in the configuration, so nothing is saved
            // and success is reported.
            if (_parent.ToString() == PSConstants.PSFileSystem) return true;
            XmlNode itemNode = _xmlConfiguration.CreateNode(XmlNodeType.Element, "item", null);
            AddAttribute(itemNode, "itemId", itemId.ToString());
            // A module node missing from the configuration makes this throw rather than return
            // false.
            FindModuleNode(moduleId).AppendChild(itemNode);
            SaveConfiguration();
            return true;
        }

        /// <summary>
        /// Just add new attribute to node. If node parameter is null nothing happens. If attribute already exists it will be overwritten.
        /// </summary>
        /// <param name="node">Node where to add attribute.</param>
        /// <param name="attName">Name of attribute.</param>
        /// <param name="attValue">Value of attribute.</param>
        private void AddAttribute(XmlNode node, string attName, string attValue)
        {
            if ((node == null) || (node.Attributes == null)) return;
            var att = _xmlConfiguration.CreateAttribute(attName);
            att.Value = attValue;
            // Append replaces an attribute of the same name already on the node, so a repeated
            // name keeps one value.
            node.Attributes.Append(att);
        }

        /// <summary>
        /// Remove information about module from configuration.
        /// </summary>
        /// <param name="moduleId">Identifier of module.</param>
        public bool RemoveModule(Guid moduleId)
        {
            string checkError = CheckBaseParamsError();
            if (!string.IsNullOrEmpty(checkError))
            {
                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigRemoveModuleError, checkError), LogLevel.Error);
                return false;
            }
            // An unknown module leaves the document unchanged, but it is still saved and true is
            // returned.
            RemoveNode(FindModuleNode(moduleId));
            SaveConfiguration();
            return true;
        }

        /// <summary>
        /// Remove information about item from configuration.
        /// </summary>
        /// <param name="moduleId">Identifier of module.</param>
        /// <param name="itemId">Identifier of item.</param>
        public bool RemoveItem(Guid moduleId, Guid itemId)
        {
            string checkError = CheckBaseParamsError();
            if (!string.IsNullOrEmpty(checkError))
            {
                _parent.LogMessage(String.Format(Properties.Resources.rsPSConfigRemoveItemError, checkError), LogLevel.Error);
                return false;
            }
            if (_parent.ToString() == PSConstants.PSFileSystem) return true;
            var moduleNode = FindModuleNode(moduleId);
            // An item of an unknown module counts as already removed.
            if (moduleNode == null) return true;
            RemoveNode(FindNode("item", "itemId", itemId, moduleNode));
            SaveConfiguration();
            return true;
        }

        /// <summary>
        /// Try to find module node in configuration.
        /// </summary>
        /// <param name="moduleId">Identifier of module.</param>
        /// <returns>XmlNode or null.</returns>
        private XmlNode FindModuleNode(Guid moduleId)
        {
            return FindNode("module", "moduleId", moduleId, _xmlModulesNode);
        }

        /// <summary>
        /// Find specifed node in configuration and return it.
        /// </summary>
        /// <param name="tagName">Name of the node xml tag.</param>
        /// <param name="attName">Name of the GUID attribute.</param>
        /// <param name="id">GUID of the node.</param>
        /// <param name="baseNode">From where to search for node.</param>
        /// <returns>XmlNode or null.</returns>
        private XmlNode FindNode(string tagName, string attName, Guid id, XmlNode baseNode)
        {
            // The GUID is compared as text in its default lowercase "D" format, so IDs written in
            // another format or case in the file are not matched. The "//" searches the whole
            // document, not only below baseNode.
            return (baseNode.SelectSingleNode(String.Format(SearchingNodeMask, tagName, attName, id)));
        }

        /// <summary>
        /// Simply remove the node.
        /// </summary>
        /// <param name="node">Node to be removed.</param>
        private void RemoveNode(XmlNode node)
        {
            if ((node != null) && (node.ParentNode != null)) node.ParentNode.RemoveChild(node);
        }

        /// <summary>
        /// Save configuration to a file.
        /// </summary>
        /// <param name="withChecks">Se to true if any checks are required prior to the save.</param>
        private void SaveConfiguration(bool withChecks = false)
        {
            using (var streamHandle = _parent.GetStream(Guid.Empty, Guid.Empty))
            {
                if (streamHandle == null)
                {
                    _parent.LogMessage(Properties.Resources.rsPSConfigNullStream, LogLevel.Error);
                    return;
                }
                // The stream is truncated first so a shorter document leaves no trailing bytes
                // from the previous content.
                streamHandle.SetLength(0);
                _xmlConfiguration.Save(streamHandle);
                streamHandle.Close();
                // withChecks picks which parent method releases the configuration handle; every
                // caller shown uses the default.
                if (withChecks) _parent.CloseItemStream(Guid.Empty, Guid.Empty);
                else
                    _parent.CloseStream(Guid.Empty, Guid.Empty);
            }
        }

        /// <summary>
        /// Check input parameters and return string describing the problem.
        /// </summary>
        /// <returns>String describing all errors, or empty string.</returns>
        private string CheckBaseParamsError()
        {
            if (_parent == null) return Properties.Resources.rsPSConfigErrorParent;
            // A null modules node means no successful load has run, so changes are refused until
            // one does.
            if (_xmlModulesNode == null) return Properties.Resources.rsPSConfigErrorNoModule;
            return string.Empty;
        }
        #region variables and constants ----------------------------------------

        /// <summary>
        /// Searching mask for XML nodes.
        /// </summary>
        private const string SearchingNodeMask = "//{0}[@{1}='{2}']";

        /// <summary>
        /// Encoding version for XML file.
        /// </summary>
        private const string ConfigVersion = "1.0";

        /// <summary>
        /// Encoding for XML file.
        /// </summary>
        private const string ConfigEncoding = "utf-8";

        /// <summary>
        /// Instance of <see cref="FilePersistentStorage"/>.
        /// </summary>
        private readonly FilePersistentStorage _parent;

        /// <summary>
        /// Loaded configuration.
        /// </summary>
        private XmlDocument _xmlConfiguration;

        /// <summary>
        /// Node of all modules in configuration.
        /// </summary>
        private XmlNode _xmlModulesNode;
        #endregion
    }
}
