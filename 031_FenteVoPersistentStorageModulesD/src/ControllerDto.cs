using System;
using System.Linq;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents container for serializing controller in DTO. Derived from WsvItemDto.
    /// </summary>
    [Serializable]
    public class ControllerDto : WsvItemDto
    {
        private readonly System.Version _currentVersion = new System.Version(1,0);
        private HistoryType _historyTypeRead;
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        /// <summary>
        /// Gets or sets controller name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets history sample access source.
        /// </summary>
        public HistoryType HistoryTypeRead
            {
                get
                {
                    return _historyTypeRead;
                }
                set
                {
                    // CheckEnum guards the assigned value, so a stored value that fails the check
                    // surfaces here during load as well as on direct assignment.
                    _historyTypeRead = CheckEnum(value);
                }
            }

        /// <summary>
        /// Gets or sets value indicating whether gathering of history is enabled for this controller.
        /// </summary>
        public bool HistoryEnable { get; set; }

        /// <summary>
        /// Gets or sets value of controller type.
        /// </summary>
        public byte ControllerType { get; set; }

        /// <inheritdoc />
        public override bool CanBeAlone
        {
            get { return true; }
        }

        /// <summary>
        /// Gets max parent type
        /// </summary>
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ControllerDto()
        {
            // Init must run before MyVersion is set so defaults are in place for new instances.
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">
        /// Object id.
        /// </param>
        public ControllerDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the ControllerDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ControllerDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Fields are read only for version 1.0; any other stored version keeps the defaults
            // from Init.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(nameof(Name));
                HistoryTypeRead = (HistoryType)info.GetValue(nameof(HistoryTypeRead), typeof(HistoryType));
                HistoryEnable = info.GetBoolean(nameof(HistoryEnable));
                ControllerType = info.GetByte(nameof(ControllerType));
            }

            // The version is forced to current after reading, so a later save writes version 1.0
            // even when the data came from another version and was skipped.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            Name = string.Empty;
            HistoryTypeRead = HistoryType.ServiceTool;
            HistoryEnable = true;
            // Allowed parent types, each mapped to zero.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
                {
                    {CoreObjectType.Controller, 0},
                    {CoreObjectType.InstalledModule, 0},
                    {CoreObjectType.Site, 0}
                };
        }

        /// <inheritdoc />
        public override bool UpdateMe(object inputItem)
        {
            try
            {
                var dto = (ControllerDto)inputItem;
                Name = dto.Name;
                HistoryTypeRead = dto.HistoryTypeRead;
                HistoryEnable = dto.HistoryEnable;
                ControllerType = dto.ControllerType;
                // UpdateWsv copies the base data before the base UpdateMe runs.
                UpdateWsv(dto);
                base.UpdateMe(dto);
                return true;
            }
            catch
            {
                // A wrong input type or any failure in the copy returns false, but fields copied
                // before the failure stay changed.
                return false;
            }
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first, then this type's own fields.
            base.GetDtoObjectData(info, context);
            info.AddValue(nameof(Name), Name);
            info.AddValue(nameof(HistoryTypeRead), HistoryTypeRead);
            info.AddValue(nameof(HistoryEnable), HistoryEnable);
            info.AddValue(nameof(ControllerType), ControllerType);
        }
    }
}
