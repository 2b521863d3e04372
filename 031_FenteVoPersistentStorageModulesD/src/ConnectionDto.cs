/*
 * Describes a connection to a controller: address, user, enable flag, and a selected connection
 * type with direct, internet, Airgate and HID settings. It also carries two secrets, the user
 * password and the access code, which live in a dictionary of EncryptData keyed by UserPasswordId
 * and AccessCodeId and are reached only through EncryptHelper. When saving, the dictionary is
 * always written under "dataPasswords" as a map of ids to Guids. When the context is a ContextInfo
 * with WcfSerialization set, the Password values are written as well. In that case the
 * serialization constructor reads the passwords directly instead of rebuilding the dictionary from
 * Guids.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class ConnectionDto : ControllerIdDto, IEncryptData
    {
        private readonly Version _currentVersion = new Version(1, 0);

        /// <summary>
        /// These ids are the keys into _dataPasswords. A saved Guid map is keyed by these numbers
        /// and read back under the same keys, so changing them breaks the secrets of existing data.
        /// </summary>
        public const int UserPasswordId = 0;
        public const int AccessCodeId = 1;
        /// <summary>
        /// Holds both secrets. Every access goes through EncryptHelper with this field passed by
        /// ref.
        /// </summary>
        private SerializableDictionary<int, EncryptData> _dataPasswords;
        private ConnectionTypes _selection;
        private ConnTypes _connType;
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        public string Name { get; set; }
        public uint ControllerAddress { get; set; }

        public Password AccessCode
        {
            // There is no backing field; both accessors go through the EncryptHelper wrappers at
            // the end of the class, as UserPassword's do.
            get => GetData(AccessCodeId);
            set => SetData(AccessCodeId, value);
        }
        public bool EnableConnection { get; set; }
        public string User { get; set; }

        public Password UserPassword
        {
            get => GetData(UserPasswordId);
            set => SetData(UserPasswordId, value);
        }
        

        public ConnectionTypes Selection
        {
            get => _selection;
            // Every assignment passes through the base CheckEnum, including the ones made while
            // deserializing and in UpdateMe.
            set => _selection = CheckEnum(value);
        }

        public ConnDirect Direct { get; set; }
        public ConnInternet Internet { get; set; }
        public ConnAirgate Airgate { get; set; }
        public ConnHid Hid { get; set; }
        public bool IsEditedByUser { get; set; }
        public ConnTypes ConnType
        {
            get => _connType;
            set => _connType = CheckEnum(value);
        }
        public int AppTypeCreated { get; set; }
        public override bool CanBeAlone => false;
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;
        
        public ConnectionDto()
        {
            Init();
            MyVersion = _currentVersion;
        }
        public ConnectionDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public ConnectionDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Init must run first, because the non-WCF branch adds to _dataPasswords and Init is
            // what creates it.
            Init();
            var contextInfo = context.Context as ContextInfo;
            if (MyVersion == _currentVersion)
            {
                ControllerAddress = info.GetUInt32("ControllerAddress");
                User = info.GetString("User");
                Selection = (ConnectionTypes) info.GetValue("Selection", typeof(ConnectionTypes));
                Direct = (ConnDirect) info.GetValue("Direct", typeof(ConnDirect));
                Internet = (ConnInternet) info.GetValue("Internet", typeof(ConnInternet));
                Airgate = (ConnAirgate) info.GetValue("Airgate", typeof(ConnAirgate));
                Hid = (ConnHid)info.GetValue("Hid", typeof(ConnHid));
                AppTypeCreated = info.GetInt32("AppTypeCreated");
                Name = info.GetString("Name");
                // The key comes from the DtoObjectsInfo.ConnectionDtoInfo.EnableConnection
                // constant, and GetDtoObjectData writes it with the same constant.
                EnableConnection = info.GetBoolean(DtoObjectsInfo.ConnectionDtoInfo.EnableConnection);
                IsEditedByUser = info.GetBoolean("IsEditedByUser");
                ConnType = (ConnTypes) info.GetValue("ConnType", typeof(ConnTypes));
                
                if (contextInfo != null && contextInfo.WcfSerialization)
                {
                    // A null stored value is replaced with a new Password built from an empty
                    // string before the setter stores it.
                    UserPassword = (Password) info.GetValue("UserPassword", typeof(Password)) ?? new Password("");
                    AccessCode = (Password) info.GetValue("AccessCode", typeof(Password)) ?? new Password("");
                }
                else
                {
                    // Each entry is rebuilt from its stored Guid alone, and its key is kept as is,
                    // for example 0 for the user password.
                    var dataPasswords = (SerializableDictionary<int, Guid>) info.GetValue("dataPasswords", typeof(SerializableDictionary<int, Guid>));
                    foreach (var kv in dataPasswords)
                    {
                        _dataPasswords.Add(kv.Key, new EncryptData(kv.Value));
                    }
                }
            }
            // Stamps 1.0 whether or not the fields were read.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            _dataPasswords = new SerializableDictionary<int, EncryptData>();
            // Maps Customer, Configuration and Profile each to 0.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
            {
                {CoreObjectType.Customer, 0},
                {CoreObjectType.Configuration, 0},
                {CoreObjectType.Profile, 0}
            };
        }

        public override bool UpdateMe(object item)
        {
            if (!(item is ConnectionDto dto)) return false;

            ControllerAddress = dto.ControllerAddress;
            // Goes through both getter and setter, so the secrets pass via EncryptHelper instead
            // of this instance taking the other's dictionary.
            AccessCode = dto.AccessCode;
            User = dto.User;
            UserPassword = dto.UserPassword;
            Selection = dto.Selection;
            Direct = dto.Direct;
            Internet = dto.Internet;
            Airgate = dto.Airgate;
            Hid = dto.Hid;
            AppTypeCreated = dto.AppTypeCreated;
            Name = dto.Name;
            EnableConnection = dto.EnableConnection;
            IsEditedByUser = dto.IsEditedByUser;
            ConnType = dto.ConnType;

            UpdateContrId(dto);
            base.UpdateMe(dto);
            return true;
        }

        [SuppressMessage("ReSharper", "PossibleInvalidCastExceptionInForeachLoop")]
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetDtoObjectData(info, context);
            info.AddValue("ControllerAddress", ControllerAddress);
            info.AddValue("User", User);
            info.AddValue("Selection", Selection);
            info.AddValue("Direct", Direct);
            info.AddValue("Internet", Internet);
            info.AddValue("Airgate", Airgate);
            info.AddValue("Hid", Hid);
            // Written for every context, so a WCF stream carries both the Guid map and the plain
            // passwords.
            info.AddValue("dataPasswords", GetEncryptId());
            info.AddValue("AppTypeCreated", AppTypeCreated);
            info.AddValue("Name", Name);
            info.AddValue(DtoObjectsInfo.ConnectionDtoInfo.EnableConnection, EnableConnection);
            info.AddValue("IsEditedByUser", IsEditedByUser);
            info.AddValue("ConnType", ConnType);
            // The Password values are added only for WCF serialization; any other stream holds
            // just the Guids.
            if (context.Context is ContextInfo contextInfo && contextInfo.WcfSerialization)
            {
                info.AddValue("UserPassword", UserPassword);
                info.AddValue("AccessCode", AccessCode);
            }
        }
        
        /// <summary>
        /// These wrappers pass _dataPasswords by ref, so EncryptHelper may replace the dictionary
        /// instance itself.
        /// </summary>
        private Password GetData(int internalId) => EncryptHelper.GetData(ref _dataPasswords, internalId);
        private void SetData(int internalId, Password value) => EncryptHelper.SetData(ref _dataPasswords, internalId, value);
        public SerializableDictionary<int, Guid> GetEncryptId() => EncryptHelper.GetEncryptId(ref _dataPasswords);
        public SerializableDictionary<int, Password> GetEncryptData() => EncryptHelper.GetEncryptData(ref _dataPasswords);
        public SerializableDictionary<int, EncryptData> GetAll() => EncryptHelper.GetAll(ref _dataPasswords);
        public bool SetEncryptData(int internalId, Password passwordData, System.Guid passwordId = new System.Guid()) => EncryptHelper.SetEncryptData(ref _dataPasswords, internalId, passwordData, passwordId);

    }
}
