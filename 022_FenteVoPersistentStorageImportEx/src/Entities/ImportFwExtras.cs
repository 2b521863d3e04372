/*
 * Imports a firmware extras entry into a new FwExtrasDto from named parameters. Each name is
 * matched ignoring case and passed to Validation. The overload used depends on the type of the
 * field it sets: text, enum or date. Names outside the list are ignored.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    /// <summary>
    /// definition FW extras
    /// </summary>
    internal class ImportFwExtras : ImportItemDto
    {
        public ImportFwExtras(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        /// <summary>
        /// Each import starts from a new, empty FwExtrasDto.
        /// </summary>
        protected override ItemDto CreateDefaultItem()
        {
            return new FwExtrasDto();
        }

        /// <summary>
        /// Tells the base which core object type this import produces.
        /// </summary>
        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.FwExtras;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            // Throws if the item is not an FwExtrasDto.
            var item = (FwExtrasDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.Name = x; }, value);
            }
            else if (name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.Description = x; }, value);
            }
            else if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.FdFileName = x; }, value);
            }
            else if (name.Equals("KeyName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.KeyName = x; }, value);
            }
            else if (name.Equals("ExtraType", StringComparison.InvariantCultureIgnoreCase))
            {
                // ExtraType goes through SetEnum, so its text is parsed as an ExtraType enum
                // value.
                Validation.SetEnum<ExtraType>(x => { item.ExtraType = x; }, value);
            }
            else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                // No bounds are passed for the two dates, unlike the numeric fields of other
                // imports.
                Validation.SetValue(x => { item.FdDateCreated = x; }, value);
            }
            else if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.FdDateModified = x; }, value);
            }

        }


    }
}
