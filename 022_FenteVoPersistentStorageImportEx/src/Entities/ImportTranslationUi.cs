/*
 * Supplies the TranslationUi-specific parts of an ImportItemDto. CreateDefaultItem returns a new
 * TranslationUiDto, GetItemType reports CoreObjectType.TranslationUi, and SetValue parses one
 * named text value into TargetAppType, FdLanguageLcid or DtoFdDataVersion.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportTranslationUi : ImportItemDto
    {
        public ImportTranslationUi(PsClient client, XmlFileConsts.TransformIds transform) : base(client, transform)
        {

        }

        protected override ItemDto CreateDefaultItem()
        {
            return new TranslationUiDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.TranslationUi;
        }

        /// <summary>
        /// Matching ignores case and stops at the first hit. Any other name, or a value that fails
        /// to parse, changes nothing because the Validation results are discarded.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            TranslationUiDto item = (TranslationUiDto)inputItem;
            if (name.Equals("TargetAppType", StringComparison.InvariantCultureIgnoreCase))
            {

                Validation.SetValue(delegate (int x)
                {
                    item.TargetAppType = x;
                }, value, int.MaxValue, int.MinValue);
                return;
            }
            if (name.Equals("FdLanguageLcid", StringComparison.InvariantCultureIgnoreCase))
            {
                // The full Int32 range is allowed, so FdLanguageLcid is not checked against known
                // LCIDs here; both "1033" and "-1" are stored.
                Validation.SetValue(delegate (int x)
                {
                    item.FdLanguageLcid = x;
                }, value, int.MaxValue, int.MinValue);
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
