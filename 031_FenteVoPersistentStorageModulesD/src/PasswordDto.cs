/*
 * Stores a user name, a password identifier and a Password as an ItemDto, keeping the password
 * inside a map from internal ids to EncryptData that the EncryptHelper calls read and change.
 * Serialization has two forms chosen by ContextInfo.WcfSerialization: when set, the Password
 * object itself is written and read through Pass; otherwise only the map of internal ids to Guids
 * is written, and loading rebuilds entries that carry just those Guids with no Password.
 * Deserialization reads these fields only when the stored MyVersion is 1.0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Implementation of password item for persistent storage module
    /// </summary>
    [Serializable]
    public class PasswordDto : ItemDto, IEncryptData
    {
        #region Statics

        /// <summary>
        /// Internal key under which Pass is kept in _dataPasswords.
        /// </summary>
        public const int PasswordId = 0;

        [NonSerialized]
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #endregion

        #region Own Properties

        public string UserName { get; set; }

        /// <summary>
        /// Encrypting password class
        /// </summary>
        public Password Pass
        {
            get
            {
                return GetData(PasswordId);
            }
            set
            {
                SetData(PasswordId, value);
            }
        }

        public string PasswordIdent { get; set; }

        #endregion

        /// <inheritdoc />
        public override bool CanBeAlone
        {
            get { return true; }
        }

        /// <inheritdoc />
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        private readonly Version _currentVersion = new Version(1, 0);
        /// <summary>
        /// Keyed by internal id; every constructor replaces this instance through Init.
        /// </summary>
        private SerializableDictionary<int,EncryptData> _dataPasswords = new SerializableDictionary<int, EncryptData>();

        public PasswordDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public PasswordDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public PasswordDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Init must run before the map is filled below, since it replaces _dataPasswords with
            // an empty map.
            Init();
            var ctx = context.Context as ContextInfo;

            if (MyVersion == _currentVersion)
            {
                UserName = info.GetString("UserName");
                PasswordIdent = info.GetString("PasswordIdent");

                // Must take the same branch as GetDtoObjectData, because the two forms use
                // different keys, Pass and dataPasswords.
                if (ctx != null && ctx.WcfSerialization)
                {
                    Pass = (Password)info.GetValue("Pass", typeof(Password));
                }
                else
                {
                    foreach (var keyPasswordPair in (Dictionary<int, Guid>)info.GetValue("dataPasswords", typeof(Dictionary<int, Guid>)))
                    {
                        // Each entry keeps only the stored Guid; its Password part is null until
                        // set again, for example through SetEncryptData.
                        _dataPasswords.Add(keyPasswordPair.Key, new EncryptData(keyPasswordPair.Value, null));
                    }
                }
            }

            MyVersion = _currentVersion;
        }

        private void Init()
        {
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
            _dataPasswords = new SerializableDictionary<int, EncryptData>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            var inDto = item as PasswordDto;

            if (inDto == null)
            {
                return false;
            }

            UserName = inDto.UserName;
            // The Password the source returns for PasswordId is passed to this object's SetData
            // under the same key; other internal ids of either map are not copied.
            Pass = inDto.Pass;
            PasswordIdent = inDto.PasswordIdent;
            base.UpdateMe(inDto);

            return true;
        }

        /// <inheritdoc />
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("UserName", UserName);
            info.AddValue("PasswordIdent", PasswordIdent);

            var ctx = context.Context as ContextInfo;

            if (ctx != null && ctx.WcfSerialization)
            {
                info.AddValue("Pass", Pass);
            }
            else
            {
                // Writes only the id-to-Guid pairs from GetEncryptId, never the Password data.
                info.AddValue("dataPasswords", GetEncryptId());
            }
        }

        private Password GetData(int internalId)
        {
            return EncryptHelper.GetData(ref _dataPasswords, internalId);
        }
        private void SetData(int internalId, Password value)
        {
            EncryptHelper.SetData(ref _dataPasswords, internalId, value);
        }
        /// <summary>
        /// Return all guidPasswords
        /// </summary>
        public SerializableDictionary<int, Guid> GetEncryptId()
        {
            return EncryptHelper.GetEncryptId(ref _dataPasswords);
        }
        /// <summary>
        /// Return all decoding data
        /// </summary>
        public SerializableDictionary<int, Password> GetEncryptData()
        {
            return EncryptHelper.GetEncryptData(ref _dataPasswords);
        }
        /// <summary>
        /// Return all encrypt data
        /// </summary>
        /// <returns></returns>
        public SerializableDictionary<int, EncryptData> GetAll()
        {
            return EncryptHelper.GetAll(ref _dataPasswords);
        }
        /// <summary>
        /// Set data by id by passwordData and return if is succesfuly
        /// </summary>
        /// <param name="internalId"></param>
        /// <param name="passwordData"></param>
        /// <param name="passwordId"></param>
        /// <returns></returns>
        public bool SetEncryptData(int internalId, Password passwordData, Guid passwordId = new Guid())
        {
            // passwordId defaults to Guid.Empty when omitted.
            return EncryptHelper.SetEncryptData(ref _dataPasswords, internalId, passwordData, passwordId);
        }
    }
}
