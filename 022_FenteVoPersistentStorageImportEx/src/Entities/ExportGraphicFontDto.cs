/*
 * Exports a GraphicFontDto as an item node. Code pages and supported displays become repeated
 * parameters, one per element, followed by the date, the versions and the font size.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportGraphicFontDto : ExportItemDto
    {
        public ExportGraphicFontDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.GraphicFont;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            GraphicFontDto fontDto = Entity as GraphicFontDto;

            EntityParameters.Clear();

            // Returns null, with the parameter list emptied, when Entity is not a GraphicFontDto.
            if (fontDto == null)
                return null;

            // A font covering code pages 1250 and 1252 yields two CodePages entries; a null list
            // yields none.
            if (fontDto.CodePages != null)
            {
                foreach (int code in fontDto.CodePages)
                {
                    EntityParameters.Add(new Parameter("CodePages", code.ToString()));
                }
            }
            if (fontDto.SuppDisplays != null)
            {
                foreach (int supp in fontDto.SuppDisplays)
                {
                    EntityParameters.Add(new Parameter("SuppDisplays", supp.ToString()));
                }
            }
            EntityParameters.Add(new Parameter("FdDateCreated", fontDto.FdDateCreated.ToString("O")));
            if (fontDto.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", fontDto.DtoFdDataVersion.ToString()));
            if (fontDto.FormatVersion != null)
                EntityParameters.Add(new Parameter("FormatVersion", fontDto.FormatVersion.ToString()));
            // FontSize is written on every call as its ToString text.
            EntityParameters.Add(new Parameter("FontSize", fontDto.FontSize.ToString()));

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }
    }
}
