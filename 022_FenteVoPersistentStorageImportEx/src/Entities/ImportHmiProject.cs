/*
 * Builds an HmiProjectDto from import XML. Flat parameters go through SetValue, while
 * LoadInnerType routes nested InnerType nodes to a resolution loader, a controller mapping table
 * reader or a recursive controller group reader. Controller group parsing reuses ImportController
 * to turn each nested controller node into a ControllerDto, so controllers inside a project are
 * read through the same code as standalone ones. Of the values parsed here, only an invalid
 * controller group name is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.PSClient;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportHmiProject : ImportItemDto
    {
        #region Constructors

        public ImportHmiProject(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        { }

        #endregion

        #region Methods

        protected override ItemDto CreateDefaultItem()
        {
            return new HmiProjectDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.HmiProject;
        }

        /// <summary>
        /// Inner type names are compared ignoring case, and any other type name is skipped without
        /// effect. For BaseResolution, an input that is not an HmiProjectDto is left alone.
        /// </summary>
        protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
        {
            if (type.Equals("BaseResolution", StringComparison.InvariantCultureIgnoreCase))
            {
                HmiProjectDto item = inputItem as HmiProjectDto;
                if (item != null)
                    item.BaseResolution = ObjectsLoaderWriterHelper.LoadResolution(node);
            }
            else if (type.Equals("ControllerMappingTable", StringComparison.InvariantCultureIgnoreCase))
            {
                LoadMappingTable(inputItem, node);
            }
            else if (type.Equals("ControllerGroup", StringComparison.InvariantCultureIgnoreCase))
            {
                LoadControllerGroup(inputItem, node);
            }
        }

        /// <summary>
        /// Each ControllerMappingTable node adds at most one pair. Its Parameter children supply
        /// OriginId and MappedId; an id that is absent stays Guid.Empty, and a repeated name is
        /// applied again in document order.
        /// </summary>
        private void LoadMappingTable(ItemDto inputItem, XmlNode inputNode)
        {
            HmiProjectDto item = (HmiProjectDto)inputItem;
            // The list is created only when missing, so several mapping nodes on one project
            // accumulate into the same list.
            if (item.ControllerMappingTable == null)
                item.ControllerMappingTable = new List<Tuple<Guid, Guid>>();

            Guid originId = Guid.Empty;
            Guid mappedId = Guid.Empty;

            foreach (XmlNode node in inputNode.ChildNodes)
            {
                // Only Parameter children with a usable value attribute count; other children are
                // skipped.
                if (XmlFileConsts.CheckNodeAndName(node, "Parameter") && XmlFileConsts.AttributeIsOk(node.Attributes["value"]))
                {
                    string name = node.Attributes["name"].Value;
                    string value = node.Attributes["value"].Value;

                    if (name.Equals("OriginId", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue((x => originId = x), value);
                    }
                    else if (name.Equals("MappedId", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue((x => mappedId = x), value);
                    }
                }
            }

            // Tuple equality compares both Guids, so a pair already in the table, such as the same
            // OriginId and MappedId read twice, is not added again.
            Tuple<Guid, Guid> t = new Tuple<Guid, Guid>(originId, mappedId);
            if (!item.ControllerMappingTable.Contains(t))
                item.ControllerMappingTable.Add(t);
        }

        /// <summary>
        /// Replaces any previously loaded group, so if the XML holds several ControllerGroup nodes
        /// the last one wins.
        /// </summary>
        private void LoadControllerGroup(ItemDto inputItem, XmlNode inputNode)
        {
            HmiProjectDto item = (HmiProjectDto)inputItem;

            ControllerGroup group = LoadControllerGroup(inputNode);
            item.OriginalControllerGroup = group;
        }

        /// <summary>
        /// Recursive reader. A group holds a Name parameter, any number of Controllers inner types
        /// and any number of nested Groups inner types, and each nested group is parsed by calling
        /// this method again. Each level creates its own ImportController with the same client and
        /// transform settings.
        /// </summary>
        private ControllerGroup LoadControllerGroup(XmlNode inputNode)
        {
            ControllerGroup controllerGroup = new ControllerGroup();
            ImportController ictrl = new ImportController(Client, TransformIds);

            foreach (XmlNode node in inputNode.ChildNodes)
            {
                // Children without a usable name attribute, such as text or comment nodes, are
                // skipped.
                if (node.Attributes != null && XmlFileConsts.AttributeIsOk(node.Attributes["name"]))
                {
                    string name = node.Attributes["name"].Value;

                    if (XmlFileConsts.CheckNode(node, "Parameter") && name.Equals("Name", StringComparison.InvariantCultureIgnoreCase) &&
                        XmlFileConsts.AttributeIsOk(node.Attributes["value"]))
                    {
                        string value = node.Attributes["value"].Value;
                        // An invalid name is logged as an error, but parsing of the rest of the
                        // group continues.
                        if (!Validation.SetValue((x => controllerGroup.Name = x), value))
                        {
                            LogMessage(Logging.LogLevel.Error, string.Format(Resources.InvalidParameter, "Name", value), null);
                        }
                    }
                    else if (XmlFileConsts.CheckNode(node, "InnerType") && node.Attributes["name"].Value.Equals("Controllers", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (controllerGroup.Controllers == null)
                            controllerGroup.Controllers = new List<ControllerDto>();

                        // The controller's file data output is discarded; only the DTO is kept in
                        // the group.
                        byte[] __fdData;
                        ControllerDto controller = ictrl.PrepareItem(node, out __fdData, true) as ControllerDto;
                        // PrepareItem's result is kept only if it is a ControllerDto; anything
                        // else is dropped.
                        if (controller != null)
                            controllerGroup.Controllers.Add(controller);
                    }
                    else if (XmlFileConsts.CheckNode(node, "InnerType") && node.Attributes["name"].Value.Equals("Groups", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (controllerGroup.Groups == null)
                            controllerGroup.Groups = new List<ControllerGroup>();

                        // Nested groups are built depth-first, so the group tree in the DTO
                        // mirrors the XML nesting.
                        ControllerGroup group = LoadControllerGroup(node);
                        if (group != null)
                            controllerGroup.Groups.Add(group);
                    }
                }
            }
            return controllerGroup;
        }

        /// <summary>
        /// Unlike the group, help and manual importers, this method does not pass unlisted names to
        /// a base class, so they are ignored. Dates are parsed as DateTime and the data version as
        /// Version.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            HmiProjectDto item = (HmiProjectDto) inputItem;

            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Name = x), value);
            }
            else if (name.Equals("TouchMode", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.TouchMode = x), value);
            }
            else if (name.Equals("FullscreenProtected", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.FullscreenProtected = x), value);
            }
            else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((DateTime x) => item.FdDateCreated = x, value);
            }
            else if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((DateTime x) => item.FdDateModified = x, value);
            }
            else if (name.Equals("Preview", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Preview = x), value);
            }
            else if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((Version x) => item.DtoFdDataVersion = x, value);
            }
            else if (name.Equals("Automatic", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Automatic = x), value);
            }
            else if (name.Equals("IsAutoRun", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.IsAutoRun = x), value);
            }
            else if (name.Equals("AutomaticTemplateIdGuid", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.AutomaticTemplateIdGuid = x), value);
            }
            else if (name.Equals("ControlWindows", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.ControlWindows = x), value);
            }
            else if (name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Description = x), value);
            }
        }

        #endregion
    }
}
