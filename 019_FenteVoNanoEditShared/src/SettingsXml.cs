/*
 * Holds application settings as a dictionary keyed by setting name, each value a typed bool or
 * text item. The single instance is created lazily by GetInstance, which first fills in built-in
 * defaults and then overlays entries read from the settings XML file. Entries in the file replace
 * a default of the same name or add new names. If reading fails, the defaults and any entries read
 * before the failure stay in place.
 */
using FenteVo.NanoEdit.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace FenteVo.NanoEdit.Shared
{
    public class SettingsItem
    {
        private const string NameAttributeName = "name";
        private const string ValueAttributeName = "value";
        private const string TypeAttributeName = "type";

        public SettingsItem(bool value, string name)
        {
            SettingsType = SettingsXmlType.Bool;
            Name = name;
            Value = value;
        }
        public SettingsItem(string value, string name)
        {
            SettingsType = SettingsXmlType.Text;
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Reads the name, type and value attributes of one XML element; the type text must name a
        /// SettingsXmlType member, and a missing attribute or an unparsable value throws, which
        /// LoadFromXml catches.
        /// </summary>
        public SettingsItem(XmlNode node)
        {
            Name = node.Attributes[NameAttributeName].Value;
            SettingsType = (SettingsXmlType)Enum.Parse(typeof(SettingsXmlType), node.Attributes[TypeAttributeName].Value);
            switch (SettingsType)
            {
                case SettingsXmlType.Bool:
                    Value = bool.Parse(node.Attributes[ValueAttributeName].Value);
                    break;
                case SettingsXmlType.Text:
                    Value = node.Attributes[ValueAttributeName].Value;
                    break;            
                default:
                    throw new NotSupportedException("Unsupported SettingsXmlType type");
            }
        }

        /// <summary>
        /// Replaces the type as well as the value, so a file entry can change a default's type,
        /// after which the typed getter for the old type fails its cast.
        /// </summary>
        public void Update(object value, SettingsXmlType settingsType)
        {
            SettingsType = settingsType;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
        public SettingsXmlType SettingsType { get; private set; }
    }
    public class SettingsXml : Dictionary<string, SettingsItem>
    {
        private const string SettingsNodeName = "settings";
        private static SettingsXml _instance;

        private SettingsXml(string filePath)
        {
            // Defaults are created before loading so that file entries overwrite them by name
            // instead of colliding with Add.
            CreateSettingItems();
            LoadFromXml(filePath);
        }

        private void CreateSettingItems()
        {
            Add("enableAPMSerialNumberHiddenSetpoints",
                new SettingsItem(false, "enableAPMSerialNumberHiddenSetpoints"));
            Add("enableComsuptionHiddenSetpoint",
                new SettingsItem(false, "enableComsuptionHiddenSetpoint"));
            Add("enableNumberOfStartsHiddenSetpoint",
                new SettingsItem(false, "enableNumberOfStartsHiddenSetpoint"));
            Add("showLAISelectorInCurveEdit",
                new SettingsItem(true, "showLAISelectorInCurveEdit"));
            Add("firmwareExtension",
                new SettingsItem(".nfw", "firmwareExtension"));
            Add("packageExtension",
                new SettingsItem(".nca", "packageExtension"));
            Add("archiveExtension",
                new SettingsItem(".ain", "archiveExtension"));
            Add("panelCaptionBackColor",
                new SettingsItem("Red", "panelCaptionBackColor"));

        }
        private void LoadFromXml(string filePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                doc.XmlResolver = null;
                doc.Load(filePath);
                // Expects a root element named settings; if it is absent, SelectSingleNode returns
                // null and the loop throws into the catch below.
                foreach (XmlNode node in doc.SelectSingleNode(SettingsNodeName).ChildNodes)
                {
                    UpdateOrAddItem(new SettingsItem(node));
                }
            }
            catch (Exception e)
            {
                // A missing file is silently ignored and the defaults are kept; only a file that
                // exists but cannot be read triggers the message.
                if (File.Exists(filePath))
                {
                    MessageBox.Show("Can not correctly read settings file. Message: " + e);
                }
            }
        }
        private void UpdateOrAddItem(SettingsItem settingsItem)
        {
            // For example, a file entry showLAISelectorInCurveEdit of type Bool with value false
            // updates the existing default item in place, while an unknown name is added as a new
            // entry.
            if (ContainsKey(settingsItem.Name))
            {
                this[settingsItem.Name].Update(settingsItem.Value, settingsItem.SettingsType);
                return;
            }
            Add(settingsItem.Name, settingsItem);
        }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown name and InvalidCastException if the stored
        /// value is not a bool.
        /// </summary>
        public bool GetValueByNameAsBool(string name)
        {
            return (bool)this[name].Value;
        }
        public string GetValueByNameAsString(string name)
        {
            return (string)this[name].Value;
        }
        private static void Init(string filePath)
        {
            if (_instance != null)
            {
                throw new InvalidOperationException("Only one call of Init(string filePath) in SettingsXml is allowed");
            }
            _instance = new SettingsXml(filePath);
        }
        /// <summary>
        /// The first call builds the instance from NanoEditPaths.SettingsFile, and later calls
        /// return that same object without reloading.
        /// </summary>
        public static SettingsXml GetInstance()
        {
            if (_instance == null)
            {
                Init(NanoEditPaths.SettingsFile);
            }
            return _instance;
        }
    }
}
