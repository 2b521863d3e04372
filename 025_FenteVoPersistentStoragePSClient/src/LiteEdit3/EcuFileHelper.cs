using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Singleton helper for engine-unit files. These files are linked to an ECU list through the
    /// Parents map under the EcuList key.
    /// </summary>
    public class EcuFileHelper : BaseLiteEditHelperClass
    {
        private static readonly EcuFileHelper Instance = new EcuFileHelper();

        private EcuFileHelper()
        { }

        protected override CoreObjectType DataType => CoreObjectType.EcuFile;

        public static EcuFileHelper GetInstance()
        {
            return Instance;  // "return" a reference to our instance.
        }

        /// <summary>
        /// Returns a list with all ECUs from a specific ECU List
        /// </summary>
        /// <param name="ecuListType">Type of the ECU list</param>
        /// <param name="leClient"></param>
        /// <returns>List of ECU files or null</returns>
        public List<EcuFileDto> GetEcuFiles(int ecuListType, LiteEditClient leClient = null)
        {
            // The list is resolved by its type first. If no list matches, the method returns null
            // rather than an empty list.
            EcuListDto esl = EcuListHelper.GetInstance().GetEcuList(ecuListType, leClient);

            if (esl == null)
                return null;

            // get all the ECUs which have this ecu list set as parent

            Func<EcuFileDto, bool> del =
                x => x.Parents != null &&
                     x.Parents.ContainsKey(CoreObjectType.EcuList) &&
                     x.Parents[CoreObjectType.EcuList].Contains(esl.Id)
                     ;

            // A null result is passed through. Any other result is returned as a new list sorted
            // by ECU name.
            List<EcuFileDto> ecuList = GetItems(del, GetPsClientFromLiteEditClient(leClient));

            // if null returned then return null
            if (ecuList == null)
                return null;

            // otherwise sort the list by the ECU name
            return ecuList.OrderBy(ecu => ecu.EcuName).ToList();
        }

        /// <summary>
        /// Returns an ECU File dto based on the search criteria
        /// </summary>
        /// <param name="ecuType">Type of the ECU</param>
        /// <param name="leClient"></param>
        /// <returns>ECU File dto or NULL</returns>
        public EcuFileDto GetEcuFile(int ecuType, LiteEditClient leClient = null)
        {
            return GetOneItem(PredicateGetEcuByCode(ecuType), GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Gets an ECU File dto based on a search criteria
        /// </summary>
        /// <param name="ecuType">Type of the ECU</param>
        /// <param name="fieldData">Binary data of the ECU file</param>
        /// <param name="leClient"></param>
        /// <returns>ECU File dto or NULL</returns>
        public EcuFileDto GetEcuFile(int ecuType, out byte[] fieldData, LiteEditClient leClient = null)
        {
            return GetOneItem(PredicateGetEcuByCode(ecuType), out fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public EcuFileDto GetEcuFile(int ecuType, out byte[] fieldData, out byte[] imageData, LiteEditClient leClient = null)
        {
            EcuFileDto ecuFile = GetOneItem(PredicateGetEcuByCode(ecuType), out fieldData, GetPsClientFromLiteEditClient(leClient));

            // imageData is always assigned, so it stays null when the file is not found.
            imageData = null;

            if (ecuFile != null)
            {
                // The image is looked up by the file's Id and may remain null if the file has no
                // image.
                ImageHelper.GetInstance().GetEcuImage(ecuFile.Id, out imageData, leClient);
            }

            return ecuFile;
        }

        public byte[] GetEcuFileData(EcuFileDto item, LiteEditClient leClient = null)
        {
            if (item == null)
                return null;

            return GetEcuFileData(item.Id, leClient);
        }

        public byte[] GetEcuFileData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddEcuFile(EcuFileDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteEcuFile(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateEcuFile(EcuFileDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }

        private static Func<EcuFileDto, bool> PredicateGetEcuByCode(int ecuType)
        {
            // Matches on the ECU type code only. If several files share a code, GetOneItem decides
            // which one is returned.
            return x =>
                   x.EcuType == ecuType;
        }
    }
}
