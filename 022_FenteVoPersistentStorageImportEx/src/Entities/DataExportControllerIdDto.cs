/*
 * Builds the export XML node for a ControllerIdDto. It adds the controller and application fields
 * as parameters, then creates the item node from the entity's type and inner id.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;


namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal abstract class DataExportControllerIdDto : ExportItemDto
    {
        protected DataExportControllerIdDto(PsClient psClient, Guid itemId) : base(psClient, itemId)
        {
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {

            var item = (Entity as ControllerIdDto);
            // An entity of another type yields no node at all.
            if (item == null)
            {
                return null;
            }

            // Parameters are appended, not reset; ExportArchiveDto clears the list before adding
            // its own and calling this method.
            EntityParameters.Add(new Parameter("ControllerType", item.ControllerType.ToString()));
            EntityParameters.Add(new Parameter("ApplicationType", item.ApplicationType.ToString()));
            EntityParameters.Add(new Parameter("ApplicationBranch", item.ApplicationBranch.ToString()));
            // A null ApplicationVersion is left out, so no ApplicationVersion parameter reaches
            // the import.
            if (item.ApplicationVersion != null)
            {
                EntityParameters.Add(new Parameter("ApplicationVersion", item.ApplicationVersion.ToString()));
            }

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
    }
}
