/*
 * Exports a FirmwareDto. Descriptive fields and each supported bootloader version become
 * parameters, and the supported controllers become inner types through DataExportSuppContollerIds.
 * The base class's GetEntityNode then builds the node. GetFdFileName returns the entity's
 * FdFileName, or null when Entity is not a FirmwareDto.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportFirmwareDto : DataExportControllerIdDto
    {
        public ExportFirmwareDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Firmware;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            FirmwareDto firmware = Entity as FirmwareDto;

            EntityParameters.Clear();
            
            if (firmware == null)
                return null;

            if (firmware.Name != null)
                EntityParameters.Add(new Parameter("Name", firmware.Name));
            EntityParameters.Add(new Parameter("FdDateCreated", firmware.FdDateCreated.ToString("O")));
            if (firmware.FdFileName != null)
                EntityParameters.Add(new Parameter("FdFileName", firmware.FdFileName));
            if (firmware.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", firmware.DtoFdDataVersion.ToString()));
            if (firmware.Archive != null)
                EntityParameters.Add(new Parameter("Archive", firmware.Archive));
            if (firmware.Description != null)
                EntityParameters.Add(new Parameter("Description", firmware.Description));

            // Each version is written with Version.ToString, so version 1.2.3 becomes "1.2.3",
            // with one SupportedBootloaders entry per element.
            if (firmware.SupportedBootloaders != null)
            {
                foreach (System.Version supportedBootLoader in firmware.SupportedBootloaders)
                {
                    EntityParameters.Add(new Parameter("SupportedBootloaders", supportedBootLoader.ToString()));
                }
            }

            // The helper turns firmware.SuppControllers into inner types tagged "SuppControllers"
            // and appends them after any already in EntityInnerTypes.
            EntityInnerTypes.AddRange(DataExportSuppContollerIds.GetInnerTypesForSuppControllers(firmware.SuppControllers, "SuppControllers"));

            return base.GetEntityNode(addSensitiveInfo);
        }

        /// <summary>
        /// Returns null rather than throwing when Entity is missing or is not a FirmwareDto.
        /// </summary>
        internal override string GetFdFileName()
        {
            FirmwareDto imageDto = Entity as FirmwareDto;
            return imageDto == null ? null : imageDto.FdFileName;
        }


    }
}
