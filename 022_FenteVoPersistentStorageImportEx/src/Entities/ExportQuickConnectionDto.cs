/*
 * Exports a quick connection entity as an Entity node holding its history settings, modification
 * date and name.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportQuickConnectionDto : ExportItemDto
    {
        public ExportQuickConnectionDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.QuickConnection;
        }

        /// <summary>
        /// Only parameters are cleared, so an Item inner type from an earlier call is reused. A
        /// null or wrong-typed entity gives null.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as QuickConnectionDto;
            EntityParameters.Clear();
            if (dto == null)
            {
                return null;
            }

            // Both history values are written as the numbers returned by GetHashCode, not through
            // ToString.
            EntityParameters.Add(new Parameter("HistoryTypeRead", dto.HistoryTypeRead.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("HistoryEnable", dto.HistoryEnable.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("FdDateModified", dto.FdDateModified.ToString("O")));
            if (dto.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", dto.Name));
            }
            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
        #endregion
    }
}
