/*
 * Reads and writes buffered controller archives in persistent storage, one record per controller
 * type and serial number. GetConfiguration and GetHistory both go through GetMemoryArchive, which
 * returns the stored archive only when its configuration CRC and length match what the caller
 * expects. SaveArchive inserts or updates the record together with its binary payload. Each call
 * opens its own storage client and disposes it. Failures are logged as warnings and swallowed, so
 * callers get null or nothing instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using log4net;

namespace FenteVo.Communication.ConnectionManager
{
    public static class PersistentStorageHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PersistentStorageHelper));

        public static byte[] GetConfiguration(
            ControllerType controllerType,
            SerialNumber serialNumber,
            uint? expectedConfigurationCrc,
            uint? expectedConfigurationLength)
        {
            var archive = GetMemoryArchive(controllerType, serialNumber, expectedConfigurationCrc, expectedConfigurationLength);
            // Null when no matching archive exists or loading failed.
            return archive == null ? null : archive.ConfigurationTable.ToArray();
        }

        public static BinaryHistory GetHistory(
            ControllerType controllerType,
            SerialNumber serialNumber,
            uint? expectedConfigurationCrc,
            uint? expectedConfigurationLength)
        {
            return GetMemoryArchive(controllerType, serialNumber, expectedConfigurationCrc, expectedConfigurationLength)?.History;
        }

        private static MemoryArchive GetMemoryArchive(
            ControllerType controllerType,
            SerialNumber serialNumber,
            uint? expectedConfigurationCrc,
            uint? expectedConfigurationLength)
        {
            try
            {
                using (var psClient = CreatePsClient())
                {
                    var bufferedArchive = GetBufferedArchive(psClient, controllerType, serialNumber);

                    // A null expected CRC or length never equals the stored uint, so such a caller
                    // always gets null. For example, an expected CRC of 0x1234 against a stored
                    // 0x1234, with equal lengths, loads the payload; any mismatch skips it.
                    if ((bufferedArchive != null) &&
                        (expectedConfigurationCrc == bufferedArchive.ConfigurationCrc) &&
                        (expectedConfigurationLength == bufferedArchive.ConfigurationLength))
                    {
                        psClient.GetFieldDataByGuid(CoreObjectType.BufferedArchive, out var archiveData, bufferedArchive.Id);
                        return new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(archiveData));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"{nameof(GetMemoryArchive)}({controllerType},{serialNumber}) failed!", ex);
            }

            return null;
        }

        private static PsClient CreatePsClient()
        {
            // An absent or non-numeric setting leaves customizationMode at 0, which is cast to
            // CustomizationMode as is.
            int.TryParse(System.Configuration.ConfigurationManager.AppSettings["PsCustomizationMode"], out var customizationMode);
            return new PsClient(new WcfEventClient(), (CustomizationMode)customizationMode);
        }

        public static void SaveArchive(
            ControllerType controllerType,
            SerialNumber serialNumber,
            uint configurationCrc,
            uint configurationLength,
            Controller.Configuration.ApplicationInfo applicationInfo,
            Controller.Entities.Identification identification,
            Stream archive)
        {
            try
            {
                using (var psClient = CreatePsClient())
                {
                    // insert decides between Add and Update at the end; a missing record is
                    // created from scratch.
                    var insert = false;
                    var bufferedArchive = GetBufferedArchive(psClient, controllerType, serialNumber);

                    if (bufferedArchive == null)
                    {
                        bufferedArchive = new BufferedArchiveDto();
                        insert = true;
                    }

                    // These descriptive fields are overwritten on every save, whether inserting or
                    // updating.
                    bufferedArchive.ControllerType = (byte)controllerType;
                    bufferedArchive.ArchiveExtension = ControllerArchiveExtensions.GetArchiveExtension(controllerType);
                    bufferedArchive.ApplicationType = applicationInfo.Application;
                    bufferedArchive.ApplicationBranch = applicationInfo.Branch;
                    bufferedArchive.ApplicationVersion = applicationInfo.Version;
                    bufferedArchive.SerialNumber = (uint)serialNumber;
                    bufferedArchive.HwName = identification.HardwareName;

                    // The configuration fields change only on insert or when the CRC or length
                    // differs. Then the change time is set and IsKnownConfiguration is reset to
                    // false; saving an unchanged configuration keeps both.
                    if (insert || (bufferedArchive.ConfigurationCrc != configurationCrc) || (bufferedArchive.ConfigurationLength != configurationLength))
                    {
                        bufferedArchive.ConfigurationCrc = configurationCrc;
                        bufferedArchive.ConfigurationLength = configurationLength;

                        bufferedArchive.LastConfigurationChange = DateTime.Now;

                        bufferedArchive.IsKnownConfiguration = false;
                    }

                    var archiveData = archive.ToArray();

                    if (insert)
                    {
                        // A new record is added with the archive bytes as its field data; an
                        // existing one is updated with the new bytes.
                        psClient.Add(CoreObjectType.BufferedArchive, bufferedArchive, null, archiveData);
                    }
                    else
                    {
                        psClient.Update(CoreObjectType.BufferedArchive, bufferedArchive, archiveData);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"{nameof(SaveArchive)}({controllerType},{serialNumber}) failed!", ex);
            }
        }

        private static BufferedArchiveDto GetBufferedArchive(
            PsClient psClient,
            ControllerType controllerType,
            SerialNumber serialNumber)
        {
            // Matches on controller type and serial number only; if several records match, the
            // first one Select returns is used, and null means none exists.
            Func<BufferedArchiveDto, bool> predicate = a =>
                (a.ControllerType == (int)controllerType) && (a.SerialNumber == (uint)serialNumber);

            return ((List<object>)psClient.Select(CoreObjectType.BufferedArchive, predicate))
                .OfType<BufferedArchiveDto>()
                .FirstOrDefault();
        }
    }
}
