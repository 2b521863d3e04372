using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Reprezents a font
    /// </summary>
    [Serializable]
    public class FontDto : ItemDto, IDtoFdDataVersion, IDtoFdFileName
    {
        private readonly Version _currentVersion = new Version(1, 0);

        SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        /// <summary>
        /// Gets the indication if DTO can be stored in DB as row
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be stored as row; otherwise, <c>false</c>.
        /// </value>
        public override bool CanBeAlone { get { return true; } }

        /// <summary>
        ///   Gets or sets the name of file
        /// </summary>
        /// <value>
        ///   The name of file
        /// </value>
        public string FdFileName { get; set; }

        /// <summary>
        ///   Gets or sets font format
        /// </summary>
        /// <value>
        ///   The font format
        /// </value>
        public byte FontFormat { get; set; }

        /// <summary>
        ///   Gets the maximum parent type.
        /// </summary>
        /// <value>
        ///   The maximum parent type.
        /// </value>
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        /// <summary>
        ///   Gets or sets the fonts size
        /// </summary>
        /// <value>
        ///   The size.
        /// </value>
        public Resolution Size { get; set; }

        /// <summary>
        ///   Gets or sets the data version.
        /// </summary>
        /// <value>
        ///   The data version.
        /// </value>
        public Version DtoFdDataVersion { get; set; }

        #region Construction

        /// <summary>
        ///   Constructor
        /// </summary>
        public FontDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="id">Item's Id</param>
        public FontDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor for deserialization.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public FontDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();

            // Only an exact match with 1.0 reads the fields; any other stored version leaves the
            // Init defaults in place.
            if (MyVersion == _currentVersion)
            {
                Size = info.GetValue("Size", typeof(Resolution)) as Resolution;
                FdFileName = info.GetString("FdFileName");
                FontFormat = info.GetByte("FontFormat");
                DtoFdDataVersion = info.GetValue("DtoFdDataVersion", typeof(Version)) as Version;
            }

            // The version is stamped after the read so that later serialization writes the current
            // format.
            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Sets default values of properties
        /// </summary>
        private void Init()
        {
            // These defaults remain whenever the stream version does not match.
            FdFileName = string.Empty;
            DtoFdDataVersion = null;
            FontFormat = 0x00;
            Size = null;
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Updates the dto object
        /// </summary>
        /// <param name="inputItem"> Source DTO </param>
        /// <returns> True if update was success</returns>
        public override bool UpdateMe(object inputItem)
        {
            try
            {
                // The cast throws for a wrong type or null, and the catch turns that into false;
                // no field is assigned before the cast succeeds.
                FontDto font = (FontDto)inputItem;

                Size = font.Size;
                FdFileName = font.FdFileName;
                FontFormat = font.FontFormat;
                DtoFdDataVersion = font.DtoFdDataVersion;

                base.UpdateMe(font);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        ///   Gets the object data.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is not written here and no version gating applies, so every call emits all
            // four fields.
            info.AddValue("FdFileName", FdFileName);
            info.AddValue("FontFormat", FontFormat);
            info.AddValue("Size", Size);
            info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
        }

        #endregion
    }
}
