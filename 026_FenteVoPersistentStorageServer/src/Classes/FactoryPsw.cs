using System;
using System.Collections.Generic;
using FenteVo.PersistentStorage.Server.PasswordManager;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.Cooperation.Logging;

namespace FenteVo.PersistentStorage.Server.Classes
{
    /// <summary>
    /// Factory for items whose passwords live in a separate password store; each item keeps a map
    /// from slot key to password id, and the store must stay in step with it.
    /// </summary>
    public class FactoryPsw<T> : AFactoryStd<T> where T : ItemDto, IEncryptData
    {
        private readonly IPasswordManager _pswManager;

        public FactoryPsw(IPersistentStorage persistentStorage, Guid module, CoreObjectType type, IPasswordManager passwordManager)
            : base(persistentStorage, module, type)
        {
            _pswManager = passwordManager;
            // InitIndex runs only after the password manager is assigned, since loading items can
            // call ItemLoadOperations, which needs it.
            InitIndex();
        }

        /// <summary>
        /// Metoda nacte pocet Dto.EncryptionData z PasswordManageru. Metoda je podprogramem metody Add v AFactoryStd
        /// </summary>
        /// <param name="item">objekt u ktereho se budou encryptdata nacitat</param>
        /// <returns>true - kladna odpoved, false - doslo kb chybe v komunikaci s password manager nebo item je null</returns>
        protected override bool ItemLoadOperations(T item)
        {
            // Without a password manager or a ready storage no password can be fetched, so the
            // load is reported as failed rather than leaving the item half filled.
            if ((_pswManager == null)
                || (Storage == null)
                || (Storage.Status != PSConstants.PSStatusType.Ready))
            {
                return false;
            }

            // GetEncryptId is cast to a map from slot key to password id; every slot is filled
            // from the password store.
            foreach (var passwordBindingInfo in (Dictionary<int, Guid>)item.GetEncryptId())
            {
                // The first slot that cannot be set stops the load; slots already filled stay set
                // on the item.
                if (!item.SetEncryptData(passwordBindingInfo.Key, _pswManager.GetPassword(passwordBindingInfo.Value), passwordBindingInfo.Value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Metoda vymaze v PasswordManageru vsechny Dto.EncryptData, ktere v novem objektu nebudou obsazene.
        /// </summary>
        /// <param name="actualData">stary zaznam z persistent storage</param>
        /// <param name="newData">novy zaznam z persistent storage</param>
        /// <returns>subprogram metody update Factory USPW</returns>
        private bool EncryptDataDeletedPmDel(Dictionary<int, EncryptData> actualData, Dictionary<int, EncryptData> newData)
        {
            // Only slots missing from the new data are removed from the password store; kept slots
            // stay, even if their id changed.
            foreach (var actPass in actualData)
            {
                if (!newData.ContainsKey(actPass.Key))
                {
                    // One failed delete stops the loop, so passwords removed before it stay
                    // removed.
                    if (!_pswManager.Del(actPass.Value.PasswordId))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Metoda prida do Passwordmanageru vsechny Dto.EncryptData, ktere v novem objektu jsou, starem ne.
        /// </summary>
        /// <param name="actualData">stary zaznam z persistent storage</param>
        /// <param name="newData">novy zaznam z persistent storage</param>
        /// <param name="item">zaznam z persistent storage</param>
        private List<Guid> EncryptDataAddedPmAdd(Dictionary<int, EncryptData> actualData, Dictionary<int, EncryptData> newData, T item)
        {
            // Collects the ids added to the password store, so the caller can roll them back if a
            // later step of the update fails.
            var forDelete = new List<Guid>();
            foreach (KeyValuePair<int, EncryptData> newPsw in newData)
            {
                var newPswId = newPsw.Value.PasswordId;
                if (!actualData.ContainsKey(newPsw.Key))
                {
                    // Add may assign a new id through ref; the item is then given that id so item
                    // and store agree.
                    if (!_pswManager.Add(ref newPswId, string.Empty, null, newPsw.Value.PasswordData) ||
                        !item.SetEncryptData(newPsw.Key, newPsw.Value.PasswordData, newPswId))
                    {
                        // On failure every password added so far in this call is removed and null
                        // is returned, so null means the store is back as it was.
                        DeleteAddedIds(forDelete);
                        return null;
                    }
                    forDelete.Add(newPswId);
                }
            }
            return forDelete;
        }

        /// <summary>
        /// Metoda v persistent storage vrati do puvodniho stavu vsechny Guidy EncryptData.
        /// </summary>
        /// <param name="actualData">stary zaznam z persistent storage</param>
        /// <param name="newData">novy zaznam z persistent storage</param>
        /// <param name="item">novy zaznam z persistent storage</param>
        private bool EncDataIdChangeBack(Dictionary<int, EncryptData> actualData, Dictionary<int, EncryptData> newData, T item)
        {
            // For slots present in both versions but with differing ids, the item gets its old id
            // back, keeping the existing password entry in use.
            foreach (var actPass in actualData)
            {
                if (newData.ContainsKey(actPass.Key) && (actPass.Value.PasswordId != newData[actPass.Key].PasswordId))
                {
                    if (!item.SetEncryptData(actPass.Key, newData[actPass.Key].PasswordData, actPass.Value.PasswordId))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Metoda updatuje vsechny Dto.EncryptData, ktere se zmenili.
        /// </summary>
        /// <param name="actualData">stary zaznam z persistent storage</param>
        /// <param name="item">novy zaznam z persistent storage</param>
        private bool EncryptDataChangedPmUpdate(Dictionary<int, EncryptData> actualData, T item)
        {
            foreach (var encryptData in (Dictionary<int, EncryptData>)item.GetAll())
            {
                // Compares the passwords by their ToString text; the old password may be null, the
                // new one must not be. A slot that is new, not in the old data, is skipped here.
                if ((actualData.ContainsKey(encryptData.Key)) && (encryptData.Value.PasswordData.ToString() != actualData[encryptData.Key].PasswordData?.ToString()))
                {
                    if (!_pswManager.ChangePsw(encryptData.Value.PasswordId, encryptData.Value.PasswordData))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Metoda Vymaze vsechny pouzite Id patrici Dto.EncryptData v PasswordManageru. Metoda se vyuziva hlavne z duvodu roolbacku v pripade neuspechu v metode Update.
        /// </summary>
        /// <param name="forDelete">Seznam Id, ktere se vymazou z PasswordManageru.</param>
        private void DeleteAddedIds(List<Guid> forDelete)
        {
            // Rollback is best effort: results of Del are ignored so one failure does not stop the
            // rest.
            foreach (var encryptDataId in forDelete)
            {
                _pswManager.Del(encryptDataId);
            }
        }

        /// <summary>
        /// Adds the item and puts its passwords into the password manager; the item keeps their ids.
        /// The added passwords are removed again when the item cannot be added.
        /// </summary>
        public override bool Add(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, byte[] fieldData = null)
        {
            var addedIds = EncryptDataAddedPmAdd(new Dictionary<int, EncryptData>(), ((T)item).GetAll(), (T)item);
            if (addedIds == null)
            {
                return false;
            }
            if (!base.Add(item, parents, fieldData))
            {
                DeleteAddedIds(addedIds);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the item with its passwords: kept slots keep their stored ids (their changed
        /// passwords are changed in the password manager), new slots are added, and slots the new
        /// item no longer has are deleted once the item is updated. The added passwords are
        /// removed again when the update fails.
        /// </summary>
        public override bool Update(object item, byte[] dataField = null)
        {
            var newItem = (T)item;
            var actItem = GetItem(newItem);
            if (actItem == null)
            {
                return base.Update(item, dataField);
            }
            // A copy, since the update changes the stored item's own map.
            var actualData = new Dictionary<int, EncryptData>(actItem.GetAll());
            var newData = newItem.GetAll();
            var addedIds = EncDataIdChangeBack(actualData, newData, newItem) ? EncryptDataAddedPmAdd(actualData, newData, newItem) : null;
            if (addedIds == null)
            {
                return false;
            }
            if (!EncryptDataChangedPmUpdate(actualData, newItem) || !base.Update(item, dataField))
            {
                DeleteAddedIds(addedIds);
                return false;
            }
            return EncryptDataDeletedPmDel(actualData, newData);
        }

        /// <summary>
        /// Metoda vymaze zaznam z persistent storage a vsechny s ni spojene Dto.EncryptData v password manageru.
        /// </summary>
        /// <param name="itemId">Id zaznamu v persistent storage</param>
        public override bool Delete(Guid itemId)
        {
            // The item is loaded before deleting so its password ids are known; after the base
            // delete they could no longer be read.
            var item = GetItem(itemId);
            if ((_pswManager == null)
                || (item == null)
                || (Storage == null)
                || (Storage.Status != PSConstants.PSStatusType.Ready))
            {
                return false;
            }

            foreach (var encryptDataId in (Dictionary<int, Guid>)item.GetEncryptId())
            {
                // Password deletions are not checked; the item is deleted even if some passwords
                // stay in the password store.
                _pswManager.Del(encryptDataId.Value);
            }

            return base.Delete(itemId);
        }

    }
}
