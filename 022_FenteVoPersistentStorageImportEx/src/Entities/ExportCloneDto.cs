/*
 * Exports a CloneDto. Scalar fields go into EntityParameters, and each display in its Displays
 * list becomes a separate "Displays" inner type in EntityInnerTypes. Both lists are cleared at the
 * start of every call, and the node is built by the base class's GetEntityNode from what was
 * gathered here. A null entity, or one that is not a CloneDto, returns null without reaching the
 * base.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportCloneDto : DataExportControllerIdDto
    {
        public ExportCloneDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Clone;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            CloneDto clone = Entity as CloneDto;

            EntityParameters.Clear();
            EntityInnerTypes.Clear();

            if (clone == null)
                return null;

            if (clone.Name != null)
                EntityParameters.Add(new Parameter("Name", clone.Name));
            if (clone.Description != null)
                EntityParameters.Add(new Parameter("Description", clone.Description));
            if (clone.ArchiveName != null)
                EntityParameters.Add(new Parameter("ArchiveName", clone.ArchiveName));
            // HasFwModule is a value field, so it is always written, as its ToString text.
            EntityParameters.Add(new Parameter("HasFwModule", clone.HasFwModule.ToString()));
            EntityParameters.Add(new Parameter("FdDateCreated", clone.FdDateCreated.ToString("O")));

            // Inner types are gathered after the flat parameters and before delegating, so both
            // lists are filled when the base GetEntityNode is called.
            AddDisplaysToInnerTypes(clone.Displays);

            return base.GetEntityNode(addSensitiveInfo);
        }

        /// <summary>
        /// A null list and null entries are skipped. Every other display adds one inner type, so a
        /// list of two displays and one null gives two "Displays" entries.
        /// </summary>
        private void AddDisplaysToInnerTypes(List<CloneDisplay> displays)
        {
            if (displays == null)
                return;

            foreach(CloneDisplay display in displays)
            {
                if (display != null)
                {
                    InnerType inner = new InnerType("Displays");
                    inner.AddParameter("Address", display.Address.ToString());
                    if (display.FwFileName != null)
                        inner.AddParameter("FwFileName", display.FwFileName);
                    if (display.FirmwareVersion != null)
                        inner.AddParameter("FirmwareVersion", display.FirmwareVersion.ToString());
                    if (display.FontFileName != null)
                        inner.AddParameter("FontFileName", display.FontFileName);
                    inner.AddParameter("FontCodePage", display.FontCodePage.ToString());
                    if (display.FontVersion != null)
                        inner.AddParameter("FontVersion", display.FontVersion.ToString());
                    // DisplayType is written as the number from GetHashCode, not as the enum name.
                    inner.AddParameter("DisplayType", display.DisplayType.GetHashCode().ToString());

                    if (inner.Parameters.Count > 0)
                        EntityInnerTypes.Add(inner);
                }
            }

        }
    }
}
