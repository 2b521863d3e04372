using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    ///   This is class of FwModule reprezentation
    /// </summary>
    [Serializable]
    public class FwModuleDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        /// <summary>
        /// FwModuleDto formats: 1.0 is the original, and the current 1.0.1 adds
        /// SupportedBootloaders.
        /// </summary>
        private static readonly Version Version1 = new Version(1, 0);
        private readonly Version _currentVersion = new Version(1, 0, 1);

        SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #region Properties

        /// <summary>
        ///   Gets or sets the device identifier.
        /// </summary>
        /// <value>
        ///   The identifier.
        /// </value>
        public int Identification { get; set; }

        /// <summary>
        ///   Gets or sets the hardware version.
        /// </summary>
        /// <value>
        ///   The hardware version.
        /// </value>
        public Version HwVersion { get; set; }

        /// <summary>
        ///   Gets or sets the name.
        /// </summary>
        /// <value>
        ///   The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///   Gets or sets the description.
        /// </summary>
        /// <value>
        ///   The description.
        /// </value>
        public string Description { get; set; }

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
        ///   Gets or sets the firmware module format version
        /// </summary>
        /// <value>
        ///   The data version.
        /// </value>
        public Version DtoFdDataVersion { get; set; }

        /// <summary>
        ///   Gets or sets the firmware supported bootloaders
        /// </summary>
        /// <value>
        ///   The supported bootloader versions.
        /// </value>
        public List<Version> SupportedBootloaders { get; set; }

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

        public FwModuleDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public FwModuleDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public FwModuleDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Init();
            // Only a 1.0.1 stream carries SupportedBootloaders, so for 1.0 the list stays null.
            ItemDto.SpecificVersionUpdate(() =>
            {
                SupportedBootloaders = (List<Version>)info.GetValue("SupportedBootloaders", typeof(List<Version>));
            }, MyVersion, _currentVersion);
            
            // The common fields are read for both 1.0 and 1.0.1 streams.
            ItemDto.SpecificVersionUpdate(() =>
            {
                Identification = info.GetInt32("Identification");
                HwVersion = (Version)info.GetValue("HwVersion", typeof(Version));
                Name = info.GetString("Name");
                Description = info.GetString("Description");
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdDateModified = info.GetDateTime("FdDateModified");
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
            }, MyVersion, Version1, _currentVersion);

            // The object is stamped with the current version once both versioned reads are done.
            MyVersion = _currentVersion; 
        }

        private void Init()
        {
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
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
            // Returns false without touching any field when the source is null or of another type.
            FwModuleDto itemParsed = item as FwModuleDto;

            if (itemParsed == null)
            {
                return false;
            }

            Identification = itemParsed.Identification;
            HwVersion = itemParsed.HwVersion;
            Name = itemParsed.Name;
            Description = itemParsed.Description;
            FdDateCreated = itemParsed.FdDateCreated;
            FdDateModified = itemParsed.FdDateModified;
            DtoFdDataVersion = itemParsed.DtoFdDataVersion;
            // The bootloader list is shared by reference with the source object.
            SupportedBootloaders = itemParsed.SupportedBootloaders;

            base.UpdateMe(itemParsed);
            return true;
        }

        #endregion

        #region Serialization

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // A ContextInfo lets the caller request an older format; for example, DtoVersion 1.0
            // drops SupportedBootloaders.
            Version myVersion = _currentVersion;
            ContextInfo contextInfo = context.Context as ContextInfo;
            if (contextInfo != null && contextInfo.DtoVersion != null && contextInfo.DtoVersion <= _currentVersion)
            {
                myVersion = contextInfo.DtoVersion;
            }
            
            ItemDto.SpecificVersionUpdate(() =>
            {
                info.AddValue("SupportedBootloaders", SupportedBootloaders);
            }, myVersion, _currentVersion);

            // Base data is not written in this method, unlike FirmwareDto and HelpDto.
            ItemDto.SpecificVersionUpdate(() =>
            {
                info.AddValue("Identification", Identification);
                info.AddValue("HwVersion", HwVersion);
                info.AddValue("Name", Name);
                info.AddValue("Description", Description);
                info.AddValue("FdDateCreated", FdDateCreated);
                info.AddValue("FdDateModified", FdDateModified);
                info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
            }, myVersion, Version1, _currentVersion);
            
        }

        #endregion
    }
}
