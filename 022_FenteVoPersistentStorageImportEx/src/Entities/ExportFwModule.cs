/*
 * Turns a firmware-module record into an XML entity node for export. Identification and both dates
 * are always written. HwVersion, Name, Description and the data version are written only when not
 * null. Each supported bootloader becomes its own parameter.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportFwModule : ExportItemDto
    {
        public ExportFwModule(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.FwModule;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            // A direct cast throws InvalidCastException if Entity holds another DTO type.
            var t = (FwModuleDto)Entity;

            EntityParameters.Clear();
            // Identification is written unconditionally through ToString.
            EntityParameters.Add(new Parameter("Identification", t.Identification.ToString()));
            if (t.HwVersion != null)
            {
                EntityParameters.Add(new Parameter("HwVersion", t.HwVersion.ToString()));
            }
            if (t.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", t.Name));
            }
            if (t.Description != null)
            {
                EntityParameters.Add(new Parameter("Description", t.Description));
            }

            EntityParameters.Add(new Parameter("FdDateCreated", t.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", t.FdDateModified.ToString("O")));
            if (t.DtoFdDataVersion != null)
            {
                EntityParameters.Add(new Parameter("DtoFdDataVersion", t.DtoFdDataVersion.ToString()));
            }

            // Repeated parameters share the name "SupportedBootloaders". For example, two entries
            // give two parameters with that name, in the collection's enumeration order. A null
            // collection adds none.
            if (t.SupportedBootloaders != null)
            {
                foreach (var supportedBootloader in t.SupportedBootloaders)
                {
                    EntityParameters.Add(new Parameter("SupportedBootloaders", supportedBootloader.ToString()));
                }
            }

            // The node is keyed by the item type name and InnerId.
            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
    }
}
