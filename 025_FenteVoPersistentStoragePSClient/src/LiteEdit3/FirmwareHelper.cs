/*
 * Finds firmware records in the persistent storage through one shared instance, selecting them by
 * controller type, application type and application branch. Each list query builds a predicate
 * over FirmwareDto and runs it through the inherited GetItems with the client derived from the
 * optional LiteEditClient. SortListOfFirmwares then orders the results by name, with the newest
 * data version first within each name. GetFirmware takes the first exact match and fetches its
 * binary data in a second call, and lookups of extras are handed to FwExtrasHelper. Add, delete
 * and update forward directly to the inherited members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class FirmwareHelper : BaseLiteEditHelperClass
    {
        private static readonly FirmwareHelper Instance = new FirmwareHelper();

        private FirmwareHelper()
        { }

        protected override CoreObjectType DataType => CoreObjectType.Firmware;

        public static FirmwareHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Returns list of all the firmwares available in the PS
        /// </summary>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public List<FirmwareDto> GetAllFirmwares(LiteEditClient leClient = null)
        {
            Func<FirmwareDto, bool> del =
                t => true;

            return SortListOfFirmwares(GetItems(del, GetPsClientFromLiteEditClient(leClient)));
        }

        /// <summary>
        /// A null list is returned as null. Otherwise the list is sorted by Name and then by
        /// DtoFdDataVersion descending, so of two firmwares named "A" with versions 1.0 and 2.0,
        /// the 2.0 entry comes first.
        /// </summary>
        private List<FirmwareDto> SortListOfFirmwares(List<FirmwareDto> actualList)
        {
            if (actualList == null)
                return null;

            return
                actualList.OrderBy(fw => fw.Name)
                    .ThenByDescending(fw => fw.DtoFdDataVersion)
                    .ToList();
        }

        /// <summary>
        /// Returns list of firmwares which are compatible with this controller type, application type and app. branch set.
        /// </summary>
        /// <param name="controllerType"></param>
        /// <param name="applicationType"></param>
        /// <param name="applicationBranch"></param>
        /// <param name="zeroIsStandard"></param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public List<FirmwareDto> GetCompatibleFirmwares(byte controllerType, int applicationType, int applicationBranch,
            bool? zeroIsStandard = true, LiteEditClient leClient = null)
        {
            // When zeroIsStandard is true, which is the default, a requested branch of 0 is
            // searched as branch 1. For example, a call with branch 0 and no zeroIsStandard
            // argument matches branch 1 firmwares. A null or false zeroIsStandard leaves 0 as it
            // is.
            if (zeroIsStandard != null && (zeroIsStandard.Value && applicationBranch == 0))
                applicationBranch = 1;

            // A firmware matches when its own controller type, application type and branch all
            // equal the request. It also matches when any SuppControllers entry has the same
            // controller type and an application type and branch that are each either 0 or equal
            // to the requested value. So an entry of (controllerType, 0, 0) matches every
            // application and branch on that controller.
            Func<FirmwareDto, bool> del =
                t => (t.ControllerType == controllerType && t.ApplicationType == applicationType &&
                      t.ApplicationBranch == applicationBranch) ||
                     (t.SuppControllers != null && t.SuppControllers.Exists(
                         s => (s.ControllerType == controllerType &&
                               (s.ApplicationType == 0 || s.ApplicationType == applicationType) &&
                               (s.ApplicationBranch == 0 || s.ApplicationBranch == applicationBranch))));

            return SortListOfFirmwares(GetItems(del, GetPsClientFromLiteEditClient(leClient)));
        }

        /// <summary>
        /// Returns list of firmwares which are compatible with this controller type, application type and app. branch set.
        /// </summary>
        /// <param name="controllerType"></param>
        /// <param name="applicationType"></param>
        /// <param name="applicationBranch"></param>
        /// <param name="zeroIsStandard"></param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public List<FirmwareDto> GetFirmwares(byte controllerType, int? applicationType = null, int? applicationBranch = null, bool? zeroIsStandard = true, LiteEditClient leClient = null)
        {
            // This is the same zero-to-one rule as above. Because the branch is nullable here, a
            // null branch does not compare equal to 0 and stays null.
            if (zeroIsStandard != null && (zeroIsStandard.Value && applicationBranch == 0))
                applicationBranch = 1;

            // Works like GetCompatibleFirmwares, except that a null applicationType or
            // applicationBranch drops that criterion from both the direct match and the
            // SuppControllers match. GetFirmwares(ct) with no other arguments therefore returns
            // every firmware whose ControllerType is ct or which lists ct in SuppControllers.
            Func<FirmwareDto, bool> del =
                t => (t.ControllerType == controllerType && ((applicationType == null) || t.ApplicationType == applicationType.Value) &&
                      ((applicationBranch == null) || t.ApplicationBranch == applicationBranch.Value)) ||
                     (t.SuppControllers != null && t.SuppControllers.Exists(
                         s => (s.ControllerType == controllerType &&
                               (s.ApplicationType == 0 || applicationType == null || s.ApplicationType == applicationType.Value) &&
                               (s.ApplicationBranch == 0 || applicationBranch == null || s.ApplicationBranch == applicationBranch.Value))));

            return SortListOfFirmwares(GetItems(del, GetPsClientFromLiteEditClient(leClient)));
        }

        /// <summary>
        /// Gets firmware with its binary data
        /// </summary>
        /// <param name="controllerType"></param>
        /// <param name="applicationType"></param>
        /// <param name="applicationBranch"></param>
        /// <param name="data"></param>
        /// <param name="firmwareVersion"></param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public FirmwareDto GetFirmware(byte controllerType, int applicationType, int applicationBranch, Version firmwareVersion, out byte[] data, LiteEditClient leClient = null)
        {
            // Requires an exact match on controller type, application type and branch, plus a
            // DtoFdDataVersion equal to firmwareVersion. Unlike the list queries, SuppControllers
            // entries are not consulted.
            Func<FirmwareDto, bool> del =
                t => t.ControllerType == controllerType && t.ApplicationType == applicationType &&
                     t.ApplicationBranch == applicationBranch && t.DtoFdDataVersion == firmwareVersion;

            List<FirmwareDto> list = GetItems(del, GetPsClientFromLiteEditClient(leClient));

            // When nothing matches, both the returned item and the data are null.
            if (list == null || !list.Any())
            {
                data = null;
                return null;
            }

            // If several items match, the first one GetItems returned is used, since no sorting
            // happens here.
            FirmwareDto item = list.First();

            // The binary data is fetched in a separate call by the chosen item's Id.
            data = GetFirmwareData(item.Id, leClient);
            return item;
        }

        /// <summary>
        /// Gets Firmware extras and their Field data(for not image extras)
        /// Images should be loaded by <see cref="FenteVo.PersistentStorage.PSClient.LiteEdit3.ImageHelper.GetPssImages" />
        /// </summary>
        /// <param name="firmwareDto"></param>
        /// <param name="extrasFieldData"></param>
        /// <param name="typeOfExtraContent">Type of the extras to download</param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        public List<FwExtrasDto> GetFirmwareExtras(FirmwareDto firmwareDto, out List<byte[]> extrasFieldData, ExtraType? typeOfExtraContent, LiteEditClient leClient = null)
        {
            // Forwards to FwExtrasHelper.GetItemFwExtras with leClient moved ahead of the extra
            // type, and that call fills extrasFieldData.
            return FwExtrasHelper.GetInstance().GetItemFwExtras(firmwareDto, out extrasFieldData, leClient, typeOfExtraContent);
        }

        public byte[] GetFirmwareData(FirmwareDto item, LiteEditClient leClient = null)
        {
            // A null item gives null without contacting the store.
            if (item != null)
                return GetFirmwareData(item.Id, leClient);

            return null;
        }

        public byte[] GetFirmwareData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddFirmware(FirmwareDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteFirmware(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateFirmware(FirmwareDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
