/*
 * Turns a font record into an XML entity node for export. It writes the file name, format and
 * optional data version as parameters and adds the font size as an inner type.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportFont : ExportItemDto
    {
        public ExportFont(PsClient psClient, Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Font;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var t = Entity as FontDto;
            // When Entity is not a FontDto the method returns null and leaves both lists as they
            // were.
            if (t != null)
            {
                EntityParameters.Clear();
                // FdFileName is added without a null check, unlike the optional version below.
                EntityParameters.Add(new Parameter("FdFileName", t.FdFileName));
                EntityParameters.Add(new Parameter("FontFormat", t.FontFormat.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                if (t.DtoFdDataVersion != null)
                    EntityParameters.Add(new Parameter("DtoFdDataVersion", t.DtoFdDataVersion.ToString()));

                // The font size goes to EntityInnerTypes under the name "Size" rather than being
                // flattened into parameters.
                ObjectsLoaderWriterHelper.AddBaseResolutionToInnerTypes(t.Size, EntityInnerTypes, "Size");

                return CreateItemNode(GetItemType().ToString(), InnerId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return null;
        }
    }
}
