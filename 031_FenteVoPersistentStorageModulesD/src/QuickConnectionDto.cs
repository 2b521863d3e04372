/*
 * Holds a quick connection's name, history settings and modification time, and stores them through
 * a SerializationInfo under a layout version. Every constructor runs Init for defaults. The
 * serialization constructor then overwrites them only when the stored version is 1.0, and
 * GetDtoObjectData writes back the keys it reads. UpdateMe copies the same four fields from
 * another instance before handing over to the base.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a quick connection with its history settings.
    /// </summary>
    [Serializable]
    public class QuickConnectionDto : ItemDto, IDtoFdDateModified
    {
        /// <summary>
        /// Layout version this class reads and writes; a stored item with any other version keeps
        /// the Init defaults.
        /// </summary>
        private readonly Version _currentVersion = new Version(1, 0);
        private HistoryType _historyTypeRead;
        private HistoryEnabling _historyEnable;
        /// <summary>
        /// Created empty in Init and not serialized, so every instance, deserialized ones included,
        /// starts with an empty map.
        /// </summary>
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        public string Name { get; set; }

        public HistoryType HistoryTypeRead
        {
            get { return _historyTypeRead; }
            set { _historyTypeRead = CheckEnum(value); }
        }

        public HistoryEnabling HistoryEnable
        {
            get { return _historyEnable; }
            set { _historyEnable = CheckEnum(value); }
        }

        public DateTime FdDateModified { get; set; }

        public override bool CanBeAlone => true;

        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        public QuickConnectionDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public QuickConnectionDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public QuickConnectionDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(QuickConnectionDtoInfo.Name);
                HistoryTypeRead = (HistoryType)info.GetValue(QuickConnectionDtoInfo.HistoryTypeRead, typeof(HistoryType));
                HistoryEnable = (HistoryEnabling)info.GetValue(QuickConnectionDtoInfo.HistoryEnable, typeof(HistoryEnabling));
                FdDateModified = info.GetDateTime(nameof(FdDateModified));
            }
            // After this the item reports the current version, whatever version was stored.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            Name = string.Empty;
            HistoryTypeRead = HistoryType.ServiceTool;
            HistoryEnable = HistoryEnabling.ChildSelect;
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            // Any other type, or null, returns false and leaves this item unchanged.
            var inDto = item as QuickConnectionDto;
            if (inDto == null)
            {
                return false;
            }
            Name = inDto.Name;
            HistoryTypeRead = inDto.HistoryTypeRead;
            HistoryEnable = inDto.HistoryEnable;
            FdDateModified = inDto.FdDateModified;
            // Own fields are already copied when the base runs, so a false result from the base
            // still leaves them updated.
            return base.UpdateMe(inDto);
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(QuickConnectionDtoInfo.Name, Name);
            info.AddValue(QuickConnectionDtoInfo.HistoryTypeRead, HistoryTypeRead);
            info.AddValue(QuickConnectionDtoInfo.HistoryEnable, HistoryEnable);
            // The key is the property name, so renaming the property changes the key and stored
            // items no longer match it.
            info.AddValue(nameof(FdDateModified), FdDateModified);
        }
    }
}
