/*
 * Imports a font entry into a new FontDto. The file name, format and data version come from
 * parameters, and the size comes from a Size inner node.
 */
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    /// <summary>
    /// definition of Font
    /// </summary>
    internal class ImportFont : ImportItemDto
    {
        public ImportFont(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        /// <summary>
        /// Supplies the empty item that the parameters are written into.
        /// </summary>
        protected override ItemDto CreateDefaultItem()
        {
            return new FontDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Font;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (FontDto)inputItem;
            if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.FdFileName = x; }, value);
            }
            else if (name.Equals("FontFormat", StringComparison.InvariantCultureIgnoreCase))
            {
                // The bounds are those of a byte, matching the cast that stores the value in
                // FontFormat.
                Validation.SetValue(x => { item.FontFormat = (byte)x; }, value, byte.MaxValue, byte.MinValue);
            }
            else if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.DtoFdDataVersion = x; }, value);
            }
        }

        protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
        {
            // Inner types other than Size are ignored.
            if (type.Equals("Size", StringComparison.InvariantCultureIgnoreCase))
            {
                // The pattern match skips an item that is not a font instead of throwing.
                if (inputItem is FontDto model)
                {
                    // The whole Size node is passed on, and its result replaces any earlier size.
                    model.Size = ObjectsLoaderWriterHelper.LoadResolution(node);
                }
            }
        }
    }
}
