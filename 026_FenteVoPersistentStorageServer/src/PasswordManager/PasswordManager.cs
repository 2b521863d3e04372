using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorage.Server.Properties;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.PasswordManager
{
    /// <summary>
    /// Keeps passwords in their own storage module: the general information of each in an XML index,
    /// the password itself AES-encrypted in an item of the same id. Key and vector are kept in the
    /// registry under the parametrization's base key.
    /// </summary>
    public sealed class PasswordManager : IPasswordManager
    {
        private const string ModuleUri = "passwordManager";
        private const string ModuleExtension = "psw";
        private const string AesKeyName = "PmKey";
        private const string AesVectorName = "PmVector";
        /// <summary>
        /// Fixed, so the same module is found again on every start. A different id would not reach
        /// the passwords already stored.
        /// </summary>
        private static readonly Guid ModuleId = new Guid("7c1f5d3a-2b8e-4f61-9a0d-5e3c8b7a4f12");

        private readonly IPersistentStorage _storage;
        private readonly PmItemWorker _worker;
        private readonly byte[] _key;
        private readonly byte[] _vector;

        public PmConstants.PmOperationStatus LastOperationStatus { get; private set; }

        public PasswordManager(IPersistentStorage storage)
        {
            _storage = storage;
            // With null or unready storage, worker, key and vector stay null, and every operation
            // then fails in Check with NotReadyPS.
            if (storage == null || storage.Status != PSConstants.PSStatusType.Ready)
            {
                LastOperationStatus = storage == null ? PmConstants.PmOperationStatus.NullPS : PmConstants.PmOperationStatus.NotReadyPS;
                return;
            }
            // Registers the module only when it is not yet registered.
            if (!storage.IsModuleRegistred(ModuleId) && !storage.RegisterPSModule(ModuleUri, ModuleExtension, ModuleId))
            {
                LastOperationStatus = PmConstants.PmOperationStatus.ModuleNotRegistered;
                storage.LogObjectMessage(this, Resources.rsPMCanNotRegisterOnPS, LogLevel.Error);
                return;
            }
            _worker = new PmItemWorker(storage, ModuleId, Guid.Empty) { MessageLogger = storage.LogObjectMessage };
            // A 32-byte key gives AES-256; the 16-byte vector matches the AES block size.
            _key = GetAesValue(AesKeyName, 32, Resources.rsPMErrorAesKey);
            _vector = GetAesValue(AesVectorName, 16, Resources.rsPMErrorAesVector);
        }

        public bool IsPasswordManagerPrepared()
        {
            return _worker != null && _key != null && _vector != null;
        }

        public bool Add(ref Guid pswId, string userName, Guid[] roles, Password password)
        {
            if (!Check(Resources.rsPMCkeckErrorAdd)) return false;
            if (password == null)
            {
                LastOperationStatus = PmConstants.PmOperationStatus.ItemEmpty;
                return false;
            }
            var data = Encrypt(password);
            // The index entry is written before the encrypted bytes.
            if (data == null || !_worker.Add(ref pswId, userName, roles)) return false;
            if (_storage.SaveItemBytes(ModuleId, ref pswId, data)) return true;
            // If the bytes cannot be saved, the index entry is removed again, so no index entry is
            // left without its password.
            _worker.Del(pswId);
            LastOperationStatus = PmConstants.PmOperationStatus.PersistentStorageError;
            return false;
        }

        public bool Update(Guid pswId, string userName, Guid[] roles)
        {
            return Check(Resources.rsPMCkeckErrorUpdate) && Found(pswId) && _worker.Update(pswId, userName, roles);
        }

        public bool Del(Guid pswId)
        {
            return Check(Resources.rsPMCkeckErrorDel) && Found(pswId) && _worker.Del(pswId) && _storage.RemoveItem(ModuleId, pswId);
        }

        public bool ChangePsw(Guid pswId, Password password)
        {
            if (!Check(Resources.rsPMCkeckErrorChange) || !Found(pswId)) return false;
            var data = password == null ? null : Encrypt(password);
            // Only the encrypted bytes change; the index entry keeps its user name and roles. A
            // null password gives false.
            return data != null && _storage.UpdateItemBytes(ModuleId, pswId, data);
        }

        public Guid[] Select(Guid pswId, string userName = null, Guid[] roles = null)
        {
            return Check(Resources.rsPMCkeckErrorSelect) ? Intersect(_worker.SelectId(pswId), userName, roles) : null;
        }

        public Guid[] Select(string userName = null, Guid[] roles = null)
        {
            return Check(Resources.rsPMCkeckErrorSelect) ? Intersect(_worker.SelectAll(), userName, roles) : null;
        }

        public Password GetPassword(Guid pswId)
        {
            if (!Check(Resources.rsPMCkeckErrorGet) || !Found(pswId)) return null;
            var data = _storage.GetItemBytes(ModuleId, pswId);
            if (data == null) return null;
            try
            {
                using (var aes = Aes.Create())
                using (var decryptor = aes.CreateDecryptor(_key, _vector))
                {
                    // Encoding.Unicode must match Encrypt, or the decrypted text comes back
                    // garbled.
                    return new Password(Encoding.Unicode.GetString(decryptor.TransformFinalBlock(data, 0, data.Length)));
                }
            }
            catch (CryptographicException e)
            {
                LastOperationStatus = PmConstants.PmOperationStatus.AesError;
                _storage.LogObjectMessage(this, string.Format(Resources.rsPMErrorAesText, e.Message), LogLevel.Error);
                return null;
            }
        }

        public bool GetGeneralInfo(Guid pswId, out string userName, out Guid[] roles)
        {
            userName = null;
            roles = null;
            // There is no Found check here, so a missing id shows only in the worker's return
            // value.
            return Check(Resources.rsPMCkeckErrorGet) && _worker.GetGeneralInfo(pswId, out userName, out roles);
        }

        public void Dispose()
        {
            _worker?.Dispose();
        }

        private Guid[] Intersect(Guid[] ids, string userName, Guid[] roles)
        {
            if (ids == null) return null;
            // A null from the worker counts as no matches, which empties the intersection.
            if (userName != null) ids = ids.Intersect(_worker.SelectUserName(userName) ?? new Guid[0]).ToArray();
            if (roles != null) ids = ids.Intersect(_worker.SelectRoles(roles) ?? new Guid[0]).ToArray();
            // An empty result is returned as null, never as an empty array.
            return ids.Length == 0 ? null : ids;
        }

        private bool Check(string errorFormat)
        {
            // Reset at the start of every operation; later steps overwrite it on failure.
            LastOperationStatus = PmConstants.PmOperationStatus.Successfull;
            if (IsPasswordManagerPrepared() && _storage.Status == PSConstants.PSStatusType.Ready) return true;
            LastOperationStatus = PmConstants.PmOperationStatus.NotReadyPS;
            // _storage can be null when the constructor got no storage.
            _storage?.LogObjectMessage(this, string.Format(errorFormat, Resources.rsPMNotReadyPS), LogLevel.Error);
            return false;
        }

        private bool Found(Guid pswId)
        {
            if (_worker.SelectId(pswId) != null) return true;
            LastOperationStatus = PmConstants.PmOperationStatus.ItemNotFound;
            return false;
        }

        private byte[] Encrypt(Password password)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(_key, _vector))
            {
                var text = Encoding.Unicode.GetBytes(password.ToString());
                return encryptor.TransformFinalBlock(text, 0, text.Length);
            }
        }

        /// <summary>
        /// Reads the AES key or vector from the registry, creating it on first use.
        /// </summary>
        private byte[] GetAesValue(string name, int length, string error)
        {
            string record;
            if (IoLayerHelper.GetRecordFromRegistry(_storage, name, out record))
            {
                try
                {
                    // A null record means the value is not stored yet, so it is created. A stored
                    // value of the wrong length, or one that is not Base64, is left as it is and
                    // gives AesError.
                    if (record != null)
                    {
                        var value = Convert.FromBase64String(record);
                        if (value.Length == length) return value;
                    }
                    else
                    {
                        var value = new byte[length];
                        // The value comes from a cryptographic random number generator.
                        using (var random = RandomNumberGenerator.Create()) random.GetBytes(value);
                        if (IoLayerHelper.AddRecordToRegistry(_storage, name, Convert.ToBase64String(value))) return value;
                    }
                }
                catch (FormatException)
                {
                }
            }
            LastOperationStatus = PmConstants.PmOperationStatus.AesError;
            _storage.LogObjectMessage(this, error, LogLevel.Error);
            return null;
        }
    }
}
