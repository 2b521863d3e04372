/*
 * Describes an archive: its name, build type, serial and chip identifiers, hardware property and
 * feature bytes, configuration formats and a list of connected modules. It moves through the base
 * DTO serialization with a versioned key layout. The serialization constructor lets the base read
 * its part and set MyVersion, then hands SpecificVersionUpdate two blocks of reads, each with the
 * versions it belongs to. The two date keys go with 1.1.0 only, and the rest go with both 1.0 and
 * 1.1.0. GetDtoObjectData writes the same blocks with the same version lists, and UpdateMe copies
 * another instance's state into this one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class ArchiveDto : ControllerIdDto, IDtoFdDateCreated, IDtoFdDateModified
    {
        /// <summary>
        /// This is an instance field, so each object carries its own 1.1.0. It is the version
        /// written by default and is stamped onto every instance after construction.
        /// </summary>
        private readonly Version _currentVersion = new Version(1, 1, 0);
        private static readonly Version Version1 = new Version(1, 0);

        private BuildTypes _buildType;
        private byte[] _hwProperties;
        private byte[] _hwFeatures;
        /// <summary>
        /// Backing store for GetMaxParentType; Init builds it.
        /// </summary>
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        public string Name { get; set; }
        public BuildTypes BuildType
        {
            get => _buildType;
            // Every assignment passes through the base CheckEnum, including the ones made while
            // deserializing and in UpdateMe.
            set => _buildType = CheckEnum(value);
        }
        public string SerialNumber { get; set; }
        public string IdString { get; set; }
        public Version HwVersionIdChipVersion { get; set; }
        public string HwNameIdChip { get; set; }
        public string AppCreated { get; set; }
        public string AppModified { get; set; }
        public string HwSerialNumberIdChip { get; set; }
        public byte[] HwProperties
        {
            get => _hwProperties;
            set => _hwProperties = value;
        }

        public byte[] HwFeatures
        {
            get => _hwFeatures;
            set => _hwFeatures = value;
        }

        public int ConfigurationFormat { get; set; }
        public int ConfigurationTerminalFormat { get; set; }
        public string PasswordDecode { get; set; }
        public List<ArchiveConnectedModule> ConnectedModules { get; set; }
        public override bool CanBeAlone => false;
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;
        public DateTime FdDateCreated { get; set; }
        public DateTime FdDateModified { get; set; }

        public ArchiveDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public ArchiveDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public ArchiveDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Init runs first so that ConnectedModules and the parent map are set before the
            // version blocks run.
            Init();
            SpecificVersionUpdate(() =>
            {
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdDateModified = info.GetDateTime("FdDateModified");
            }, MyVersion, _currentVersion);
            SpecificVersionUpdate(() =>
            {
                ConfigurationFormat = info.GetInt32("ConfigurationFormat");
                ConfigurationTerminalFormat = info.GetInt32("ConfigurationTerminalFormat");
                AppCreated = info.GetString("AppCreated");
                // The list is stored under the key "ArchiveConnectedModule", not under the
                // property name, and GetDtoObjectData must write that same key.
                ConnectedModules = (List<ArchiveConnectedModule>) info.GetValue("ArchiveConnectedModule", typeof(List<ArchiveConnectedModule>));
                HwFeatures = (byte[]) info.GetValue("HwFeatures", typeof(byte[]));
                HwNameIdChip = info.GetString("HwNameIdChip");
                HwProperties = (byte[]) info.GetValue("HwProperties", typeof(byte[]));
                HwSerialNumberIdChip = info.GetString("HwSerialNumberIdChip");
                HwVersionIdChipVersion = (Version) info.GetValue("HwVersionIdChipVersion", typeof(Version));
                IdString = info.GetString("IdString");
                Name = info.GetString("Name");
                PasswordDecode = info.GetString("PasswordDecode");
                AppModified = info.GetString("AppModified");
                SerialNumber = info.GetString("SerialNumber");
                BuildType = (BuildTypes) info.GetValue("BuildType", typeof(BuildTypes));
            }, MyVersion, Version1, _currentVersion);

            // After reading, the instance is marked 1.1.0 whatever version it came from. A later
            // save therefore uses the current layout unless a context asks for an older one.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            ConnectedModules = new List<ArchiveConnectedModule>();
            // Maps each of the three parent types to 1, and GetMaxParentType exposes this map.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
            {
                {CoreObjectType.Configuration, 1},
                {CoreObjectType.AstArchive, 1},
                {CoreObjectType.Customer, 1}
            };
        }

        public override bool UpdateMe(object item)
        {
            // Null or any other type returns false without touching this instance.
            if (!(item is ArchiveDto archiveDto)) return false;

            ConfigurationFormat = archiveDto.ConfigurationFormat;
            ConfigurationTerminalFormat = archiveDto.ConfigurationTerminalFormat;
            AppCreated = archiveDto.AppCreated;
            // These are reference assignments. Afterwards both instances share the same module
            // list and byte arrays, so a change made through one shows in the other.
            ConnectedModules = archiveDto.ConnectedModules;
            HwFeatures = archiveDto._hwFeatures;
            HwNameIdChip = archiveDto.HwNameIdChip;
            HwProperties = archiveDto.HwProperties;
            HwSerialNumberIdChip = archiveDto.HwSerialNumberIdChip;
            HwVersionIdChipVersion = archiveDto.HwVersionIdChipVersion;
            IdString = archiveDto.IdString;
            Name = archiveDto.Name;
            PasswordDecode = archiveDto.PasswordDecode;
            AppModified = archiveDto.AppModified;
            SerialNumber = archiveDto.SerialNumber;
            BuildType = archiveDto.BuildType;
            FdDateCreated = archiveDto.FdDateCreated;
            FdDateModified = archiveDto.FdDateModified;

            // Returns true whatever the base update does.
            UpdateContrId(archiveDto);
            base.UpdateMe(archiveDto);
            return true;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetDtoObjectData(info, context);
            
            var version = _currentVersion;
            // A ContextInfo with DtoVersion 1.0 makes 1.0 the version passed to both
            // SpecificVersionUpdate calls. A DtoVersion of 2.0 is above 1.1.0 and is ignored, as
            // is a null one, which leaves 1.1.0.
            if (context.Context is ContextInfo result && result.DtoVersion != null && result.DtoVersion <= _currentVersion)
            {
                version = result.DtoVersion;
            }
            
            SpecificVersionUpdate(() =>
            {
                info.AddValue("FdDateCreated", FdDateCreated);
                info.AddValue("FdDateModified", FdDateModified);
            }, version, _currentVersion);
            
            SpecificVersionUpdate(() =>
            {
                info.AddValue("ConfigurationFormat", ConfigurationFormat);
                info.AddValue("ConfigurationTerminalFormat", ConfigurationTerminalFormat);
                info.AddValue("AppCreated", AppCreated);
                info.AddValue("ArchiveConnectedModule", ConnectedModules);
                info.AddValue("HwFeatures", HwFeatures);
                info.AddValue("HwNameIdChip", HwNameIdChip);
                info.AddValue("HwProperties", HwProperties);
                info.AddValue("HwSerialNumberIdChip", HwSerialNumberIdChip);
                info.AddValue("HwVersionIdChipVersion", HwVersionIdChipVersion);
                info.AddValue("IdString", IdString);
                info.AddValue("Name", Name);
                info.AddValue("PasswordDecode", PasswordDecode);
                info.AddValue("AppModified", AppModified);
                info.AddValue("SerialNumber", SerialNumber);
                info.AddValue("BuildType", BuildType);
            }, version, Version1, _currentVersion);
        }
    }
}
