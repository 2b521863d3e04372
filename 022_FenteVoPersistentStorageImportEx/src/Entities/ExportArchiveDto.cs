/*
 * Exports an archive as an item node. GetEntityNode resets the parameter and inner type lists,
 * then adds the archive's own fields and one inner type per connected module. It then hands over
 * to DataExportControllerIdDto, which appends the controller id parameters and builds the node.
 * The decoded password is written only when sensitive info is requested.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportArchiveDto : DataExportControllerIdDto
    {
        public ExportArchiveDto(PsClient psClient, Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Archive;
        }


        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {

            var item = (Entity as ArchiveDto);
            // Clearing first keeps repeated calls from piling up parameters left by earlier
            // exports.
            EntityParameters.Clear();
            EntityInnerTypes.Clear();

            if (item == null)
            {
                // Returns null before anything is added, leaving both lists empty.
                return null;
            }
            // Null text fields are left out rather than written as empty values.
            if (item.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", item.Name));
            }
            // PasswordDecode stays out of the file unless the caller asks for sensitive info.
            if (addSensitiveInfo && item.PasswordDecode != null)
            {
                EntityParameters.Add(new Parameter("PasswordDecode", item.PasswordDecode));
            }
            if (item.SerialNumber != null)
            {
                EntityParameters.Add(new Parameter("SerialNumber", item.SerialNumber));
            }
            if (item.IdString != null)
            {
                EntityParameters.Add(new Parameter("IdString", item.IdString));
            }
            if (item.HwVersionIdChipVersion != null)
            {
                EntityParameters.Add(new Parameter("HwVersionIdChipVersion", item.HwVersionIdChipVersion.ToString()));
            }
            if (item.HwNameIdChip != null)
            {
                EntityParameters.Add(new Parameter("HwNameIdChip", item.HwNameIdChip));
            }
            if (item.AppCreated != null)
            {
                EntityParameters.Add(new Parameter("AppCreated", item.AppCreated));
            }

            if (item.AppModified != null)
            {
                EntityParameters.Add(new Parameter("AppModified", item.AppModified));
            }
            if (item.HwSerialNumberIdChip != null)
            {
                EntityParameters.Add(new Parameter("HwSerialNumberIdChip", item.HwSerialNumberIdChip));
            }

            if (item.HwProperties != null)
            {
                // The bytes are turned into text as Latin-1, which the import reads back byte for
                // byte.
                EntityParameters.Add(new Parameter("HwProperties", Validation.BinaryEncoding.GetString(item.HwProperties)));
            }
            if (item.HwFeatures != null)
            {
                EntityParameters.Add(new Parameter("HwFeatures", Validation.BinaryEncoding.GetString(item.HwFeatures)));
            }

            // GetHashCode turns BuildType into a number rather than its name.
            EntityParameters.Add(new Parameter("BuildType", item.BuildType.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("ConfigurationFormat", item.ConfigurationFormat.ToString()));
            EntityParameters.Add(new Parameter("ConfigurationTerminalFormat", item.ConfigurationTerminalFormat.ToString()));
            // The round-trip "O" format keeps the full date, time and kind information, so the
            // value can be parsed back exactly.
            EntityParameters.Add(new Parameter("FdDateCreated", item.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", item.FdDateModified.ToString("O")));

            // Inner types must be added before the base call, which creates the node from both
            // lists.
            AddConnectedModulesToInnerTypes(item.ConnectedModules);

            // The base also returns null if the entity is not a ControllerIdDto.
            return base.GetEntityNode(addSensitiveInfo);
        }

        /// <summary>
        /// Adds one ArchiveConnectedModule inner type per module; a null list adds none.
        /// </summary>
        private void AddConnectedModulesToInnerTypes(List<ArchiveConnectedModule> connectedModules)
        {
            if (connectedModules == null)
            {
                return;
            }
            foreach (var connectedModule in connectedModules)
            {
                var innerType = new InnerType("ArchiveConnectedModule");

                // Index and Address are always written; Type, SwVersion and HwVersion are written
                // only when not null.
                innerType.AddParameter("Index", connectedModule.Index.ToString());
                if (connectedModule.Type != null)
                {
                    innerType.AddParameter("Type", connectedModule.Type);
                }
                if (connectedModule.SwVersion != null)
                {
                    innerType.AddParameter("SwVersion", connectedModule.SwVersion.ToString());
                }
                if (connectedModule.HwVersion != null)
                {
                    innerType.AddParameter("HwVersion", connectedModule.HwVersion.ToString());
                }

                innerType.AddParameter("Address", connectedModule.Address.ToString());

                // An inner type without parameters is not added.
                if (innerType.Parameters.Count > 0)
                {
                    EntityInnerTypes.Add(innerType);
                }

            }
        }
    }

}
