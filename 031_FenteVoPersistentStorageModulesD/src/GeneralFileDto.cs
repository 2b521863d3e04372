using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a document with any type
    /// </summary>
    [Serializable]
    public class GeneralFileDto : ItemDto, IDtoFdDataVersion,
        IDtoFdDateCreated, IDtoFdDateModified, IDtoFdFileName
    {
        private readonly Version _currentVersion = new Version(1, 0);

        SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #region Properties

        /// <summary>
        ///   Gets or sets the name.
        /// </summary>
        /// <value>
        ///   The name.
        /// </value>
        public String Name { get; set; }

        /// <summary>
        ///   Gets or sets the name of file
        /// </summary>
        /// <value>
        ///   The name of file
        /// </value>
        public string FdFileName { get; set; }

        /// <summary>
        ///   Gets the group of file
        /// </summary>
        /// <value>
        ///   The group of file
        /// </value>
        public string FileGroup { get; set; }

        /// <summary>
        ///   Gets or sets the date of file creation
        /// </summary>
        /// <value>
        ///   The FD date created.
        /// </value>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        ///   Gets or sets the date and time of last file modification.
        /// </summary>
        /// <value>
        ///   The FD date modified.
        /// </value>
        public DateTime FdDateModified { get; set; }

        /// <summary>
        /// Gets or sets the file format version
        /// </summary>
        /// <value>
        ///   The data version.
        /// </value>
        public Version DtoFdDataVersion { get; set; }

        /// <summary>
        ///   Gets the indication if DTO can be stored in DB as row
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be stored as row; otherwise, <c>false</c>.
        /// </value>
        public override bool CanBeAlone { get { return true; } }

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

        #endregion

        #region Construction

        /// <summary>
        ///   Constructor
        /// </summary>
        public GeneralFileDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="id">Item's Id</param>
        public GeneralFileDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor for deserialization.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public GeneralFileDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Init();

            // Reads happen only when the stored version equals 1.0; otherwise the empty strings
            // and current dates from Init remain.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString("Name");
                FdFileName = info.GetString("FdFileName");
                FileGroup = info.GetString("FileGroup");
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdDateModified = info.GetDateTime("FdDateModified");
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
            }

            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Sets default values of properties
        /// </summary>
        private void Init()
        {
            Name = string.Empty;
            FdFileName = string.Empty;
            FileGroup = string.Empty;
            // Modified starts equal to Created, so a fresh item has a single timestamp.
            FdDateCreated = DateTime.Now;
            FdDateModified = FdDateCreated;
            DtoFdDataVersion = null;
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
                // A wrong type or null throws, and the catch reports false; no partial copy
                // happens before the cast.
                GeneralFileDto document = (GeneralFileDto)inputItem;

                Name = document.Name;
                FdFileName = document.FdFileName;
                FileGroup = document.FileGroup;
                FdDateCreated = document.FdDateCreated;
                FdDateModified = document.FdDateModified;
                DtoFdDataVersion = document.DtoFdDataVersion;

                base.UpdateMe(document);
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
            // All fields are always emitted, with no version gating and no base call.
            info.AddValue("Name", Name);
            info.AddValue("FdFileName", FdFileName);
            info.AddValue("FileGroup", FileGroup);
            info.AddValue("FdDateCreated", FdDateCreated);
            info.AddValue("FdDateModified", FdDateModified);
            info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
        }

        #endregion
    }
}
