/*
 * Turns an HMI project entity into the Entity XML node used by export, as flat Parameter entries
 * plus nested InnerType trees. GetEntityNode fills the parameter list from the project's fields.
 * It then gives the controller mapping table freshly generated ids, writes the original controller
 * group as a recursive ControllerGroup inner type, and writes the mapping table. Each controller
 * inside the group is wrapped in an ExportControllerDto so it reuses the shared structure-building
 * code, with its parents removed and its own Guid added under Item. Each call that finds an HMI
 * project replaces the entity's mapping table as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using FenteVo.Files.EngineControlUnit;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;
using log4net;
using log4net.Appender;
using System.Globalization;
using FenteVo.GlobalShared;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportHmiProjectDto : ExportItemDto
    {
        public ExportHmiProjectDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.HmiProject;
        }

        /// <summary>
        /// Both lists are cleared first so a repeated call rebuilds the node instead of appending
        /// to the previous one. A missing or non-HMI entity yields null.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as HmiProjectDto;
            EntityParameters.Clear();
            EntityInnerTypes.Clear();
            if (dto == null)
            {
                return null;
            }

            if (dto.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", dto.Name));
            }
            EntityParameters.Add(new Parameter("TouchMode", dto.TouchMode.ToString()));
            EntityParameters.Add(new Parameter("FullscreenProtected", dto.FullscreenProtected.ToString()));
            // The "O" round-trip format keeps fractional seconds and the date kind or offset, so
            // the value can be parsed back exactly.
            EntityParameters.Add(new Parameter("FdDateCreated", dto.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", dto.FdDateModified.ToString("O")));
            if (dto.Preview != null)
            {
                // Preview bytes are turned into text as Latin-1, which the import reads back byte
                // for byte.
                EntityParameters.Add(new Parameter("Preview", Validation.BinaryEncoding.GetString(dto.Preview)));
            }

            if (dto.DtoFdDataVersion != null)
            {
                EntityParameters.Add(new Parameter("DtoFdDataVersion", dto.DtoFdDataVersion.ToString()));
            }

            EntityParameters.Add(new Parameter("Automatic", dto.Automatic.ToString()));
            EntityParameters.Add(new Parameter("IsAutoRun", dto.IsAutoRun.ToString()));
            EntityParameters.Add(new Parameter("ControlWindows", dto.ControlWindows.ToString()));
            if (dto.Description != null)
            {
                EntityParameters.Add(new Parameter("Description", dto.Description));
            }            
            EntityParameters.Add(new Parameter("AutomaticTemplateIdGuid", dto.AutomaticTemplateIdGuid.ToString()));
            ObjectsLoaderWriterHelper.AddBaseResolutionToInnerTypes(dto.BaseResolution, EntityInnerTypes, "BaseResolution");

            // Order matters: PrepareControllerGroup swaps the table's first ids for new ones
            // before ExportMappingTable writes it, so the exported table carries the new ids.
            PrepareControllerGroup();
            ExportOriginalControllerGroup();
            ObjectsLoaderWriterHelper.ExportMappingTable(dto.ControllerMappingTable, EntityInnerTypes);

            // InnerId is formatted with the invariant culture and becomes the id attribute of the
            // Entity element. CreateItemNode also adds the Item inner type and the notes.
            return CreateItemNode(GetItemType().ToString(), InnerId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gives each mapping a new first Guid, keeps the second, and passes the old-to-new map to
        /// ControllerGroupHelper.ActualizeControllerGroup. For example, pairs (A, X) and (B, Y)
        /// become (A', X) and (B', Y), with A→A' and B→B' in the map. A repeated first id makes
        /// Dictionary.Add throw ArgumentException. The new table replaces the entity's own, so
        /// every call issues fresh ids again.
        /// </summary>
        private void PrepareControllerGroup()
        {
            //  we need new ids in skeleton controllers
            var replacedIds = new Dictionary<Guid, Guid>();
            var newMappingTable = new List<Tuple<Guid, Guid>>();
            var dto = Entity as HmiProjectDto;
            if (dto == null)
            {
                return;
            }

            foreach (var d in dto.ControllerMappingTable)
            {
                var newId = Guid.NewGuid();
                replacedIds.Add(d.Item1, newId);
                newMappingTable.Add(new Tuple<Guid, Guid>(newId, d.Item2));
            }
            ControllerGroupHelper.ActualizeControllerGroup(dto, PSClient, null, replacedIds);

            dto.ControllerMappingTable = newMappingTable;
        }

        /// <summary>
        /// Nothing is added when the project has no original controller group. Otherwise the group
        /// tree goes in under the name ControllerGroup.
        /// </summary>
        private void ExportOriginalControllerGroup()
        {
            var dto = Entity as HmiProjectDto;
            if (dto == null || dto.OriginalControllerGroup == null)
            {
                return;
            }

            EntityInnerTypes.Add(ExportControllerGroup(dto.OriginalControllerGroup, "ControllerGroup"));
        }

        /// <summary>
        /// Builds one InnerType per group recursively. The top call uses the given name, and nested
        /// groups fall back to Groups. Controllers are appended first, then child groups.
        /// </summary>
        private InnerType ExportControllerGroup(ControllerGroup structure, string innerTypeName = null)
        {
            InnerType resultInnerType = new InnerType(innerTypeName ?? "Groups");
            resultInnerType.AddParameter("Name", structure.Name);

            if (structure.Controllers != null && structure.Controllers.Count > 0)
            {
                foreach (var child in structure.Controllers)
                {
                    InnerType innerType = TransformControllerIntoInnerType(child);
                    if (innerType != null)
                    {
                        // Controllers that produced neither parameters nor inner types, such as
                        // null entries, are dropped rather than written as empty Controllers
                        // elements.
                        if (innerType.Parameters.Count > 0 || innerType.InnerTypes.Count > 0)
                        {
                            resultInnerType.AddInnerType(innerType);
                        }
                    }
                }
            }

            if (structure.Groups != null && structure.Groups.Count > 0)
            {
                foreach (ControllerGroup childGroup in structure.Groups)
                {
                    resultInnerType.AddInnerType(ExportControllerGroup(childGroup));
                }
            }

            return resultInnerType;
        }

        /// <summary>
        /// Returns an empty Controllers head for a null controller, which ExportControllerGroup
        /// then skips.
        /// </summary>
        private InnerType TransformControllerIntoInnerType(ControllerDto controller)
        {
            InnerType head = new InnerType("Controllers");
            if (controller == null)
            {
                return head;
            }

            ExportControllerDto wrapper = new ExportControllerDto(controller);
            if (wrapper.ParentsIds != null)
            {
                // Don't export parents for the controllers from controller group
                wrapper.ParentsIds.Clear();
            }

            List<Parameter> parameters;
            List<InnerType> innerItem;
            // GetPreparedStructure hands back the wrapper's own lists, so head shares them and the
            // Id added below lands in that same structure.
            wrapper.GetPreparedStructure(out parameters, out innerItem);
            if (parameters != null && parameters.Count > 0)
            {
                head.Parameters = parameters;
            }

            if (innerItem != null && innerItem.Count > 0)
            {
                // The Item inner type is reused if the wrapper produced one; otherwise it is
                // created so the Id has a place to go.
                InnerType item = innerItem.Find(t => t.Name == "Item");
                if (item == null)
                {
                    item = new InnerType("Item");
                    innerItem.Add(item);
                }
                // "D" formats the Guid as 32 hex digits in hyphen-separated groups.
                item.Parameters.Add(new Parameter("Id", controller.Id.ToString("D", CultureInfo.InvariantCulture)));

                head.AddInnerType(innerItem);
            }

            return head;
        }
        #endregion
    }
}
