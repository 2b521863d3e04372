using System;
using System.IO;
using FenteVo.Cooperation;
using FenteVo.PersistentStorage.ImportExport;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;

namespace FenteVo.LicenceService.PsCommunication
{
    /// <summary>
    /// Universal class for communication with PS and specific for LicenceService - sent data to web
    /// </summary>
    internal static class PsComm
    {
        #region Constants
        /// <summary>
        /// Pid for setting pid of delay time for sent archive (default value is BaseDelayForBuffArchive)
        /// </summary>
        private const string WaitTimeForBuffArchive = "WaitTimeForBuffArchive";
        /// <summary>
        /// Basic delay for sent archive - 30 days
        /// </summary>
        private static readonly TimeSpan BaseDelayForBuffArchive = new TimeSpan(30, 00, 00, 00);
        /// <summary>
        /// File extension for export file
        /// </summary>
        private const string MetaDataFileExtension = ".xml";
        #endregion Constants
        #region Data
        /// <summary>
        /// Delay for sent of archive ()
        /// </summary>
        private static TimeSpan _delayBeforeSentBuffArch;
        /// <summary>
        /// Client for communication with PS
        /// </summary>
        private static PsClient _psClient;
        #endregion Data

        #region Method
        #region Global Methods
        /// <summary>
        /// Object constructor - get delay time for sent archive from PS
        /// </summary>
        public static void InitilazePsClient(CustomizationMode psMode)
        {
            // Must run before any other member here, because every method uses _psClient. The
            // archive delay is read only here.
            _psClient = new PsClient(null, psMode);
            _delayBeforeSentBuffArch = GetTimeSettingsValue(WaitTimeForBuffArchive) ?? BaseDelayForBuffArchive;
        }

        /// <summary>
        /// Get data (item) from PS
        /// </summary>
        /// <param name="itemType">item type</param>
        /// <param name="itemId">item guid</param>
        /// <param name="metaData">taken meta data</param>
        /// <param name="fieldData">taken field data</param>
        /// <returns>item taked correctly</returns>
        internal static bool GetItemData(CoreObjectType itemType, Guid itemId, out byte[] metaData, out byte[] fieldData)
        {
            // metaData must be assigned first because the && below may skip GetItemMetaData. Field
            // data is read first, so the metadata export runs only when that read succeeded.
            metaData = null;
            return GetItemFieldData(itemType, itemId, out fieldData) && GetItemMetaData(itemType, itemId, out metaData);
        }

        /// <summary>
        /// Get items (only archive) file data from PS
        /// </summary>
        /// <param name="itemType">item type - only archive is supported</param>
        /// <param name="itemId">item guid</param>
        /// <param name="fieldData">taken field data</param>
        /// <returns>item taked correctly</returns>
        internal static bool GetItemFieldData(CoreObjectType itemType, Guid itemId, out byte[] fieldData)
        {
            fieldData = null;

            // Types without field data succeed, with fieldData left null.
            if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(itemType) != FactoryType.FactoryWithFieldData)
                return true;

            if (!ItemExists(itemType, itemId) || !_psClient.GetFieldDataByGuid(CoreObjectType.BufferedArchive, out fieldData, itemId))
                return false;

            return true;
        }

        /// <summary>
        /// Get items meta data from PS
        /// </summary>
        /// <param name="itemType">item type</param>
        /// <param name="itemId">item guid</param>
        /// <param name="metaData">taken meta data</param>
        /// <returns>item taked correctly</returns>
        internal static bool GetItemMetaData(CoreObjectType itemType, Guid itemId, out byte[] metaData)
        {
            metaData = null;
            if (!ItemExists(itemType, itemId))
                return false;

            // A fresh random directory per call keeps exports apart. The export is expected to
            // write tmpFile plus ".xml" into it.
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var tmpFile = Path.GetRandomFileName();

            Directory.CreateDirectory(tempDir);
            var exportFile = new ExportFile(_psClient, tempDir, tmpFile);

            if (!exportFile.PrepareExportObject(CoreObjectType.BufferedArchive, false, itemId) ||
                !exportFile.Save(false, false, false, true))
                return false;

            var fileName = Path.Combine(tempDir, tmpFile + MetaDataFileExtension);

            if (!File.Exists(fileName))
                return false;

            try
            {
                using (var fsSource = new FileStream(fileName,
                                                           FileMode.Open))
                    metaData = fsSource.ToArray();

                return true;
            }

            catch
            {
                return false;
            }

            finally
            {
                // Cleanup removes the directory with its contents. A failed delete is ignored so
                // it cannot change the result.
                try
                {
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                }

                catch
                {
                }
            }
        }

