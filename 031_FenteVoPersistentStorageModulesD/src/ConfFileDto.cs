/*
 * Describes a configuration file entry: name, default extension, key name, group, created and
 * modified dates, a data version and a language LCID. The serialization constructor reads the
 * eight keys only when the MyVersion set by the base equals 1.0. GetDtoObjectData writes the same
 * eight keys unconditionally.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto 
{
    [Serializable]
    public class ConfFileDto : ItemDto, IDtoFdDataVersion, IDtoFdLanguage, IDtoFdDateCreated, IDtoFdDateModified
    {
        private readonly Version _currentVersion = new Version(1, 0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        public string Name { get; set; }
        public string DefaultExtension { get; set; }
        public string KeyName { get; set; }
        public string GroupConfFiles { get; set; }
        public DateTime FdDateCreated { get; set; }
        public DateTime FdDateModified { get; set; }
        public Version DtoFdDataVersion { get; set; }
        public int FdLanguageLcid { get; set; }
        public override bool CanBeAlone => true;
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        public ConfFileDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public ConfFileDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }
        
        
        public ConfFileDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Init();
            // The version must match 1.0 exactly. A stream stamped 1.0.0 or 1.1 leaves all eight
            // properties at their defaults, with dates at DateTime.MinValue and strings null.
            if (MyVersion == _currentVersion)
            {
                DefaultExtension = info.GetString("DefaultExtension");
                KeyName = info.GetString("KeyName");
                GroupConfFiles = info.GetString("GroupConfFiles");
                // The dates are read with GetValue and a cast, while the write side passes the
                // DateTime to AddValue under the same key.
                FdDateCreated = (DateTime) info.GetValue("FdDateCreated", typeof(DateTime));
                FdDateModified = (DateTime) info.GetValue("FdDateModified", typeof(DateTime));
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
                Name = info.GetString("Name");
                FdLanguageLcid = info.GetInt32("FdLanguageLcid");
            }
            
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            // GetMaxParentType returns this empty map for this type.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        public override bool UpdateMe(object item)
        {
            if (!(item is ConfFileDto dto)) return false;

            DefaultExtension = dto.DefaultExtension;
            KeyName = dto.KeyName;
            GroupConfFiles = dto.GroupConfFiles;
            FdDateCreated = dto.FdDateCreated;
            FdDateModified = dto.FdDateModified;
            DtoFdDataVersion = dto.DtoFdDataVersion;
            Name = dto.Name;
            FdLanguageLcid = dto.FdLanguageLcid;
            // Returns the base update's result. That result comes after the eight fields are
            // assigned, so a false from the base still leaves them changed.
            return base.UpdateMe(dto);
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key names must match the ones read in the serialization constructor.
            info.AddValue("DefaultExtension",DefaultExtension);
            info.AddValue("KeyName",KeyName);
            info.AddValue("GroupConfFiles",GroupConfFiles);
            info.AddValue("FdDateCreated",FdDateCreated);
            info.AddValue("FdDateModified",FdDateModified);
            info.AddValue("DtoFdDataVersion",DtoFdDataVersion);
            info.AddValue("Name", Name);
            info.AddValue("FdLanguageLcid", FdLanguageLcid);
        }
    }
}
