/*
 * Keeps per-product settings in a single XML file. The whole file is parsed into an
 * XmlFileSettingItems at construction, and reads are served from that in-memory copy. Each save
 * updates the copy and then rewrites the entire file. A missing file is created empty, along with
 * its directory, so a fresh path starts with no settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using FenteVo.PersistentStorage.Logging;
using LogLevel = FenteVo.PersistentStorage.Logging.LogLevel;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{

    internal class FileSettings : SettingsStorage
    {
        private const string TmpFileExtension = ".tmp";
        private readonly string _filePath;
        private XmlFileSettingItems _xmlSettingItems;

        public FileSettings(string filePath)
        {
            _filePath = filePath;

            if (!RealoadFromFile())
            {
                // Thrown when the file cannot be created or parsed; the path is passed as the
                // parameter name.
                throw new ArgumentException("", filePath);
            }
        }
        #region INTERNAL

        protected override bool GetStream(out MemoryStream ms, string itemId, Guid productGuid= new Guid())
        {
            ms = null;

            return _xmlSettingItems != null && _xmlSettingItems.GetData(out ms, itemId, productGuid);
        }

        protected override bool SaveStream(MemoryStream ms, string itemId, Guid productGuid = new Guid())
        {
			if (_xmlSettingItems != null)
			{
                // The in-memory copy is changed before the disk write. If writing fails the method
                // returns false, but later reads in this process still see the new value.
                _xmlSettingItems.SaveData(ms, itemId, productGuid);
				try
				{
                    // The data is written to a .tmp sibling first, then the original is deleted
                    // and the temp file moved into place. A failure while serializing therefore
                    // leaves the previous file untouched.
                    using (var stream = File.Open(_filePath + TmpFileExtension, FileMode.Create))
                    {
                        _xmlSettingItems.WriteXmlToStream(stream);
                    }
                    if (File.Exists(_filePath))                                
						File.Delete(_filePath);

					File.Move(_filePath + TmpFileExtension, _filePath);
				}
				catch
				{
                    return false;
				}
				return true;
			}
            return false;

        }
        #endregion



        #region PRIVATE
        private bool RealoadFromFile()
        {
			_xmlSettingItems = new XmlFileSettingItems();
            try
            {
                if (!File.Exists(_filePath))
                {
                    var dir = Path.GetDirectoryName(_filePath);




                    if (dir != null && !Directory.Exists(dir))
                        Directory.CreateDirectory(dir);                    
                    
                    using (File.Create(_filePath))   {    }
                    return true;
                }

                // A zero-length file, such as one just created above, counts as a valid empty
                // settings set.
                if (new FileInfo(_filePath).Length == 0)
                    return true;

                var xmlDoc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(_filePath);
                return _xmlSettingItems.Reload(xmlDoc);
            }
            catch
            {
                // Any I/O or XML error ends up here, which makes the constructor throw.
                return false;
            }
		}

        protected override bool GetItemIds(out List<string> itemIdList, Guid productGuid = new Guid())
        {
            itemIdList = null;
            return _xmlSettingItems != null && _xmlSettingItems.GetItemIds(out itemIdList, productGuid);
        }
        #endregion

    }


}
