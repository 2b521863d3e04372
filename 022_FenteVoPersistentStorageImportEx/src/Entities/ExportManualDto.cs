/*
 * Exports a manual entity: its descriptive fields become parameters, and the base class
 * DataExportSuppContollerIds finishes the node. The manual's file on disk serves as its field
 * data. Its name is taken from FdFileSystemPath, and SaveSpecialFdHere copies the file into the
 * export folder.
 */
using System;
using System.IO;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportManualDto : DataExportSuppContollerIds
    {
        /// <summary>
        /// Returns true, so AddParameters writes a FieldData reference whenever field data is
        /// requested, even if storage returned none.
        /// </summary>
        internal override bool HasSpecialData
        {
            get
            {
                return true;
            }
        }

        public ExportManualDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Manual;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as ManualDto;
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
            if (dto.FdFileName != null)
            {
                EntityParameters.Add(new Parameter("FdFileName", dto.FdFileName));
            }
            if (dto.Section != null)
            {
                EntityParameters.Add(new Parameter("Section", dto.Section));
            }
            EntityParameters.Add(new Parameter("FdDateCreated", dto.FdDateCreated.ToString("O")));
            if (dto.DtoFdDataVersion != null)
            {
                EntityParameters.Add(new Parameter("DtoFdDataVersion", dto.DtoFdDataVersion.ToString()));
            }
            // ManualType is written as its integer value, while ApplicationType and FdLanguageLcid
            // go through ToString.
            EntityParameters.Add(new Parameter("ManualType", ((int)dto.ManualType).ToString()));
            EntityParameters.Add(new Parameter("ApplicationType", dto.ApplicationType.ToString()));
            EntityParameters.Add(new Parameter("FdLanguageLcid", dto.FdLanguageLcid.ToString()));

            return base.GetEntityNode(addSensitiveInfo);
        }

        /// <summary>
        /// Only the file-name part of the stored path is used, so C:\manuals\guide.pdf gives
        /// guide.pdf, which GetFieldDataName then returns.
        /// </summary>
        internal override string GetFdFileName()
        {
            var dto = Entity as ManualDto;
            return dto == null ? null : Path.GetFileName(dto.FdFileSystemPath);
        }

        /// <summary>
        /// Copies the manual file to path joined with its file name through
        /// ImportUtils.RemoveDirAndCopy. Returns false when the entity is not a ManualDto.
        /// </summary>
        internal override bool SaveSpecialFdHere(string path)
        {
            var dto = Entity as ManualDto;
            return dto != null && ImportUtils.RemoveDirAndCopy(dto.FdFileSystemPath, Path.Combine(path, GetFdFileName()));
        }
        #endregion
    }
}