        /// <summary>
        /// Get id of archive which will be sent to FenteVo - following this rules
        ///  - must not be configuration archive
        ///  - configuration must not has changed sice LastConfigurationChange + _delayBeforeSentBuffArch
        ///  - the oldest modified
        /// </summary>
        /// <returns>id of archive for sent</returns>
        internal static Guid GetBufferedArchiveForSent()
        {
            Guid itemId = Guid.Empty;

            // Excludes archives already marked as sent (IsKnownConfiguration) and those whose
            // configuration changed within the delay. With the 30-day default and "now" on 31
            // March, the change must be before 1 March. DateTime.Now is evaluated for each
            // archive.
            Func<BufferedArchiveDto, bool> bufferedArchiveFilter = t =>
                                                                  !t.IsKnownConfiguration &&
                                                                  (t.LastConfigurationChange <
                                                                   DateTime.Now.Subtract(_delayBeforeSentBuffArch));

            var pswList = _psClient.Select(CoreObjectType.BufferedArchive, bufferedArchiveFilter);

            // Guid.Empty means nothing is due, and the worker then skips sending.
            if ((pswList == null) || (pswList.Count == 0))
                return itemId;

            // Items that are not BufferedArchiveDto become null and are skipped below.
            var buffArchives = pswList.ConvertAll(t => t as BufferedArchiveDto);

            DateTime lastConfChange = DateTime.MaxValue;
            // Picks the archive with the oldest configuration change. When times are equal, the
            // first one in the list stays.
            foreach (BufferedArchiveDto bufferedArchive in buffArchives)
                if (bufferedArchive != null)
                    if (((itemId == Guid.Empty) || (lastConfChange > bufferedArchive.LastConfigurationChange)))
                    {
                        lastConfChange = bufferedArchive.LastConfigurationChange;
                        itemId = bufferedArchive.Id;
                    }

            return itemId;
        }


        /// <summary>
        /// Set archive as sented out
        /// </summary>
        /// <param name="itemId">archive id</param>
        internal static void SetBufferedArchiveAsSentOut(Guid itemId)
        {
            if (!BuffArchiveExists(itemId))
                return;

            var bufferedArchive = _psClient.GetSingle(CoreObjectType.BufferedArchive, itemId) as BufferedArchiveDto;
            byte[] fieldData;

            if ((bufferedArchive != null) &&
                _psClient.GetFieldDataByGuid(CoreObjectType.BufferedArchive, out fieldData, itemId))
            {
                // Setting this flag removes the archive from the filter in
                // GetBufferedArchiveForSent, so it is not sent again. Field data is read back to
                // pass it to Update together with the changed record.
                bufferedArchive.IsKnownConfiguration = true;
                _psClient.Update(CoreObjectType.BufferedArchive, bufferedArchive, fieldData, false);
            }
        }

        /// <summary>
        /// Get value from PS setting for Time struct
        /// </summary>
        /// <param name="identification">setting pid</param>
        /// <returns>value from PS</returns>
        internal static TimeSpan? GetTimeSettingsValue(String identification)
        {
            object setting;
            if (_psClient.GetObjectSettings(out setting, identification, ComponentsGuids.LicenceService))
                return setting as TimeSpan?;

            return null;
        }

        /// <summary>
        /// Get value from PS setting for Boolean struct
        /// </summary>
        /// <param name="identification">setting pid</param>
        /// <returns>value from PS</returns>
        internal static Boolean? GetBoolSettingsValue(String identification)
        {
            object setting;

            if (_psClient.GetObjectSettings(out setting, identification, ComponentsGuids.LicenceService))
                return setting as Boolean?;

            return null;
        }
        #endregion Global Methods
        #region Local Methods
        /// <summary>
        /// Test if archive exist in PS
        /// </summary>
        /// <param name="itemId">archive id</param>
        /// <returns>archive exists</returns>
        private static bool BuffArchiveExists(Guid itemId)
        {
            return ItemExists(CoreObjectType.BufferedArchive, itemId);
        }

        /// <summary>
        /// Test if object (item) exist in PS
        /// </summary>
        /// <param name="itemType">object type</param>
        /// <param name="itemId">object id</param>
        /// <returns>object exists</returns>
        private static bool ItemExists(CoreObjectType itemType, Guid itemId)
        {
            bool exists;
            // Guid.Empty is treated as missing without asking PS. A failed Exists call also counts
            // as missing.
            return (itemId != Guid.Empty) && _psClient.Exists(itemType, itemId, out exists) && exists;
        }
        #endregion Local Methods
        #endregion Method
    }
}
