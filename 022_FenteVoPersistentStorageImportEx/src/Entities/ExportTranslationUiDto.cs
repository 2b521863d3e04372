/*
 * Exports a UI translation entity with its target application type, language id and data version.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportTranslationUiDto : ExportItemDto
    {
        public ExportTranslationUiDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.TranslationUi;
        }

        /// <summary>
        /// Only parameters are cleared. A null or wrong-typed entity gives null.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as TranslationUiDto;
            EntityParameters.Clear();
            if (dto == null)
            {
                return null;
            }

            // Both values are written as the numbers GetHashCode returns, not through ToString.
            EntityParameters.Add(new Parameter("TargetAppType", dto.TargetAppType.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("FdLanguageLcid", dto.FdLanguageLcid.GetHashCode().ToString()));           
            if (dto.DtoFdDataVersion != null)
            {
                EntityParameters.Add(new Parameter("DtoFdDataVersion", dto.DtoFdDataVersion.ToString()));
            }

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
        #endregion
    }
}
