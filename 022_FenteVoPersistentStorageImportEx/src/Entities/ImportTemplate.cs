/*
 * Supplies the Template-specific parts of the DataSuppControllerIds base class. CreateDefaultItem
 * returns a new TemplateDto, GetItemType reports CoreObjectType.Template, and SetValue turns one
 * named text value into the matching TemplateDto property. It handles the same five names as the
 * style import, plus Order.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportTemplate : DataSuppControllerIds
    {
        public ImportTemplate(PsClient client, XmlFileConsts.TransformIds transform) : base(client, transform)
        {

        }

        protected override ItemDto CreateDefaultItem()
        {
            return new TemplateDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Template;
        }

        /// <summary>
        /// Only the first name that matches, ignoring case, is applied, and other names are
        /// ignored. A value that Validation rejects is dropped silently, since its bool result is
        /// unused.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            TemplateDto item = (TemplateDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (string x)
                {
                    item.Name = x;
                }, value);
                return;
            }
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
            // Preview goes through Validation's byte[] overload, which keeps the text's own bytes
            // rather than decoding them. If that overload fails, Preview keeps whatever value it
            // already had.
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
            // Passing int.MaxValue and int.MinValue as max and min allows any Int32. So "-5" is
            // stored, while "2147483648" overflows TryParse and is skipped.
            if (name.Equals("Order", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (int x)
                {
                    item.Order = x;
                }, value, int.MaxValue, int.MinValue);
                return;
            }
        }
    }
}
