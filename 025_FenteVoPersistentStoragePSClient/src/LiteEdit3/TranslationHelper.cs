using FenteVo.Cooperation;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Class is holding basic CRUD operations for handling translations
    /// </summary>
    public class TranslationHelper : BaseLiteEditHelperClass
    {
        #region Variables

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static readonly TranslationHelper Instance = new TranslationHelper();

        /// <summary>
        /// All translation work is delegated to this helper, with the LiteEdit application type and
        /// the resolved client added.
        /// </summary>
        private readonly BaseTranslationHelper _baseTranslationHelper;
        /// <inheritdoc />
        protected override CoreObjectType DataType => CoreObjectType.TranslationUi;

        #endregion //Variables

        /// <summary>
        /// Private constructor for singleton class.
        /// </summary>
        private TranslationHelper()
        {
            _baseTranslationHelper = new BaseTranslationHelper();
        }

        /// <summary>
        /// Method used for instance of Helper class
        /// </summary>
        /// <returns></returns>
        public static TranslationHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// The inner translation helper, which does the work, gets the same client.
        /// </summary>
        public override void RegisterPsClient(PsClient client, WcfEventClient eventClient = null)
        {
            base.RegisterPsClient(client, eventClient);
            _baseTranslationHelper.RegisterPsClient(client, eventClient);
        }

        /// <summary>
        /// Gets all translations.
        /// </summary>
        /// <returns></returns>
        public List<TranslationUiDto> GetTranslations(LiteEditClient leClient = null)
        {
            // Only translations belonging to LiteEditClient.AppType are requested.
            return _baseTranslationHelper.GetTranslations(LiteEditClient.AppType, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Gets the translation data.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public byte[] GetTranslationData(TranslationUiDto item, LiteEditClient leClient = null)
        {
            return _baseTranslationHelper.GetTranslationData(item, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Gets the translation data.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public byte[] GetTranslationData(Guid itemId, LiteEditClient leClient = null)
        {
            return _baseTranslationHelper.GetTranslationData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Get application translation depending on the application language.
        /// </summary>
        /// <param name="languageLcid">The language LCID, when not set, current thread LCID is used</param>
        /// <param name="client">The client</param>
        /// <returns></returns>
        public TranslationUiDto GetTranslation(int languageLcid = -1, LiteEditClient client = null)
        {
            // The default of -1 stands for "not set"; the method's own documentation says the
            // current thread LCID is used in that case.
            return _baseTranslationHelper.GetTranslation(LiteEditClient.AppType, languageLcid, GetPsClientFromLiteEditClient(client));
        }

        /// <summary>
        /// Gets the current language
        /// </summary>
        /// <returns></returns>
        public int GetLanguage(LiteEditClient client = null)
        {
            // The language setting is stored against a component Guid, so the application type is
            // first cast to a ProgramCode and mapped to that Guid.
            var target = ComponentsGuids.TransformFenteVoProductToGuid((ProgramCode)LiteEditClient.AppType);
            return _baseTranslationHelper.GetLanguage(target, GetPsClientFromLiteEditClient(client));
        }

        /// <summary>
        /// Sets the language.
        /// </summary>
        /// <param name="languageLcid">The language LCID.</param>
        /// <param name="client"></param>
        /// <returns></returns>
        public bool SetLanguage(int languageLcid, LiteEditClient client = null)
        {
            // The same Guid is used here as in GetLanguage, so a language that is set is the one
            // that is read back.
            var target = ComponentsGuids.TransformFenteVoProductToGuid((ProgramCode) LiteEditClient.AppType);
            return _baseTranslationHelper.SetLanguage(target, languageLcid, GetPsClientFromLiteEditClient(client));
        }

        /// <summary>
        /// Adds the translation.
        /// </summary>
        /// <param name="item">The item to be saved.</param>
        /// <param name="fieldData">Not required, if leave empty, only dto will be added</param>
        /// <param name="leClient"></param>
        /// <returns>True if added, or false if failed</returns>
        public bool AddTranslation(TranslationUiDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            // The application type is attached when adding, which ties the translation to this
            // application.
            return _baseTranslationHelper.AddTranslation(item, fieldData, LiteEditClient.AppType, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Deletes the translation.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public bool DeleteTranslation(Guid itemId, LiteEditClient leClient = null)
        {
            return _baseTranslationHelper.DeleteTranslation(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Updates the translation.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="data">The data.</param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public bool UpdateTranslation(TranslationUiDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            // The application type is passed again on update, alongside the item and its optional
            // data.
            return _baseTranslationHelper.UpdateTranslation(item, LiteEditClient.AppType, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
