/*
 * Exports a style entity as an Entity node. Its name, its creation and modification dates in
 * round-trip form, the preview bytes as text and the data version when present become parameters.
 * The base CreateItemNode then adds the Item inner type and the notes.
 */
using System;
using System.Text;
using System.Xml;
using FenteVo.Files.EngineControlUnit;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;
using log4net;
using log4net.Appender;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportStyleDto : ExportItemDto
    {
        public ExportStyleDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Style;
        }

        /// <summary>
        /// A null or non-style entity gives null. Inner types are not cleared, so an Item built by
        /// an earlier call is kept.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as StyleDto;
            EntityParameters.Clear();
            if (dto == null)
            {
                return null;
            }

            if (dto.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", dto.Name));
            }
            EntityParameters.Add(new Parameter("FdDateCreated", dto.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", dto.FdDateModified.ToString("O")));
            if (dto.Preview != null)
            {
                // The preview is decoded as Latin-1, as in the other exporters.
                EntityParameters.Add(new Parameter("Preview", Validation.BinaryEncoding.GetString(dto.Preview)));
            }

            if (dto.DtoFdDataVersion != null)
            {
                EntityParameters.Add(new Parameter("DtoFdDataVersion", dto.DtoFdDataVersion.ToString()));
            }

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
        #endregion
    }
}
