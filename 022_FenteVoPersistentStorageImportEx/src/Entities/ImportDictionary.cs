/*
 * Fills DictionaryDto items of the Dictionary object type from named string values, on the
 * ImportItemDto base. SetValue compares each name case-insensitively with the known properties and
 * hands the text to the matching Validation helper: SetList for list fields, SetEnum for the
 * format type, bounded SetValue for integers and plain SetValue for the rest. A name that matches
 * none of them is ignored, because the method never falls back to base.SetValue. No duplicate
 * predicate, version comparison or post-import step is overridden here.
 */
using System;
using System.Collections.Generic;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportDictionary : ImportItemDto
    {
        public ImportDictionary(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }
        
        protected override ItemDto CreateDefaultItem()
        {
            return new DictionaryDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Dictionary;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (DictionaryDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
                return;
            }
            if (name.Equals("DictLanguageLcid", StringComparison.InvariantCultureIgnoreCase))
            {
                // The getter lambda reads DictLanguageLcid when SetList calls it, not when the
                // lambda is built.
                Validation.SetList(x => item.DictLanguageLcid = x, value, () => item.DictLanguageLcid);
                return;
            }
            if (name.Equals("SourceLangLcid", StringComparison.InvariantCultureIgnoreCase))
            {
                // SourceLangLcid and CodePage take the full int range as bounds.
                Validation.SetValue(x => item.SourceLangLcid = x, value, int.MaxValue, int.MinValue);
                return;
            }
            if (name.Equals("CodePage", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.CodePage = x, value, int.MaxValue, int.MinValue);
                return;
            }
            if (name.Equals("FormatType", StringComparison.InvariantCultureIgnoreCase))
            {
                // FormatType is parsed as a DictionaryFormatTypes enum value.
                Validation.SetEnum<DictionaryFormatTypes>(x => item.FormatType = x, value);
                return;
            }
            if (name.Equals("FormatVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FormatVersion = x, value);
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
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
            if (name.Equals("SuppControllers", StringComparison.InvariantCultureIgnoreCase))
            {
                // Last branch; a name that falls past it leaves the item unchanged.
                Validation.SetList(x => item.SuppControllers = x, value, () => item.SuppControllers);
                return;
            }
        }
    }
}
