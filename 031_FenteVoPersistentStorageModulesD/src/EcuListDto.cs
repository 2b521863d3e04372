using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// DTO item representing ECU list. Derived from ItemDto.
    /// </summary>
    [Serializable]
    public class EcuListDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        private readonly System.Version _currentVersion = new System.Version(1,0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        /// <summary>
        /// Gets or sets ECU list name.
        /// </summary>
        public string EcuListName { get; set; }

        /// <summary>
        /// Gets or sets ECU list type.
        /// </summary>
        public int EcuListType { get; set; }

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
        public EcuListDto()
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
        public EcuListDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the EcuListDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public EcuListDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Fields are read only for version 1.0; other versions keep defaults.
            if (MyVersion == _currentVersion)
            {
                EcuListName = info.GetString(nameof(EcuListName));
                EcuListType = info.GetInt32(nameof(EcuListType));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                FdDateModified = info.GetDateTime(nameof(FdDateModified));
                DtoFdDataVersion = (System.Version)info.GetValue(nameof(DtoFdDataVersion), typeof(System.Version));
            }

            // Reset to the current version so the next save is tagged 1.0.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            // Empty map: no parent types are listed for ECU lists.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inherited />
        public override bool UpdateMe(object item)
        {
            var fd = item as EcuListDto;
            // Null or wrong type returns false and changes nothing.
            if (fd == null)
            {
                return false;
            }
            EcuListName = fd.EcuListName;
            EcuListType = fd.EcuListType;
            FdDateCreated = fd.FdDateCreated;
            FdDateModified = fd.FdDateModified;
            DtoFdDataVersion = fd.DtoFdDataVersion;
            // Own fields are copied first, then the base update runs.
            base.UpdateMe(fd);
            return true;
        }

        /// <summary>
        /// The base writer is not called here.
        /// </summary>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(EcuListName), EcuListName);
            info.AddValue(nameof(EcuListType), EcuListType);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(FdDateModified), FdDateModified);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
        }

    }
}
