/*
 * Reads one Settings XML element into a small value struct and stores it as a setting in the
 * persistent storage through the client. ImportThisSettings runs two phases in order. First,
 * LoadSettings fills the struct from Parameter children, passing each name/value pair to SetValue.
 * Only when loading succeeds does ImportSettingsToPs check for an existing entry and save either
 * the inline value or the bytes of a referenced field data file. Failures are reported through
 * ImportUtils.LogMessage rather than returned, so the caller gets no result.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport
{
    internal class ImportSettings
    {
        private readonly PsClient _client;

        public ImportSettings(PsClient client)
        {
            _client = client;
        }

        /// <summary>
        /// When update is true, an existing setting with the same item id and product GUID is
        /// overwritten; without it, such a setting is left alone and an error is logged.
        /// </summary>
        internal void ImportThisSettings(XmlNode settingsNode, bool update = false)
        {
            SettingsStructure loadedSettings;

            if (LoadSettings(settingsNode, out loadedSettings))
            {
                ImportSettingsToPs(loadedSettings, update);
            }
        }

        /// <summary>
        /// Returns false when the node is not a Settings element, when any parameter cannot be
        /// applied, or when an exception is raised. Unexpected children that are not comments are
        /// only logged and do not stop the loop. Parameters are applied in document order, so a
        /// repeated name keeps its last value.
        /// </summary>
        private bool LoadSettings(XmlNode settingsNode, out SettingsStructure settings)
        {
            settings = new SettingsStructure();

            try
            {
                if (XmlFileConsts.CheckNode(settingsNode, "Settings"))
                {
                    foreach (XmlNode childNode in settingsNode.ChildNodes)
                    {
                        if (XmlFileConsts.CheckNodeAndName(childNode, "Parameter") && XmlFileConsts.AttributeIsOk(childNode.Attributes["value"]))
                        {
                            // A name that SetValue does not recognise also returns false here, so
                            // one unknown parameter aborts loading of the whole setting.
                            if (!SetValue(ref settings, childNode.Attributes["name"].Value, childNode.Attributes["value"].Value))
                            {
                                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportSettingsFormatError, settings.ItemId, childNode.Attributes["value"].Value));
                                return false;
                            }
                        }
                        else if (childNode.NodeType != XmlNodeType.Comment)
                        {
                            ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportStructureUnexpected, $"{settingsNode.Name} - {childNode.Name} - {childNode.NodeType}"));
                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportSettingsError, e.Message));
                return false;
            }
        }

        /// <summary>
        /// A ref parameter cannot be captured by a lambda, so the struct is copied to
        /// innerSettings, the matching field is set through the setter lambda, and the copy is
        /// written back to settings. Names are matched ignoring case; an unmatched name leaves
        /// success false.
        /// </summary>
        private bool SetValue(ref SettingsStructure settings, string name, string value)
        {
            var innerSettings = settings;
            bool success = false;

            if (name.Equals("ItemId", StringComparison.InvariantCultureIgnoreCase))
            {
                success = Entities.Validation.SetValue(x => innerSettings.ItemId = x, value);
            }
            else if (name.Equals("ItemValue", StringComparison.InvariantCultureIgnoreCase))
            {
                success = Entities.Validation.SetValue(x => innerSettings.ItemValue = x, value);
            }
            else if (name.Equals("ProductGuid", StringComparison.InvariantCultureIgnoreCase))
            {
                success = Entities.Validation.SetValue(x => innerSettings.ProductGuid = x, value);
            }
            else if (name.Equals("FieldData", StringComparison.InvariantCultureIgnoreCase))
            {
                success = Entities.Validation.SetValue(x => innerSettings.FieldDataFile = x, value);
            }

            settings = innerSettings;
            return success;
        }

        private void ImportSettingsToPs(SettingsStructure settings, bool update = false)
        {
            // The inline ItemValue and the FieldDataFile are alternative sources; a setting that
            // names both is rejected before the storage is queried.
            if (settings.FieldDataFile != null && settings.ItemValue != null)
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportSettingsSourceNotEvident, settings.ItemId));
                return;
            }

            bool exists;

            // If the existence check itself fails, the error is logged and the method still goes
            // on to the save below, unless exists is true and update is false.
            if (!_client.ExistsSettings(out exists, settings.ItemId, settings.ProductGuid))
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportSettingsExistsDetection, settings.ItemId, settings.ProductGuid));
            }
            else if (exists && !update)
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportSettingsExists, settings.ItemId, settings.ProductGuid));
            }

            // Example: exists true with update false returns here; exists true with update true
            // saves using the update messages; exists false saves as an insert.
            if (exists && !update)
            {
                return;
            }

            if (settings.FieldDataFile != null)
            {
                // A null result means GetFieldData refused the path and has already logged it, so
                // nothing is saved.
                var data = ImportUtils.GetFieldData(settings.FieldDataFile);
                if (data != null)
                {
                    SaveSettingToPs(data, settings.ItemId, settings.ProductGuid, exists);
                }
            }
            else
            {
                SaveSettingToPs(settings.ItemValue, settings.ItemId, settings.ProductGuid, exists);
            }
        }

        /// <summary>
        /// The update flag only chooses between the insert and update wording of the log message;
        /// the save call is the same either way.
        /// </summary>
        private void SaveSettingToPs(object data, string itemId, Guid productGuid, bool update = false)
        {
            if (_client.SaveSettings(data, itemId, productGuid))
            {
                ImportUtils.LogMessage(LogLevel.Info, string.Format(update ? Resources.SettingsUpdateOk : Resources.SettingsInsertOk, itemId, productGuid),
                    textColor: MessageColor.Ok);
            }
            else
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(update ? Resources.SettingsUpdateError : Resources.SettingsInsertError, itemId, productGuid));
            }
        }

        /// <summary>
        /// Fields that no Parameter sets keep their defaults: null for the strings and Guid.Empty
        /// for ProductGuid.
        /// </summary>
        private struct SettingsStructure
        {
            internal string ItemId;
            internal string ItemValue;
            internal Guid ProductGuid;
            internal string FieldDataFile;
        }
    }
}
