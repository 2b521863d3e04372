using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Povoluje pristup k metodam PsClienta pro praci s archivy
    /// </summary>
    public class ArchiveHelper : BaseLiteEditHelperClass
    {
        /// <summary>
        /// Single shared instance. The constructor is private, so callers always go through
        /// GetInstance.
        /// </summary>
        private static readonly ArchiveHelper Instance = new ArchiveHelper();
        /// <summary>
        /// Tells the base class which kind of stored object this helper reads and writes.
        /// </summary>
        protected override CoreObjectType DataType
        {
            get { return CoreObjectType.Archive; }
        }
        private ArchiveHelper()
            : base()
        {
        }

        public static ArchiveHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Vrati seznam archivu (default i uzivatelske)
        /// </summary>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns>Vraci seznam objektu typu Archive</returns>
        public List<ArchiveDto> GetArchives(LiteEditClient leClient = null)
        {
            // Keeps only archives whose controller type is in LiteEditClient.SupportedControllers.
            // Both default and user archives of any build type pass.
            Func<ArchiveDto, bool> isValidArchive = t =>
                LiteEditClient.SupportedControllers.Any(x => x == t.ControllerType);

            return GetItems(isValidArchive, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Vrati seznam default archivu
        /// </summary>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns>Vraci seznam objektu typu Archive</returns>
        public List<ArchiveDto> GetDefaultArchives(LiteEditClient leClient = null)
        {
            // Default archives are those with IsDefault set and BuildType Release; see
            // GetReleaseArchives.
            return GetReleaseArchives(leClient,true);
        }

        /// <summary>
        /// Vrati seznam user archivu
        /// </summary>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns>Vraci seznam objektu typu Archive</returns>
        public List<ArchiveDto> GetUserArchives(LiteEditClient leClient = null)
        {
            return GetReleaseArchives(leClient, false);
        }


        /// <summary>
        /// Vrati seznam Archives od typu test
        /// </summary>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns>Vraci seznam objektu typu Archive</returns>
        public List<ArchiveDto> GetTestArchives(LiteEditClient leClient = null)
        {
            // Here "test" means Final or Beta builds. Release builds are left out and IsDefault is
            // not checked.
            Func<ArchiveDto, bool> isValidArchive = t =>
                LiteEditClient.SupportedControllers.Any(x => x == t.ControllerType)
                 && (t.BuildType == BuildTypes.Release || t.BuildType == BuildTypes.Beta);

            return GetItems(isValidArchive, GetPsClientFromLiteEditClient(leClient));
        }

        public ArchiveDto GetArchiveForFirmware(FirmwareDto firmware, out byte[] data, LiteEditClient leClient = null)
        {
            // A null firmware gives a null result and null data instead of a lookup.
            if (firmware == null)
            {
                data = null;
                return null;
            }

            // Only default archives whose IdString equals the firmware's Archive value match.
            // GetOneItem returns that one item together with its data.
            Func<ArchiveDto, bool> isValidArchive = t =>
                LiteEditClient.SupportedControllers.Any(x => x == t.ControllerType)
                 && t.IsDefault && t.IdString == firmware.Archive;

            return GetOneItem(isValidArchive, out data, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Vrati obsah archivu pro zadany Archive Dto objekt 
        /// </summary>
        /// <param name="item">Archive objekt</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public byte[] GetArchiveData(ArchiveDto item, LiteEditClient leClient = null)
        {
            return GetArchiveData(item.Id, leClient);
        }

        /// <summary>
        /// Vrati obsah archivu pro archive ktery odpovida Guid
        /// </summary>
        /// <param name="itemId">Kod archivu</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public byte[] GetArchiveData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Vrati strom kontroleru a aplikaci na zaklade seznamu archivu
        /// </summary>
        /// <param name="archives">Seznam archivu</param>
        /// <returns></returns>
        public Dictionary<ControllerFamily, List<ControllerItem<ArchiveDto>>> GetArchivesVisualTree(List<ArchiveDto> archives)
        {
            // Grouping into families is done by ControllerFamilyCreator. GetKeyName supplies the
            // display name for each type, application and branch.
            return
                ControllerFamilyCreator.GetInstance()
                    .GetControllersVisualTree(archives, GetKeyName);
        }

        /// <summary>
        /// Vrati novy Dto objekt archivu
        /// </summary>
        /// <param name="name">Jmeno archivu</param>
        /// <param name="controllerType">Typ kontroleru</param>
        /// <param name="applicationType">Typ aplikace</param>
        /// <param name="applicationBranch">Verze aplikace</param>
        /// <param name="applicationVersion">Revize aplikace</param>
        /// <param name="buildType">Typ buildu</param>
        /// <param name="createdDate">Datum vytvoreni</param>
        /// <param name="modifiedDate">Datum modifikace</param>
        /// <returns></returns>
        public ArchiveDto CreateBaseArchiveDto(string name, byte controllerType, int applicationType, int applicationBranch,
            Version applicationVersion, BuildTypes buildType = BuildTypes.Release, DateTime? createdDate = null, DateTime? modifiedDate = null)
        {
            // A new archive always starts as a user archive (IsDefault false). Missing dates
            // default to local time now, not UTC.
            ArchiveDto result =
                new ArchiveDto
                {
                    ControllerType = controllerType,
                    ApplicationType = applicationType,
                    ApplicationBranch = applicationBranch,
                    ApplicationVersion = applicationVersion,
                    IsDefault = false,
                    Name = name,
                    BuildType = buildType,
                    FdDateCreated = createdDate ?? DateTime.Now,
                    FdDateModified = modifiedDate ?? DateTime.Now
                };
            return result;
        }

        /// <summary>
        /// Prida archiv do databaze
        /// </summary>
        /// <param name="item">Archive dto objekt </param>
        /// <param name="data">Data souboru</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool AddArchive(ArchiveDto item, byte[] data, LiteEditClient leClient = null)
        {
            return AddItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Smaze archiv z databaze
        /// </summary>
        /// <param name="itemId">Kod archivu</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool DeleteArchive(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Updatuje archiv v databazi
        /// </summary>
        /// <param name="item">Archive dto objekt</param>
        /// <param name="data">Data souboru</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool UpdateArchive(ArchiveDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Ulozi archiv do databaze ( pokud existuje tak updatuje jinak zalozi novy)
        /// </summary>
        /// <param name="item">Archive dto objekt</param>
        /// <param name="data">Data souboru</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public Guid SaveArchive(ArchiveDto item, byte[] data, LiteEditClient leClient = null)
        {
            // Returns item.Id after saving, which SaveItem replaces with a new Guid when the
            // existing item is a default one. Returns Guid.Empty when the save reports failure.
            return SaveItem(item, data, AddArchive, UpdateArchive, leClient)
                ? item.Id
                : Guid.Empty;
        }

        /// <summary>
        /// Ulozi archiv do databaze (v kazdem pripade zalozi novy archiv, pokud je id stejne vygeneruje nove)
        /// </summary>
        /// <param name="name">Jmeno archivu</param>
        /// <param name="item">Archive dto objekt</param>
        /// <param name="data">Data souboru</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public Guid SaveArchiveAs(string name, ArchiveDto item, byte[] data, LiteEditClient leClient = null)
        {
            // The name is set on the caller's object before saving, so it stays changed even if
            // the save fails.
            item.Name = name;
            // Always adds a new archive. The Id is regenerated first when it already exists.
            return SaveItemAs(item, data, AddArchive, leClient) ? item.Id : Guid.Empty;
        }

        private List<ArchiveDto> GetReleaseArchives(LiteEditClient leClient, bool isDefault = true)
        {
            // isDefault chooses between default and user archives. Both are limited to Release
            // builds.
            Func<ArchiveDto, bool> isValidArchive = t =>
               LiteEditClient.SupportedControllers.Any(x => x == t.ControllerType)
                && t.IsDefault == isDefault && t.BuildType == BuildTypes.Release;

            return GetItems(isValidArchive, GetPsClientFromLiteEditClient(leClient));
        }

        private string GetKeyName(byte controllerType,int applicationType,int applicationBranch)
        {
            byte[] data;
            // The data output is discarded; only the info name is used.
            ConfFileDto controllerInfo = ResourceFilesHelper.GetInstance().GetControllerInfo(controllerType, applicationType,
                applicationBranch,out data);
            // Falls back to "type-application-branch" when no info or name is found. For example,
            // 3, 12 and 1 give "3-12-1".
            return controllerInfo?.Name ?? string.Format("{0}-{1}-{2}", controllerType, applicationType, applicationBranch);
        }
    }
}
