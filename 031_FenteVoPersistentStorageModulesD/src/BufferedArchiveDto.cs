/*
 * Records a buffered archive: its serial number, configuration CRC and length, a flag for whether
 * the configuration is known, its last change time, hardware name and file extension. It persists
 * through the base controller DTO serialization with a current layout of 1.0.1. ArchiveExtension
 * is tied to 1.0.1 only and the other six keys to both 1.0 and 1.0.1, both when reading in the
 * serialization constructor and when writing in GetDtoObjectData. UpdateMe copies all seven
 * fields, then the base state and the controller id.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class BufferedArchiveDto : ControllerIdDto
    {
        /// <summary>
        /// As a Version, 1.0 is below 1.0.1 because its missing build counts as -1, so a context
        /// may request 1.0.
        /// </summary>
        private readonly Version _currentVersion = new Version(1, 0, 1);
        private static readonly Version Version1 = new Version(1, 0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        public uint SerialNumber { get; set; }
        public uint ConfigurationCrc { get; set; }
        public uint ConfigurationLength { get; set; }
        public bool IsKnownConfiguration { get; set; }
        public DateTime LastConfigurationChange { get; set; }
        public string HwName { get; set; }
        public string ArchiveExtension { get; set; }
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;
        public override bool CanBeAlone => true;

        public BufferedArchiveDto()
        {
            MyVersion = _currentVersion;
            Init();
        }

        public BufferedArchiveDto(Guid id) : base(id)
        {
            MyVersion = _currentVersion;
            Init();
        }

        public BufferedArchiveDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Init rebuilds the parent map, which is not part of the stream.
            Init();
            SpecificVersionUpdate(() => { ArchiveExtension = info.GetString("ArchiveExtension"); }, MyVersion,
                _currentVersion);

            SpecificVersionUpdate(() =>
            {
                SerialNumber = info.GetUInt32("SerialNumber");
                ConfigurationCrc = info.GetUInt32("ConfigurationCrc");
                ConfigurationLength = info.GetUInt32("ConfigurationLength");
                IsKnownConfiguration = info.GetBoolean("IsKnownConfiguration");
                LastConfigurationChange = info.GetDateTime("LastConfigurationChange");
                HwName = info.GetString("HwName");
                
            }, MyVersion, Version1, _currentVersion);
            
            // Stamps 1.0.1 after reading, so a later save defaults to the current layout.
            MyVersion = _currentVersion;
        }


        private void Init()
        {
            // GetMaxParentType returns this empty map for this type.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        public override bool UpdateMe(object item)
        {
            // Null or any other type returns false with no change.
            if (!(item is BufferedArchiveDto dto)) return false;

            SerialNumber = dto.SerialNumber;
            ConfigurationCrc = dto.ConfigurationCrc;
            ConfigurationLength = dto.ConfigurationLength;
            IsKnownConfiguration = dto.IsKnownConfiguration;
            LastConfigurationChange = dto.LastConfigurationChange;
            HwName = dto.HwName;
            ArchiveExtension = dto.ArchiveExtension;

            // The base update's result is not used; a matching type always returns true.
            base.UpdateMe(dto);
            UpdateContrId(dto);

            return true;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetDtoObjectData(info, context);
            
            var version = _currentVersion;
            // A DtoVersion of 1.0 is passed on as 1.0. A DtoVersion of 1.1 is above 1.0.1 and
            // leaves 1.0.1.
            if (context.Context is ContextInfo result && result.DtoVersion != null && result.DtoVersion <= _currentVersion)
            {
                version = result.DtoVersion;
            }
            
            SpecificVersionUpdate(() => { info.AddValue("ArchiveExtension", ArchiveExtension); },
                version, _currentVersion);

            SpecificVersionUpdate(() =>
            {
                info.AddValue("SerialNumber", SerialNumber);
                info.AddValue("ConfigurationCrc", ConfigurationCrc);
                info.AddValue("ConfigurationLength", ConfigurationLength);
                info.AddValue("IsKnownConfiguration", IsKnownConfiguration);
                info.AddValue("LastConfigurationChange", LastConfigurationChange);
                info.AddValue("HwName", HwName);
            }, version, Version1, _currentVersion);

        }
    }
}
