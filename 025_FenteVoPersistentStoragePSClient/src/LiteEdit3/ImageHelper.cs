/*
 * Queries and edits image records, selecting them by use type, by file name, by the ECU file they
 * sit under, or by a language LCID carried in the file name. An ECU lookup by numeric type first
 * resolves the ECU file through EcuFileHelper. It then searches for images whose EcuFile parent
 * list holds that file's Id. Reading, adding, deleting and updating go through the inherited
 * base-class calls, each with a PsClient obtained from the optional LiteEditClient. Callers reach
 * the single instance through GetInstance.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ImageHelper : BaseLiteEditHelperClass
    {
        #region Instance

        protected override CoreObjectType DataType => CoreObjectType.Image;

        private static readonly ImageHelper Instance = new ImageHelper();

        private ImageHelper()
        {
        }

        public static ImageHelper GetInstance()
        {
            return Instance;
        }

        #endregion Instance

        public List<ImageDto> GetImages(LiteEditClient leClient = null)
        {
            bool Predicate(ImageDto x) => true;

            return GetItems<ImageDto>(Predicate,
                            GetPsClientFromLiteEditClient(leClient));
        }

        public List<ImageDto> GetImages(ImageUseTypes imageType,
                                        LiteEditClient leClient = null)
        {
            bool Predicate(ImageDto x) => (x.ImageType == imageType);

            return GetItems<ImageDto>(Predicate,
                            GetPsClientFromLiteEditClient(leClient));
        }

        public List<ImageDto> GetEcuImages(LiteEditClient leClient = null)
        {
            bool Predicate(ImageDto x) => (x.ImageType == ImageUseTypes.Ecu);

            return GetItems<ImageDto>(Predicate,
                            GetPsClientFromLiteEditClient(leClient));
        }

        public ImageDto GetEcuImage(int ecuType, out byte[] fieldData,
                                    LiteEditClient leClient = null)
        {
            var ecu = EcuFileHelper.GetInstance().GetEcuFile(ecuType, leClient);
            // fieldData is cleared first, so it is null when no ECU file of that type exists;
            // otherwise the Guid overload overwrites it.
            fieldData = null;
            return ecu == null ? null : GetEcuImage(ecu.Id, out fieldData, leClient);
        }

        public ImageDto GetEcuImage(System.Guid ecuId, out byte[] fieldData,
                                    LiteEditClient leClient = null)
        {
            // ContainsKey is checked before the indexer, so images without an EcuFile parent are
            // skipped instead of throwing KeyNotFoundException.
            bool Predicate(ImageDto x) => x.ImageType == ImageUseTypes.Ecu
                                          && x.Parents.ContainsKey(CoreObjectType.EcuFile)
                                          && x.Parents[CoreObjectType.EcuFile].Contains(ecuId);

            return GetOneItem<ImageDto>(Predicate,
                              out fieldData,
                              GetPsClientFromLiteEditClient(leClient));
        }

        public ImageDto GetImage(string imageFileName,
                                 LiteEditClient leClient = null)
        {
            // The file-name match is exact and case-sensitive, so "Logo.png" does not find
            // "logo.png".
            bool Predicate(ImageDto x) => x.FdFileName == imageFileName;

            return GetOneItem<ImageDto>(Predicate,
                              GetPsClientFromLiteEditClient(leClient));
        }

        public ImageDto GetImage(string imageFileName, out byte[] fieldData,
                                 LiteEditClient leClient = null)
        {
            bool Predicate(ImageDto x) => x.FdFileName == imageFileName;

            return GetOneItem<ImageDto>(Predicate,
                              out fieldData,
                              GetPsClientFromLiteEditClient(leClient));
        }

        public byte[] GetLanguageImageData(int languageLcid,
                                 LiteEditClient leClient = null)
        {
            // The file name without its extension must equal the LCID as decimal text; for
            // example, 1033 matches "1033.png" but not "en-1033.png".
            bool Predicate(ImageDto x) => ((x.ImageType == ImageUseTypes.Language) &&
                                           (System.IO.Path.GetFileNameWithoutExtension(x.FdFileName) == languageLcid.ToString()));

            byte[] data;
            // The returned DTO is discarded, and only the payload written to data is passed back.
            GetOneItem<ImageDto>(Predicate,
                       out data,
                       GetPsClientFromLiteEditClient(leClient));
            return data;
        }

        public byte[] GetImageData(ImageDto item,
                                   LiteEditClient leClient = null)
        {
            // A null DTO returns null without a storage call.
            if (item == null) return null;

            return GetImageData(item.Id,
                                leClient);
        }

        public byte[] GetImageData(System.Guid itemId,
                                   LiteEditClient leClient = null)
        {
            return GetFieldData(itemId,
                                GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddImage(ImageDto item,
                             byte[] fieldData,
                             LiteEditClient leClient = null)
        {
            return AddItem(item,
                           fieldData,
                           GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteImage(System.Guid itemId,
                                LiteEditClient leClient = null)
        {
            return DeleteItem(itemId,
                       GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateImage(ImageDto item,
                                byte[] data = null,
                                LiteEditClient leClient = null)
        {
            return UpdateItem(item,
                              data,
                              GetPsClientFromLiteEditClient(leClient));
        }
    }
}
