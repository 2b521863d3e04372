/*
 * Turns a firmware-extras record into an XML entity node for export. Optional strings are written
 * only when set. ExtraType and both dates are always written, and the node is then built from the
 * item type name and InnerId.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportFwExtras : ExportItemDto
    {
        public ExportFwExtras(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.FwExtras;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            // A direct cast throws InvalidCastException when Entity is another type. If Entity is
            // null, the first property access throws.
            var t = (FwExtrasDto)Entity;
            
            EntityParameters.Clear();
            // Each null string is skipped, so the exported node carries only the fields that have
            // values.
            if (t.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", t.Name));
            }
            if (t.Description != null)
            {
                EntityParameters.Add(new Parameter("Description", t.Description));
            }
            if (t.FdFileName != null)
            {
                EntityParameters.Add(new Parameter("FdFileName", t.FdFileName));
            }
            if (t.KeyName != null)
            {
                EntityParameters.Add(new Parameter("KeyName", t.KeyName));
            }

            // The enum is written by its ToString form.
            EntityParameters.Add(new Parameter("ExtraType", t.ExtraType.ToString()));
            // Both dates use the "O" round-trip format.
            EntityParameters.Add(new Parameter("FdDateCreated", t.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", t.FdDateModified.ToString("O")));

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
    }
}
