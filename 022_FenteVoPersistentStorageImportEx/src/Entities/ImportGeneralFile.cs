/*
 * Builds GeneralFileDto items of the GeneralFile object type from name/value pairs, on the
 * ImportItemDto base. SetValue recognises a fixed set of names case-insensitively and stores each
 * through plain Validation.SetValue. An unknown name leaves the item unchanged, as there is no
 * fallback to base.SetValue. No duplicate lookup, version comparison or post-import step is
 * overridden, so the base behaviour applies.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportGeneralFile : ImportItemDto
    {
        public ImportGeneralFile(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new GeneralFileDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.GeneralFile;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (GeneralFileDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
                return;
            }
            if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdFileName = x, value);
                return;
            }
            if (name.Equals("FileGroup", StringComparison.InvariantCultureIgnoreCase))
            {
                // FileGroup goes through the same plain SetValue path as the name fields, with no
                // bounds given.
                Validation.SetValue(x => item.FileGroup = x, value);
                return;
            }
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateModified = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                // Last branch; a name reaching past it has no effect on the item.
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
        }
    }
}
