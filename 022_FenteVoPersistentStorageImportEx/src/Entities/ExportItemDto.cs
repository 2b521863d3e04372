/*
 * Base for exporters that turn one stored item into an Entity XML node of Parameter, InnerType and
 * Note elements. A subclass loads its entity through the PsClient constructor, fills
 * EntityParameters and EntityInnerTypes in GetEntityNode, and finishes with CreateItemNode.
 * CreateItemNode adds the shared Item inner type, writes the elements and decides whether a
 * FieldData reference is needed. Field data is probed through PsClient to set HasFieldData. Its
 * file name comes from GetFdFileName or from a generated Guid that is kept for the instance.
 * Instances built from an existing item have no PsClient and no notes, so those steps return
 * early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    public abstract class ExportItemDto
    {
        protected List<Parameter> EntityParameters;
        protected List<InnerType> EntityInnerTypes;
        protected readonly PsClient PSClient;
        /// <summary>
        /// Cached field-data name. Once a Guid is generated for it, later GetFieldDataName calls
        /// return that same value.
        /// </summary>
        protected string FieldDataFdFileName;
        /// <summary>
        /// Set true by GetFieldData or GetFieldDataAsFile when storage returns data; nothing in
        /// this class sets it back to false.
        /// </summary>
        protected bool HasFieldData;

        /// <summary>
        /// True by default. GetExportEntityNode overwrites it with its withFieldData argument
        /// before building the node.
        /// </summary>
        protected bool ExportWithFieldData = true;
        
        public abstract CoreObjectType GetItemType();
        
        internal abstract XmlNode GetEntityNode(bool addSensitiveInfo = false);

        #region properties
        /// <summary>
        ///    Gets the prepared entity.
        /// </summary>
        /// <value>
        ///    The dto.
        /// </value>
        public ItemDto Entity { get; private set; }

        public int InnerId { get; set; }

        public List<int> ParentsIds { get; set; }

        public List<Note> Notes { get; private set; }

        /// <summary>
        /// A subclass returns true when it has data of its own to export. This makes AddParameters
        /// write the FieldData reference even when storage holds no field data.
        /// </summary>
        internal virtual bool HasSpecialData
        {
            get
            {
                return false;
            }
        }

        #endregion
        #region init

        /// <summary>
        /// Calls the virtual GetItemType from the constructor, so overrides must not depend on
        /// subclass fields. Notes are fetched only when the entity was found; otherwise Notes is an
        /// empty list.
        /// </summary>
        protected ExportItemDto(PsClient psClient, Guid itemId)
        {
            PSClient = psClient;
            PrepareDefault();
            Entity = psClient.GetSingle(GetItemType(), itemId) as ItemDto;
            
            List<Note> notes = new List<Note>();
            if (Entity != null)
            {
                psClient.GetNotes(out notes, GetItemType(), Entity.Id);
            }
            Notes = notes;
        }

        /// <summary>
        /// Wraps an item that is already loaded. PSClient and Notes stay null, so field-data
        /// lookups return null and no notes are written.
        /// </summary>
        protected ExportItemDto(ItemDto item)
        {
            PrepareDefault();
            Entity = item;
        }

        private void PrepareDefault()
        {
            EntityParameters = new List<Parameter>();
            EntityInnerTypes = new List<InnerType>();
            ParentsIds = new List<int>();
        }

        #endregion
        #region exportFunctions

        /// <summary>
        /// Stores withFieldData in ExportWithFieldData for AddParameters to read, then builds the
        /// node with the sensitive-info flag.
        /// </summary>
        internal virtual XmlNode GetExportEntityNode(bool addAccessCode = false, bool addSensitiveInfo = false, bool withFieldData = false)
        {
            ExportWithFieldData = withFieldData;
            return GetEntityNode(addSensitiveInfo);
        }

        #endregion
        #region helpers
        protected virtual void PrepareParametersAndInners()
        {
            CreateParentsInnerType();
        }

        /// <summary>
        /// Prepares only when both lists are empty, so a structure already built by GetEntityNode
        /// or an earlier call is returned as is. The caller receives the live lists, not copies,
        /// and changes to them affect this instance.
        /// </summary>
        internal void GetPreparedStructure(out List<Parameter> parameters, out List<InnerType> innerItems)
        {
            if (EntityParameters.Count == 0 && EntityInnerTypes.Count == 0)
            {
                PrepareParametersAndInners();
            }

            parameters = EntityParameters;
            innerItems = EntityInnerTypes;
        }

        internal virtual string GetFdFileName()
        {
            return null;
        }

        /// <summary>
        /// Uses the subclass file name when it is non-empty, otherwise a Guid string made on first
        /// use. For example, FdFileName logo.png yields logo.png, while an item with no file name
        /// gets the same generated Guid on every call.
        /// </summary>
        internal virtual string GetFieldDataName()
        {
            var fdFileName = GetFdFileName();
            if (string.IsNullOrEmpty(fdFileName))
            {
                if (string.IsNullOrEmpty(FieldDataFdFileName))
                {
                    // prepare field data file name
                    FieldDataFdFileName = Guid.NewGuid().ToString();
                }
            }
            else
            {
                FieldDataFdFileName = fdFileName;
            }
            
            return FieldDataFdFileName;
        }

        /// <summary>
        /// Returns null for types whose factory keeps large field data, which GetFieldDataAsFile
        /// handles instead. HasFieldData becomes true only when the lookup succeeds and returns a
        /// non-null array.
        /// </summary>
        internal byte[] GetFieldData()
        {
            if (PSClient == null)
            {
                return null;
            }

            if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(GetItemType()) == FactoryType.FactoryWithLargeFieldData)
            {
                return null;
            }                       

            byte[] fieldData;
            if (PSClient.GetFieldDataByGuid(GetItemType(), out fieldData, Entity.Id) && fieldData != null)
            {
                HasFieldData = true;
            }
            return fieldData;
        }

        /// <summary>
        /// Counterpart of GetFieldData for large field data: it returns the path of a file instead
        /// of bytes, and null for every other type.
        /// </summary>
        internal string GetFieldDataAsFile()
        {
            if (PSClient == null)
            {
                return null;
            }

            if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(GetItemType()) != FactoryType.FactoryWithLargeFieldData)
            {
                return null;
            }
            
            string fdFile;
            if (PSClient.GetFieldDataAsFile(GetItemType(), Entity.Id, out fdFile) && fdFile != null)
            {
                HasFieldData = true;
            }
            return fdFile;
        }

        internal virtual bool SaveSpecialFdHere(string path)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Adds the Item inner type first so it is written with the others. The XmlDocument itself
        /// is returned as the node, with Entity as its single root element carrying the name and id
        /// attributes.
        /// </summary>
        protected XmlNode CreateItemNode(string name, string id)
        {
            CreateParentsInnerType();

            XmlDocument xmlDocument = new XmlDocument();
            XmlElement elementEntity = xmlDocument.CreateElement("Entity");
            elementEntity.SetAttribute("name", name);
            elementEntity.SetAttribute("id", id);
            xmlDocument.AppendChild(elementEntity);

            AddParameters(xmlDocument, elementEntity);
            AddInnerTypes(xmlDocument, elementEntity);
            AddNotes(xmlDocument, elementEntity);

            return xmlDocument;
        }

        /// <summary>
        /// If an inner type named Item is already present, whether built here or by a subclass,
        /// nothing is added. A new Item carries IsDefault, IsUnique and one Parent parameter per
        /// entry in ParentsIds.
        /// </summary>
        private void CreateParentsInnerType()
        {
            if (EntityInnerTypes == null || EntityInnerTypes.Find(innerItem => innerItem.Name == "Item") != null)
            {
                // already prepared
                return;
            }

            var commonItemDto = Entity;
            InnerType item = new InnerType("Item");
            item.AddParameter("IsDefault", commonItemDto.IsDefault.ToString());
            item.AddParameter("IsUnique", commonItemDto.IsUnique.ToString());
            if (ParentsIds.Count > 0)
            {
                foreach (var parent in ParentsIds)
                {
                    item.AddParameter("Parent", parent.ToString());
                }
            }
            EntityInnerTypes.Add(item);
        }

        private void AddParameters(XmlDocument xmlDocument, XmlElement elementEntity)
        {
            foreach (var parameter in EntityParameters)
            {
                elementEntity.AppendChild(GetParameter(xmlDocument, parameter.Name, parameter.Value));
            }

            // Called for its effect on HasFieldData; the returned bytes are not kept here.
            GetFieldData();
            if ((HasFieldData || HasSpecialData) && ExportWithFieldData)
            {
                // The value is a relative path. For example, InnerId 4 with field-data name
                // logo.png gives 4\logo.png on Windows, using the platform's separator.
                elementEntity.AppendChild(GetParameter(xmlDocument, "FieldData", InnerId + Path.DirectorySeparatorChar.ToString() + GetFieldDataName()));
            }            
        }

        private void AddInnerTypes(XmlDocument xmlDocument, XmlElement elementEntity)
        {
            foreach (var innerType in EntityInnerTypes)
            {
                LoadInnerType(xmlDocument, elementEntity, innerType);
            }
        }

        /// <summary>
        /// Recursive: a node's parameters are written before its nested inner types, and the
        /// element is attached to its parent after its subtree is built.
        /// </summary>
        private void LoadInnerType(XmlDocument xmlDocument, XmlElement elementEntity, InnerType innerType)
        {
            var elementInnerType = xmlDocument.CreateElement("InnerType");
            elementInnerType.SetAttribute("name", innerType.Name);

            foreach (var parameter in innerType.Parameters)
            {
                elementInnerType.AppendChild(GetParameter(xmlDocument, parameter.Name, parameter.Value));
            }

            foreach (var ideInnerType in innerType.InnerTypes)
            {
                LoadInnerType(xmlDocument, elementInnerType, ideInnerType);
            }

            elementEntity.AppendChild(elementInnerType);
        }            

        private void AddNotes(XmlDocument xmlDocument, XmlElement elementEntity)
        {
            if (Notes != null && Notes.Count > 0)
            {
                foreach (var note in Notes)
                {
                    var elementNote = xmlDocument.CreateElement("Note");
                    elementNote.AppendChild(GetParameter(xmlDocument, "name", note.Name));
                    elementNote.AppendChild(GetParameter(xmlDocument, "user", note.User));

                    XmlElement elementDescription = xmlDocument.CreateElement("Description");
                    elementDescription.InnerText = note.Description;
                    elementNote.AppendChild(elementDescription);

                    if (note.AdditionalDataList != null)
                    {
                        foreach (var item in note.AdditionalDataList)
                        {
                            // A leading dot is removed only when the extension is longer than one
                            // character, so .pdf becomes pdf while a lone dot stays.
                            var defaultExtension = item.DefaultExtension;
                            if (defaultExtension.Length > 1)
                            {
                                if (defaultExtension[0].Equals('.'))
                                {
                                    defaultExtension = defaultExtension.Substring(1);
                                }
                            }
                            XmlElement elementAdditionalData = xmlDocument.CreateElement("AdditionalData");
                            elementAdditionalData.SetAttribute("name", item.Name);
                            elementAdditionalData.AppendChild(GetParameter(xmlDocument, "DefaultExtension", defaultExtension));
                            // This path uses the unmodified extension. InnerId 3, name scan and
                            // extension .png give 3\additionalData\scan.png, while the
                            // DefaultExtension parameter above is written as png.
                            elementAdditionalData.AppendChild(GetParameter(xmlDocument, "FieldData", InnerId + Path.DirectorySeparatorChar.ToString()
                                                                                                + "additionalData" + Path.DirectorySeparatorChar.ToString()
                                                                                                + item.Name + item.DefaultExtension));
                            elementNote.AppendChild(elementAdditionalData);
                        }
                    }
                    elementEntity.AppendChild(elementNote);                    
                }
            }
        }

        #region static
        /// <summary>
        /// Each parameter is an empty Parameter element whose name and value are carried as
        /// attributes.
        /// </summary>
        public static XmlElement GetParameter(XmlDocument xmlDocument, string name, string value)
        {
            var p = xmlDocument.CreateElement("Parameter");
            p.SetAttribute("name", name);
            p.SetAttribute("value", value);
            return p;
        }
        #endregion
    }
}
