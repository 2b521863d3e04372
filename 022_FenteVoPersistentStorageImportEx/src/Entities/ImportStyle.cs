/*
 * Supplies the Style-specific parts of an ImportItemDto. CreateDefaultItem returns a new StyleDto,
 * GetItemType reports CoreObjectType.Style, and SetValue converts one named text value and stores
 * it on that DTO. Name, FdDateCreated, FdDateModified, Preview and DtoFdDataVersion are the only
 * names it recognises.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportStyle : ImportItemDto
    {
        public ImportStyle(PsClient client, XmlFileConsts.TransformIds transform) : base(client, transform)
        {

        }

        protected override ItemDto CreateDefaultItem()
        {
            return new StyleDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Style;
        }

        /// <summary>
        /// Names compare case-insensitively, and only the first matching branch runs. Unrecognised
        /// names, and values that Validation cannot parse, leave the DTO untouched because the bool
        /// each Validation call returns is not checked.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            StyleDto item = (StyleDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (string x)
                {
                    item.Name = x;
                }, value);
                return;
            }
            // DateTime.TryParse uses the current culture, so a day/month string such as "03/04"
            // can be read in either order depending on the machine running the import.
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (DateTime x)
                {
                    item.FdDateCreated = x;
                }, value);
                return;
            }
            if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (DateTime x)
                {
                    item.FdDateModified = x;
                }, value);
                return;
            }
            // Preview is stored as the Latin-1 bytes of the text itself, not decoded from Base64,
            // so characters above 255 become '?'.
            if (name.Equals("Preview", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (byte[] x)
                {
                    item.Preview = x;
                }, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (Version x)
                {
                    item.DtoFdDataVersion = x;
                }, value);
                return;
            }
        }
    }
}
