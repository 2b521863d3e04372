using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents container for serializing curves in DTO.
    /// </summary>
    [Serializable]
    public class CurvesDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated
    {
        private readonly System.Version _currentVersion = new System.Version(1,0);
        private CurveTypes _curveType;
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        /// <summary>
        /// Gets or sets name of curve.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets curve dataset type.
        /// </summary>
        public CurveTypes CurveType
            {
                get
                {
                    return _curveType;
                }
                set
                {
                    _curveType = CheckEnum(value);
                }
            }

        /// <summary>
        /// Gets or sets curve recording date.
        /// </summary>
        public DateTime FdDateCreated { get; set; }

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
        public CurvesDto()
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
        public CurvesDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the CurveDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public CurvesDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Only version 1.0 data is read; other versions keep the Init defaults, including a
            // creation date of the moment of loading.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(nameof(Name));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                CurveType = (CurveTypes)info.GetValue(nameof(CurveType), typeof(CurveTypes));
                DtoFdDataVersion = (System.Version)info.GetValue(nameof(DtoFdDataVersion), typeof(System.Version));
            }
            MyVersion = _currentVersion;

        }

        private void Init()
        {
            Name = string.Empty;
            // DateTime.Now is local time and is taken at each construction, including during
            // deserialization.
            FdDateCreated = DateTime.Now;
            CurveType = CurveTypes.Other;
            // A null data version means none has been set.
            DtoFdDataVersion = null;
            // Empty map: no parent types are listed for curves.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object inputItem)
        {
            try
            {
                var dto = (CurvesDto)inputItem;
                Name = dto.Name;
                FdDateCreated = dto.FdDateCreated;
                CurveType = dto.CurveType;
                DtoFdDataVersion = dto.DtoFdDataVersion;
                // Own fields are copied before the base update.
                base.UpdateMe(dto);
                return true;
            }
            catch
            {
                // Any failure returns false; fields already copied before the failure stay
                // changed.
                return false;
            }
        }

        /// <summary>
        /// Unlike ControllerDto, this does not call the base writer, so only these four fields are
        /// written here.
        /// </summary>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Name), Name);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(CurveType), CurveType);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
        }
    }
}
