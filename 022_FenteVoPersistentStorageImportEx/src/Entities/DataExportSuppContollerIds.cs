/*
 * Exports a SuppControllerIdsDto as an item node with one SuppControllerId inner type per
 * supported controller. The inner types carry the same parameter names that
 * DataSuppControllerIds.LoadSuppController reads on import, so the two must change together.
 */
using System;
using System.Collections.Generic;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal abstract class DataExportSuppContollerIds : ExportItemDto
    {
        protected DataExportSuppContollerIds(PsClient psClient, Guid itemId) : base(psClient, itemId)
        {
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {

            var item = (Entity as SuppControllerIdsDto);
            // Unlike the controller id export, an entity of the wrong type still produces a node,
            // only without inner types.
            if (item != null)
            {
                EntityInnerTypes.AddRange(GetInnerTypesForSuppControllers(item.SuppControllerIds, "SuppControllerId"));
            }

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }

        /// <summary>
        /// Static, and takes the inner type name as an argument; a null list gives an empty result
        /// rather than an error.
        /// </summary>
        internal static List<InnerType> GetInnerTypesForSuppControllers(List<SuppControllerId> suppControllers, string innerTypeName)
        {
            var innerTypes = new List<InnerType>();
            if (suppControllers == null)
            {
                return innerTypes;
            }
            // Each controller gives one inner type. For example, a controller whose
            // ApplicationVersion is null gives seven parameters: the three ids and the four
            // validation flags.
            foreach (var suppController in suppControllers)
            {
                var innerType = new InnerType(innerTypeName);

                innerType.AddParameter("ControllerType", suppController.ControllerType.ToString());
                innerType.AddParameter("ApplicationType", suppController.ApplicationType.ToString());
                innerType.AddParameter("ApplicationBranch", suppController.ApplicationBranch.ToString());
                if (suppController.ApplicationVersion != null)
                {
                    innerType.AddParameter("ApplicationVersion", suppController.ApplicationVersion.ToString());
                }

                // The four validation flags are written for every controller, whatever their
                // value.
                innerType.AddParameter("ControllerTypeValidation", suppController.ControllerTypeValidation.ToString());
                innerType.AddParameter("ApplicationTypeValidation", suppController.ApplicationTypeValidation.ToString());
                innerType.AddParameter("ApplicationBranchValidation", suppController.ApplicationBranchValidation.ToString());
                innerType.AddParameter("ApplicationVersionValidation", suppController.ApplicationVersionValidation.ToString());

                innerTypes.Add(innerType);

            }

            return innerTypes;
        }


    }
}
