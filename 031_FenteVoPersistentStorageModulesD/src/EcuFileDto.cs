using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// DTO item representing ECU. Derived from ItemDto.
    /// </summary>
    [Serializable]
    public class EcuFileDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        private readonly System.Version _currentVersion = new System.Version(1,0);
        private EcuFileFormat _ecuFileFormat;
        private BusTypes _busType;
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        /// <summary>
        /// Gets or sets ECU name.
        /// </summary>
        public string EcuName { get; set; }

        /// <summary>
        /// Gets or sets ECU file name without extension.
        /// </summary>
        public string EcuFileNameWoutExtension { get; set; }

        /// <summary>
        /// Gets or sets ECU description.
        /// </summary>
        public string EcuDescription { get; set; }

        /// <summary>
        /// Gets or sets ECU file format.
        /// </summary>
        public EcuFileFormat EcuFileFormat
        {
            get
            {
                return _ecuFileFormat;
            }
            set
            {
                _ecuFileFormat = CheckEnum(value);
            }
        }

        /// <summary>
        /// Gets or sets ECU type.
        /// </summary>
        public int EcuType { get; set; }

        /// <summary>
        /// Gets or sets bus type.
        /// </summary>
        public BusTypes BusType
        {
            get
            {
                return _busType;
            }
            set
            {
                _busType = CheckEnum(value);
            }
        }

        /// <summary>
        /// Gets or sets date of ECU file creation.
        /// </summary>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        /// Gets or sets date of last ECU file modification.
        /// </summary>
        public DateTime FdDateModified { get; set; }

        /// <summary>
        /// Gets or sets data version.
        /// </summary>
        public System.Version DtoFdDataVersion { get; set; }

        /// <summary>
        /// Gets or sets protocol type.
        /// </summary>
        public int Protocol { get; set; }

        /// <summary>
        /// Gets or sets supported ECU modules.
        /// </summary>
        public int EcuModules { get; set; }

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
        public EcuFileDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">
        /// Object id.
        /// </param>
        public EcuFileDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the EcuDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public EcuFileDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Fields are read only for version 1.0; other versions keep defaults.
            if (MyVersion == _currentVersion)
            {
                EcuName = info.GetString(nameof(EcuName));
                EcuFileNameWoutExtension = info.GetString(nameof(EcuFileNameWoutExtension));
                EcuDescription = info.GetString(nameof(EcuDescription));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                FdDateModified = info.GetDateTime(nameof(FdDateModified));
                EcuType = info.GetInt32(nameof(EcuType));
                // Both stored enums pass through CheckEnum via their setters.
                BusType = (BusTypes)info.GetValue(nameof(BusType), typeof(BusTypes));
                DtoFdDataVersion = (System.Version)info.GetValue(nameof(DtoFdDataVersion), typeof(System.Version));
                EcuFileFormat = (EcuFileFormat)info.GetValue(nameof(EcuFileFormat), typeof(EcuFileFormat));
                Protocol = info.GetInt32(nameof(Protocol));
                EcuModules = info.GetInt32(nameof(EcuModules));
            }

            // Forced back to current version so a later save writes 1.0.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            // AppSwitchBoard and the ECU lists that hold the file (022's import, 025's EcuFileHelper), each mapped to zero.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int> {{CoreObjectType.AppSwitchBoard, 0}, {CoreObjectType.EcuList, 0}};
        }

        /// <inherited />
        public override bool UpdateMe(object item)
        {
            var fd = item as EcuFileDto;
            // Null or wrong type returns false with no changes made.
            if (fd == null)
            {
                return false;
            }
            EcuName = fd.EcuName;
            EcuFileNameWoutExtension = fd.EcuFileNameWoutExtension;
            EcuDescription = fd.EcuDescription;
            FdDateCreated = fd.FdDateCreated;
            FdDateModified = fd.FdDateModified;
            EcuType = fd.EcuType;
            BusType = fd.BusType;
            // The version object is shared with the source item.
            DtoFdDataVersion = fd.DtoFdDataVersion;
            EcuFileFormat = fd.EcuFileFormat;
            Protocol = fd.Protocol;
            EcuModules = fd.EcuModules;
            base.UpdateMe(fd);
            return true;
        }

        /// <summary>
        /// The base writer is not called; only these fields are written here.
        /// </summary>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(EcuName), EcuName);
            info.AddValue(nameof(EcuFileNameWoutExtension), EcuFileNameWoutExtension);
            info.AddValue(nameof(EcuDescription), EcuDescription);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(FdDateModified), FdDateModified);
            info.AddValue(nameof(EcuType), EcuType);
            info.AddValue(nameof(BusType), BusType);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
            // Enums are stored as their enum type and cast back on load.
            info.AddValue(nameof(EcuFileFormat), EcuFileFormat);
            info.AddValue(nameof(Protocol), Protocol);
            info.AddValue(nameof(EcuModules), EcuModules);
        }

    }
}
