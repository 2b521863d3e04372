/*
 * Serves UI translation records (data type TranslationUi) through the base helper's add, get,
 * update and delete calls, and keeps each product's chosen language as a server setting.
 * GetTranslation ties the two together: when no language is given, it maps the program code to a
 * product guid, reads the stored LCID through GetLanguage, then selects the record for that
 * application type and language. SetLanguage writes the same setting key that GetLanguage reads.
 * Every method takes an optional client; null falls back to the one registered through
 * RegisterPsClient, and an exception is thrown if neither exists.
 */
using System;
using System.Collections.Generic;
using FenteVo.Cooperation;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient
{
    public class BaseTranslationHelper : BaseHelperClass
    {
        /// <summary>
        /// Setting key shared by SetLanguage and GetLanguage; the product guid scopes it, so each
        /// product keeps its own language.
        /// </summary>
        private const string SelectedLangItemId = "SelectedLanguage";
        protected override CoreObjectType DataType => CoreObjectType.TranslationUi;

        #region Translations

        /// <summary>
        /// A null item returns null without contacting the server.
        /// </summary>
        public byte[] GetTranslationData(TranslationUiDto item, PsClient client = null)
        {
            return item != null ? GetTranslationData(item.Id, client) : null;
        }

        public byte[] GetTranslationData(Guid itemId, PsClient client = null)
        {
            return GetFieldData(itemId, client);
        }

        /// <summary>
        /// A negative LCID means "use the stored language". For example, if the stored setting is
        /// 1031, the predicate matches only records with LCID 1031. If the guid is empty or nothing
        /// is stored, tmpLang stays -1. GetOneItem returns null when nothing matches and throws
        /// ArgumentOutOfRangeException when more than one matches.
        /// </summary>
        public TranslationUiDto GetTranslation(int targetAppType, int languageLcid = -1, PsClient client = null)
        {
            int tmpLang = languageLcid;
            if (languageLcid < 0)
            {
                Guid itemGuid =
                    ComponentsGuids.TransformFenteVoProductToGuid((ProgramCode) targetAppType);
                if (itemGuid != Guid.Empty)
                    tmpLang = GetLanguage(itemGuid, client);
            }

            Func<TranslationUiDto, bool> predicate = t => t.TargetAppType == targetAppType && t.FdLanguageLcid == tmpLang;
            return GetOneItem(predicate, client);
        }

        public int GetLanguage(Guid targetAppTypeGuid, PsClient client = null)
        {
            SetAndCheckClient(ref client);
            // The stored value is unboxed as an int; -1 means no setting was found.
            if (client.GetObjectSettings(out object storeLang, SelectedLangItemId, targetAppTypeGuid))
                return (int) storeLang;
            return -1;
        }

        public List<TranslationUiDto> GetTranslations(int targetAppType, PsClient client = null)
        {
            SetAndCheckClient(ref client);
            Func<TranslationUiDto, bool> predicate = t => t.TargetAppType == targetAppType;
            return GetItems(predicate, client);
        }

        /// <summary>
        /// Overwrites the item's TargetAppType before adding; AddItem also clears IsDefault.
        /// </summary>
        public bool AddTranslation(TranslationUiDto item, byte[] fieldData, int targetAppType, PsClient client = null)
        {
            item.TargetAppType = targetAppType;
            return AddItem(item, fieldData, client);
        }

        public bool DeleteTranslation(Guid itemId, PsClient client = null)
        {
            return DeleteItem(itemId, client);
        }

        /// <summary>
        /// UpdateItem rejects default items with UnauthorizedAccessException. When data is null, it
        /// first fetches the current field data so the update sends it back unchanged.
        /// </summary>
        public bool UpdateTranslation(TranslationUiDto item, int targetAppType, byte[] data = null,
            PsClient client = null)
        {
            item.TargetAppType = targetAppType;
            return UpdateItem(item, data, client);
        }

        public bool SetLanguage(Guid targetAppTypeGuid, int languageLcid, PsClient client = null)
        {
            SetAndCheckClient(ref client);

            return client.SaveSettings(languageLcid, SelectedLangItemId, targetAppTypeGuid);
        }

        #endregion
    }
}
