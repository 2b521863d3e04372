using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Singleton helper for dictionary items. Every public call resolves the storage client from
    /// the optional LiteEdit client, so passing null uses whatever GetPsClientFromLiteEditClient
    /// returns for null.
    /// </summary>
    public class DictionaryHelper : BaseLiteEditHelperClass
    {
        private static readonly DictionaryHelper Instance = new DictionaryHelper();

        private DictionaryHelper()
        { }

        protected override CoreObjectType DataType => CoreObjectType.Dictionary;

        public static DictionaryHelper GetInstance()
        {
            return Instance;
        }

        public List<DictionaryDto> GetDictionaries(byte controllerType, Version maxFormatVersion, LiteEditClient leClient = null)
        {
            // Only binary-file dictionaries for this controller qualify, and the format version
            // bound is inclusive. A null maxFormatVersion compares as lower than any set version,
            // so it matches only items with no format version.
            Func<DictionaryDto, bool> del = t => t.SuppControllers != null && t.SuppControllers.Contains(controllerType) && t.FormatType == DictionaryFormatTypes.BinaryFile && t.FormatVersion <= maxFormatVersion;
            return GetItems(del, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Gets base dictionary for a specific language
        /// </summary>
        /// <param name="controllerType">Controller type</param>
        /// <param name="sourceLcid">Source language LCID</param>
        /// <param name="data">Byte array of data for the dictionary with the parameters</param>
        /// <param name="maxFormatVersion">Maximum version of format of the dictionary</param>
        /// <param name="leClient"></param>
        /// <returns>The dictionary or null if not found</returns>
        public DictionaryDto GetDictionaryForLang(byte controllerType, int sourceLcid, out byte[] data, Version maxFormatVersion = null, LiteEditClient leClient = null)
        {
            // Unlike GetDictionaries, a null maxFormatVersion here lifts the version bound
            // entirely, so any format version of the source language matches.
            Func<DictionaryDto, bool> del =
                t => ((t.SuppControllers != null &&
                       t.SuppControllers.Contains(controllerType) &&
                       t.FormatType == DictionaryFormatTypes.BinaryFile)) && 
                    (((maxFormatVersion == null || t.FormatVersion <= maxFormatVersion) && t.SourceLangLcid == sourceLcid));

            List<DictionaryDto> list = GetItems(del, GetPsClientFromLiteEditClient(leClient));

            // On no match, data is also set to null, so callers can test either the return value
            // or the out parameter.
            if (list == null || list.Count == 0)
            {
                data = null;
                return null;
            }

            // firstly take the first item available
            DictionaryDto item = list.First();
            // then try to find the newest item
            foreach (DictionaryDto itm in list)
            {
                // The comparison is strict, so among equal data versions the first listed item is
                // kept. For example, versions 1.2, 1.5 and 1.5 in that order pick the first 1.5.
                if (itm.DtoFdDataVersion > item.DtoFdDataVersion)
                    item = itm;
            }

            // The field data is fetched in a second call, only for the chosen item, so
            // non-matching dictionaries are never downloaded.
            data = GetFieldData(item.Id, GetPsClientFromLiteEditClient(leClient));
            return item;
        }

        public byte[] GetDictionaryData(DictionaryDto item, LiteEditClient leClient = null)
        {
            return GetDictionaryData(item.Id, leClient);
        }

        public byte[] GetDictionaryData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Creates the base dictionary dto
        /// </summary>
        /// <param name="name">Name of the dictionary</param>
        /// <param name="sourceLang">Source language</param>
        /// <param name="targetLangs">Target languages which are using the dictionary</param>
        /// <param name="suppControllers">Supported Controllers</param>
        /// <param name="formatVersion">Format version</param>
        /// <returns></returns>
        public DictionaryDto CreateBaseDictionaryDto(
            string name,
            int sourceLang,
            List<int> targetLangs,
            List<byte> suppControllers,
            Version formatVersion)
        {
            // This only builds the dto and stores nothing. AddDictionary will still overwrite
            // FormatType and both dates.
            DictionaryDto item = new DictionaryDto
            {
                IsDefault = false,
                Name = name,
                SourceLangLcid = sourceLang,
                DictLanguageLcid = targetLangs,
                SuppControllers = suppControllers,
                FormatVersion = formatVersion,
                FdDateCreated = DateTime.UtcNow,
                FormatType = DictionaryFormatTypes.BinaryFile
            };
            return item;
        }

        public bool AddDictionary(
            string name,
            int sourceLang,
            List<int> targetLangs,
            Version formatVersion,
            byte[] fieldData,
            LiteEditClient leClient = null)
        {
            // Supported controllers are not set here, so a dictionary added this way fails the
            // SuppControllers check in both lookups above.
            DictionaryDto item = new DictionaryDto { Name = name, SourceLangLcid = sourceLang, DictLanguageLcid = targetLangs, FormatVersion = formatVersion };
            return AddDictionary(item, fieldData, leClient);
        }

        public bool AddDictionary(DictionaryDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            // Stamps creation and modification with the same instant, replacing any dates on the
            // caller's dto.
            SetBaseParameters(ref item);
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteDictionary(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateDictionary(DictionaryDto item, byte[] data = null,
            LiteEditClient leClient = null)
        {
            // A null item is passed on to UpdateItem unchanged, and only the timestamp step is
            // skipped.
            if (item != null)
                item.FdDateModified = DateTime.UtcNow;

            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Saves the existing dictionary item.
        /// (If the item doesn't exist AND the inner data version is different then the starting version, the new item will be added.)
        /// </summary>
        /// <param name="item">(mandatory) Dictionary item dto with all the parameters</param>
        /// <param name="data">(mandatory) Dictionary byte array data</param>
        /// <param name="leClient"></param>
        /// <returns>Guid of the saved dictionary OR Guid.Empty if the save failed</returns>
        public Guid SaveDictionary(DictionaryDto item, byte[] data, LiteEditClient leClient = null)
        {
            // The add and update overloads are passed as delegates, and SaveItem decides which one
            // runs. The returned Id is read after the save, so it reflects any Id the save
            // assigned.
            return SaveItem(item, data, AddDictionary, UpdateDictionary, leClient) ? item.Id : Guid.Empty;
        }

        /// <summary>
        /// Creates a new dictionary item, changes its name and saves it.
        /// Inner data version (Id and FD version) value is changing also
        /// </summary>
        /// <param name="name">Name of the new dictionary</param>
        /// <param name="item">(mandatory) Dictionary item dto with all the parameters</param>
        /// <param name="data">(mandatory) Dictionary byte array data</param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public Guid SaveDictionaryAs(string name, DictionaryDto item, byte[] data, LiteEditClient leClient = null)
        {
            // The caller's dto is renamed before saving, and the name change stays on that dto
            // even if the save fails.
            item.Name = name;
            return SaveItemAs(item, data, AddDictionary, leClient) ? item.Id : Guid.Empty;
        }

        private void SetBaseParameters(ref DictionaryDto item)
        {
            if (item != null)
            {
                // The format type is forced to binary file so that added items always pass the
                // FormatType filter used by the lookups.
                item.FormatType = DictionaryFormatTypes.BinaryFile;
                item.FdDateCreated = DateTime.UtcNow;
                item.FdDateModified = item.FdDateCreated;
            }
        }
    }
}
