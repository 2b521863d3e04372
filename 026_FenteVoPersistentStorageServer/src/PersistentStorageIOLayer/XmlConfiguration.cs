using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    /// <summary>
    /// Describes the nodes of one level of an <see cref="XmlConfiguration"/>: the element name and
    /// its attributes; the first attribute is the node's key.
    /// </summary>
    internal sealed class XmlNodeDescription
    {
        public string NodeName { get; }

        public string[] AttributeNames { get; }

        public XmlNodeDescription(string nodeName, string[] attributeNames)
        {
            NodeName = nodeName;
            AttributeNames = attributeNames;
        }
    }

    /// <summary>
    /// The attribute values of one node, in the order of its description.
    /// </summary>
    internal sealed class XmlNodeAttributeValue
    {
        public string[] AttributeValue { get; }

        public XmlNodeAttributeValue(string[] attributeValue)
        {
            AttributeValue = attributeValue;
        }
    }

    /// <summary>
    /// An XML index kept as one item of the persistent storage. Level n of the tree holds the nodes
    /// of the n-th description; a node is addressed by the path of its ancestors' keys.
    /// </summary>
    internal sealed class XmlConfiguration
    {
        private readonly IPersistentStorage _storage;
        private readonly Guid _moduleId;
        private readonly Guid _itemId;
        private readonly string _rootName;
        private readonly XmlNodeDescription[] _descriptions;
        private readonly XmlDocument _document = new XmlDocument { XmlResolver = null };

        public event PSConstants.MessageLogHandler MessageLogger;

        public XmlConfiguration(IPersistentStorage storage, Guid moduleId, Guid itemId, string rootName, XmlNodeDescription[] descriptions)
        {
            _storage = storage;
            _moduleId = moduleId;
            _itemId = itemId;
            _rootName = rootName;
            _descriptions = descriptions;
            Load();
        }

        /// <summary>
        /// Adds a node with the given attribute values below the node that the path of keys names.
        /// </summary>
        public bool AddNode(string[] attributeValues, string[] path = null)
        {
            path = path ?? new string[0];
            var parent = FindNode(path);
            if (parent == null || path.Length >= _descriptions.Length) return false;
            var description = _descriptions[path.Length];
            if (FindChild(parent, description, attributeValues[0]) != null) return false;
            var node = _document.CreateElement(description.NodeName);
            for (int i = 0; i < description.AttributeNames.Length && i < attributeValues.Length; i++)
            {
                node.SetAttribute(description.AttributeNames[i], attributeValues[i]);
            }
            parent.AppendChild(node);
            if (Save()) return true;
            parent.RemoveChild(node);
            return false;
        }

        /// <summary>
        /// Deletes the node that the path of keys names, with its sub-nodes.
        /// </summary>
        public bool DelNode(string[] path)
        {
            if (path == null || path.Length == 0) return false;
            var node = FindNode(path);
            if (node == null) return false;
            node.ParentNode.RemoveChild(node);
            return Save();
        }

        /// <summary>
        /// Attribute values of the sub-nodes of the node that the path of keys names; null when it has none.
        /// </summary>
        public XmlNodeAttributeValue[] GetNodes(string[] path = null)
        {
            path = path ?? new string[0];
            var parent = FindNode(path);
            if (parent == null || path.Length >= _descriptions.Length) return null;
            var description = _descriptions[path.Length];
            var nodes = parent.ChildNodes.OfType<XmlElement>()
                .Where(n => n.Name == description.NodeName)
                .Select(n => new XmlNodeAttributeValue(description.AttributeNames.Select(n.GetAttribute).ToArray()))
                .ToArray();
            return nodes.Length == 0 ? null : nodes;
        }

        private XmlElement FindNode(string[] path)
        {
            var node = _document.DocumentElement;
            for (int i = 0; i < path.Length && node != null; i++)
            {
                node = i < _descriptions.Length ? FindChild(node, _descriptions[i], path[i]) : null;
            }
            return node;
        }

        private static XmlElement FindChild(XmlElement parent, XmlNodeDescription description, string key)
        {
            return parent.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(n => n.Name == description.NodeName && n.GetAttribute(description.AttributeNames[0]) == key);
        }

        private void Load()
        {
            var bytes = _storage.IsItemRegistred(_moduleId, _itemId) ? _storage.GetItemBytes(_moduleId, _itemId) : null;
            if (bytes != null && bytes.Length > 0)
            {
                try
                {
                    using (var stream = new MemoryStream(bytes))
                    {
                        _document.Load(stream);
                    }
                    if (_document.DocumentElement?.Name == _rootName) return;
                }
                catch (XmlException e)
                {
                    MessageLogger?.Invoke(e.Message, LogLevel.Error);
                }
            }
            _document.RemoveAll();
            _document.AppendChild(_document.CreateElement(_rootName));
        }

        private bool Save()
        {
            using (var stream = new MemoryStream())
            {
                _document.Save(stream);
                var itemId = _itemId;
                return _storage.IsItemRegistred(_moduleId, _itemId)
                    ? _storage.UpdateItemBytes(_moduleId, _itemId, stream.ToArray())
                    : _storage.SaveItemBytes(_moduleId, ref itemId, stream.ToArray());
            }
        }
    }
}
