/*
 * Retrieves firmware for extension modules from persistent storage, together with its binary field
 * data, and passes add, update and delete requests to the inherited item calls through one shared
 * instance. Lookups filter by module identification with a predicate given to GetItems. The
 * single-module lookup also filters by hardware version, keeps the highest data version, and then
 * reads that item's bytes in a second call. Extras for a module are delegated to FwExtrasHelper.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;
using System;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ModuleFirmwareHelper : BaseLiteEditHelperClass
    {
        //Using singleton here because nothing is in constructor...
        private static readonly ModuleFirmwareHelper Instance = new ModuleFirmwareHelper();

        protected override CoreObjectType DataType { get { return CoreObjectType.FwModule; } }

        private ModuleFirmwareHelper()
        {
        }

        public static ModuleFirmwareHelper GetInstance()
        {
            return Instance;
        }

        public List<FwModuleDto> GetModulesFws(int? identification = null, LiteEditClient leClient = null)
        {
            Func<FwModuleDto, bool> typeSelector = delegate (FwModuleDto x)
            {
                // A null identification lists every module firmware.
                return !identification.HasValue || x.Identification == identification.Value;
            };
            var modules = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            if (modules != null)
            {
                //Order by module name and module version descending
                return modules.OrderBy(fw => fw.Name).ThenByDescending(fw => fw.DtoFdDataVersion).ToList();
            }
            // A null result from GetItems is passed on as null, not as an empty list.
            return null;
        }

        public FwModuleDto GetModuleFw(int identification, out byte[] fieldData, Version hwVersion = null, LiteEditClient leClient = null)
        {
            Func<FwModuleDto, bool> typeSelector = delegate (FwModuleDto x)
            {
                // Items without a hardware version always pass. With hwVersion null, the right
                // side becomes the item's own version, so the test is always true. Otherwise the
                // item's hardware version must be at least hwVersion: an item for 2.1 passes a
                // request for 2.0 but not one for 3.0.
                return (x.Identification == identification) &&
                                        (x.HwVersion == null || x.HwVersion >= (hwVersion ?? x.HwVersion));
            };
            List<FwModuleDto> modules = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            if (modules == null || modules.Count == 0)
            {
                fieldData = null;
                return null;
            }

            FwModuleDto foundItem = null;
            foreach (var item in modules)
            {
                // Starting from null, the first item is always taken, and later items replace it
                // only when their data version is greater.
                if ((foundItem == null) || (foundItem.DtoFdDataVersion < item.DtoFdDataVersion))
                {
                    foundItem = item;
                }
            }
            // The bytes come from a separate read keyed by the chosen item's Id.
            fieldData = GetFieldData(foundItem.Id, GetPsClientFromLiteEditClient(leClient));
            return foundItem;
        }

        public List<FwExtrasDto> GetModuleFwExtras(FwModuleDto fwModule, out List<byte[]> extrasFieldData, ExtraType? typeOfExtraContent, LiteEditClient leClient = null)
        {
            return FwExtrasHelper.GetInstance().GetItemFwExtras(fwModule, out extrasFieldData, leClient, typeOfExtraContent);
        }

        public byte[] GetModuleFwData(FwModuleDto item, LiteEditClient leClient = null)
        {
            // A null item yields null without any storage read.
            if (item == null)
            {
                return null;
            }
            return GetModuleFwData(item.Id, leClient);
        }

        public byte[] GetModuleFwData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddFwModule(FwModuleDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteFwModule(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateFwModule(FwModuleDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
