/*
 * Turns an AstArchiveDto entity into an XML item node. Its fields are flattened into name/value
 * parameters, which CreateItemNode then turns into the node together with the item type name and
 * InnerId.
 */
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportAstArchiveDto : ExportItemDto
    {
        public ExportAstArchiveDto(PsClient psClient, System.Guid itemId) :  base (psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.AstArchive;
        }

        /// <summary>
        /// Entity is read with as, so a missing entity or one of another DTO type returns null. The
        /// parameter list is cleared before that check, so nothing from an earlier call is left in
        /// it.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            AstArchiveDto archiveDto = Entity as AstArchiveDto;

            EntityParameters.Clear();
            if (archiveDto == null)
                return null;

            if (archiveDto.Name != null)
                EntityParameters.Add(new Parameter("Name", archiveDto.Name));
            // Each archive id becomes its own repeated Archives parameter, so three ids give three
            // entries in list order.
            foreach (System.Guid id in archiveDto.Archives)
            {
                EntityParameters.Add(new Parameter("Archives", id.ToString()));
            }

            if (archiveDto.AstVersion != null)
            {
                EntityParameters.Add(new Parameter("AstVersion", archiveDto.AstVersion.ToString()));
            }
            // Dates use the round-trip "O" format, which keeps fractional seconds and the date's
            // kind or offset.
            EntityParameters.Add(new Parameter("FdDateCreated", archiveDto.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", archiveDto.FdDateModified.ToString("O")));

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }
    }
}
