/*
 * Exports an image entity as an Entity XML node: name, file name and description when present, the
 * image type as its integer value, and the creation date in round-trip form. The image's
 * FdFileName also serves as the field-data file name, so the FieldData parameter points at InnerId
 * plus that name.
 */
using System;
using System.Drawing;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportImageDto : ExportItemDto
    {
        public ExportImageDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Image;
        }

        /// <summary>
        /// Only the parameter list is cleared. An Item inner type left from an earlier call is
        /// kept, because CreateParentsInnerType then skips adding another.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as ImageDto;
            EntityParameters.Clear();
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
            if (dto.Description != null)
            {
                EntityParameters.Add(new Parameter("Description", dto.Description));
            }           
            // The enum is cast to int so its numeric value, not its name, is written.
            EntityParameters.Add(new Parameter("ImageType", ((int)dto.ImageType).ToString()));
            EntityParameters.Add(new Parameter("FdDateCreated", dto.FdDateCreated.ToString("O")));

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }

        /// <summary>
        /// This name feeds GetFieldDataName, so the image file keeps its own name in the export
        /// instead of a generated Guid.
        /// </summary>
        internal override string GetFdFileName()
        {
            var dto = Entity as ImageDto;
            return dto == null ? null : dto.FdFileName;
        }
        #endregion
    }
}
