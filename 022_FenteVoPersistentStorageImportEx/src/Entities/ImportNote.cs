/*
 * Imports one note with its attached data under an existing parent object. ImportThis reads the
 * note's parameters and description into a Note and collects each AdditionalData node with its
 * file name. It then adds the note through PsClient and afterwards attaches each collected entry
 * to the note's id. Failures reported by the client are logged and do not stop the import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportNote
    {
        private readonly PsClient _client;
        private readonly CoreObjectType _parentType;
        private readonly Guid _parentId;
        /// <summary>
        /// Filled by LoadAdditionalData and read after the note is added. It is created on first
        /// use and never cleared, so entries stay across ImportThis calls on the same instance.
        /// </summary>
        private List<AdditionalDataFdFileName> _additionalDataList;
        private const string Dot = ".";

        /// <summary>
        /// The parent type and id identify the object the note is attached to.
        /// </summary>
        public ImportNote(PsClient client, CoreObjectType parentType, Guid parentId)
        {
            _client = client;
            _parentType = parentType;
            _parentId = parentId;
        }

        internal Guid ImportThis(XmlNode noteNode)
        {
            var head = new Note();
            foreach (XmlNode lvlNode in noteNode.ChildNodes)
            {
                // A Parameter without a usable value attribute falls through to the checks below
                // and is logged as unexpected.
                if (XmlFileConsts.CheckNodeAndName(lvlNode, "Parameter") && XmlFileConsts.AttributeIsOk(lvlNode.Attributes["value"]))
                {
                    SetValue(head, lvlNode.Attributes["name"].Value, lvlNode.Attributes["value"].Value);
                }
                else if (XmlFileConsts.CheckNode(lvlNode, "Description"))
                {
                    // The description is taken as the node's whole inner text, not as a parameter.
                    head.Description = lvlNode.InnerText;
                }
                else if (XmlFileConsts.CheckNode(lvlNode, "AdditionalData"))
                {
                    LoadAdditionalData(lvlNode);
                }
                else if (lvlNode.NodeType != XmlNodeType.Comment)
                {
                    // Comments are skipped; any other node logs an error and the import goes on.
                    ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportStructureUnexpected, lvlNode.Name + " - " + lvlNode.NodeType));
                }
            }

            // The note is added first, then its data. The id is returned even when adding fails,
            // because failures are only logged.
            ImportNoteHead(head);
            ImportAdditionalDataList(head.Id);

            return head.Id;

        }



        /// <summary>
        /// Keeps one entry's metadata together with the name of the file its bytes are read from,
        /// until the note has been added.
        /// </summary>
        internal struct AdditionalDataFdFileName
        {
            internal AdditionalData AdditionalData;
            internal string FdFileName;
        }

        private void LoadAdditionalData(XmlNode addDataNode)
        {
            var addDataItem = new AdditionalData();
            AdditionalDataFdFileName inputAddDataFdFileName = new AdditionalDataFdFileName();
            foreach (XmlNode lvlNode in addDataNode.ChildNodes)
            {
                if (XmlFileConsts.CheckNodeAndName(lvlNode, "Parameter") && XmlFileConsts.AttributeIsOk(lvlNode.Attributes["value"]))
                {
                    // The FieldData parameter names the file that holds the data; it is not copied
                    // into AdditionalData.
                    if (lvlNode.Attributes["name"].Value.Equals("FieldData", StringComparison.InvariantCultureIgnoreCase))
                    {
                        inputAddDataFdFileName.FdFileName = lvlNode.Attributes["value"].Value;
                    }
                    else
                    {
                        SetValueToAdditionalData(addDataItem, lvlNode.Attributes["name"].Value, lvlNode.Attributes["value"].Value);
                    }
                    
                }
                else if (lvlNode.NodeType != XmlNodeType.Comment)
                {
                    ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportStructureUnexpected, addDataNode.Name + " - " + lvlNode.Name + " - " + lvlNode.NodeType));
                }
            }

            // Name and extension fall back to parts of the file name. For example, FieldData
            // "scan.pdf" with neither given yields Name "scan" and DefaultExtension ".pdf".
            if (string.IsNullOrEmpty(addDataItem.Name) && inputAddDataFdFileName.FdFileName != null)
            {
                addDataItem.Name = Path.GetFileNameWithoutExtension(inputAddDataFdFileName.FdFileName);
            }
            if (string.IsNullOrEmpty(addDataItem.DefaultExtension) && inputAddDataFdFileName.FdFileName != null)
            {
                addDataItem.DefaultExtension = Path.GetExtension(inputAddDataFdFileName.FdFileName);
            }
            // A given extension without a leading dot gets one, so "txt" becomes ".txt"; an empty
            // one stays empty.
            if ((!string.IsNullOrEmpty(addDataItem.DefaultExtension)) && (!addDataItem.DefaultExtension.StartsWith(Dot)))
            {
                addDataItem.DefaultExtension = Dot + addDataItem.DefaultExtension;
            }
            inputAddDataFdFileName.AdditionalData = addDataItem;
            if (_additionalDataList == null)
            {
                _additionalDataList = new List<AdditionalDataFdFileName>();
            }
            _additionalDataList.Add(inputAddDataFdFileName);
        }

        private void ImportAdditionalDataList(Guid noteId)
        {
            if (_additionalDataList != null)
            {
                foreach (var item in _additionalDataList)
                {
                    // The bytes are fetched only at this point, once per entry, by file name.
                    var fd = ImportUtils.GetFieldData(item.FdFileName);
                    ImportAdditionalData(noteId, item.AdditionalData, fd);
                }
            }

        }

        /// <summary>
        /// A false result from AddNote is logged with the note name and the parent's type and id;
        /// nothing is thrown.
        /// </summary>
        private void ImportNoteHead(Note note)
        {
            if (!_client.AddNote(note, _parentType, _parentId))
            {
                ImportUtils.LogMessage(LogLevel.Error, String.Format(Resources.ImportNoteError, note.Name, _parentType, _parentId));
            }
        }


        private void ImportAdditionalData(Guid noteId, AdditionalData additionalData, byte[] data)
        {
            if (!_client.AddDataToNote(noteId, additionalData, data))
            {
                ImportUtils.LogMessage(LogLevel.Error, String.Format(Resources.ImportNoteAddDataError, additionalData.Name, noteId));
            }
        }

        /// <summary>
        /// Only Name and User are read; other parameter names are ignored.
        /// </summary>
        private void SetValue(Note note, string name, string value)
        {
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { note.Name = x; }, value);
            }
            else if (name.Equals("User", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { note.User = x; }, value);
            }

        }

        private void SetValueToAdditionalData(AdditionalData note, string name, string value)
        {
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { note.Name = x; }, value);
            }
            else if (name.Equals("DefaultExtension", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { note.DefaultExtension = x; }, value);
            }

        }


    }
}
