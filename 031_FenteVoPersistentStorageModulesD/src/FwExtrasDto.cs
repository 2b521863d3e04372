using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{    
    /// <summary>
    /// DTO object representing firmware extras object, e.g. firmware binders, special files. 
    /// </summary>
    [Serializable]
    public class FwExtrasDto : ItemDto, IDtoFdDateCreated, IDtoFdDateModified, IDtoFdFileName
    {
        /// <summary>
        /// A single format exists, so both the read and the write are gated on 1.0 alone.
        /// </summary>
        private readonly Version _currentVersion = new Version(1, 0);

        SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        ///   Gets or sets the name of file
        /// </summary>
        /// <value>
        ///   The name of file
        /// </value>
        public string FdFileName { get; set; }

        /// <summary>
        /// Gets or sets the name of FW Extras entity.
        /// Key name should be unique as it is indentifier used in firmware where file on controller will be named according to this key name property.
        /// </summary>
        /// <value>
        /// The name of the key.
        /// </value>
        public string KeyName { get; set; }

        /// <summary>
        /// Gets or sets the extra type of stored file.
        /// </summary>
        /// <value>The type of the extra.</value>
        public ExtraType ExtraType { get; set; }

        /// <summary>
        /// Gets the date of file creation
        /// </summary>
        /// <value>
        /// The FD date created.
        /// </value>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        /// Gets the date and time of last file modification.
        /// </summary>
        /// <value>
        /// The FD date modified.
        /// </value>
        public DateTime FdDateModified { get; set; }

        /// <summary>
        ///   Gets the indication if DTO can be stored in DB as row
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be stored as row; otherwise, <c>false</c>.
        /// </value>
        public override bool CanBeAlone
        {           
            // False means this DTO is not stored as its own row.
            get { return false; }         
        }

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
        public FwExtrasDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="id">Item's Id</param>
        public FwExtrasDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor for deserialization.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public FwExtrasDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Init();

            // The fields are read only from a 1.0 stream; any other stored version leaves them
            // null or at default dates.
            ItemDto.SpecificVersionUpdate(() =>
            {
                Name = info.GetString("Name");
                Description = info.GetString("Description");
                FdFileName = info.GetString("FdFileName");
                KeyName = info.GetString("KeyName");
                ExtraType = (ExtraType)info.GetValue("ExtraType", typeof(ExtraType));
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdDateModified = info.GetDateTime("FdDateModified");
            }, MyVersion, _currentVersion);

            MyVersion = _currentVersion; 
        }

        private void Init()
        {
            // Item and Firmware are the allowed parent types, each mapped to 0.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
            {
                {
                    CoreObjectType.Item, 0
                },
                {
                    CoreObjectType.Firmware, 0
                }
            };
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Updates the dto object
        /// </summary>
        /// <param name="item"> Source DTO </param>
        /// <returns> True if update was success </returns>
        public override bool UpdateMe(object item)
        {
            FwExtrasDto itemParsed = item as FwExtrasDto;

            if (itemParsed == null)
            {
                return false;
            }

            Name = itemParsed.Name;
            Description = itemParsed.Description;
            FdFileName = itemParsed.FdFileName;
            // KeyName is copied as given; nothing here checks that it is unique.
            KeyName = itemParsed.KeyName;
            ExtraType = itemParsed.ExtraType;
            FdDateCreated = itemParsed.FdDateCreated;
            FdDateModified = itemParsed.FdDateModified;

            base.UpdateMe(itemParsed);
            return true;
        }

        #endregion

        #region Serialization

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // A ContextInfo DtoVersion older than 1.0 makes the write emit none of these fields.
            Version myVersion = _currentVersion;
            ContextInfo contextInfo = context.Context as ContextInfo;
            if (contextInfo != null && contextInfo.DtoVersion != null && contextInfo.DtoVersion <= _currentVersion)
            {
                myVersion = contextInfo.DtoVersion;
            }

            ItemDto.SpecificVersionUpdate(() =>
            {
                info.AddValue("Name", Name);
                info.AddValue("Description", Description);
                info.AddValue("FdFileName", FdFileName);
                info.AddValue("KeyName", KeyName);
                info.AddValue("ExtraType", ExtraType);
                info.AddValue("FdDateCreated", FdDateCreated);
                info.AddValue("FdDateModified", FdDateModified);
            }, myVersion, _currentVersion);
        }

        #endregion
    }
}
