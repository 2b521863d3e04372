using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents preset of firmware. For example firmware for controller Gen-Set
    /// </summary>
    [Serializable]
    public class FirmwareDto : ControllerIdDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdFileName
	{
        /// <summary>
        /// Version 1.1.0 is the format written by default; older streams are read and then stamped
        /// with this version.
        /// </summary>
        private static readonly Version _currentVersion = new Version(1, 1, 0);
        private static readonly Version Version1 = new Version(1, 0);
        private static readonly Version Version2 = new Version(1, 0, 1);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

		#region Properties


		/// <summary>
		///   Gets or sets the name.
		/// </summary>
		/// <value>
		///   The name of firmware
		/// </value>
		public string Name { get; set; }

		/// <summary>
		///   Gets or sets the date of file creation
		/// </summary>
		/// <value>
		///   The FD date created.
		/// </value>
		public DateTime FdDateCreated { get; set; }

		/// <summary>
		///   Gets or sets the name of file
		/// </summary>
		/// <value>
		///   The name of file
		/// </value>
		public string FdFileName { get; set; }

		/// <summary>
		///   Gets or sets the firmware format version
		/// </summary>
		/// <value>
		///   The data version.
		/// </value>
		public Version DtoFdDataVersion { get; set; }

		/// <summary>
		///   Gets or sets archive.
		/// </summary>
		/// <value>
		///   The archive.
		/// </value>
		public string Archive { get; set; }

		/// <summary>
		///   Gets or sets the list of supported controllers by firmware
		/// </summary>
		/// <value>
		///   The supp controllers.
		/// </value>
		public List<SuppControllerId> SuppControllers { get; set; }

		/// <summary>
		///   Gets or sets the firmware description
		/// </summary>
		/// <value>
		///   The description.
		/// </value>
		public string Description { get; set; }

        /// <summary>
        /// Gets or sets the firmware supported bootloaders
        /// </summary>
        /// <value>
        /// The supported bootloader versions.
        /// </value>
        public List<Version> SupportedBootloaders { get; set; }

		/// <summary>
		/// Gets the indication if DTO can be stored in DB as row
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
		///   Initializes a new instance of the <see cref="FirmwareDto" /> class.
		/// </summary>
		public FirmwareDto()
		{
            Init();
            MyVersion = _currentVersion; 
		}


		/// <summary>
		///   Initializes a new instance of the <see cref="FirmwareDto" /> class.
		/// </summary>
		/// <param name="id"> The idetification of instance. </param>
		public FirmwareDto(Guid id)
			: base(id)
		{
            Init();
            MyVersion = _currentVersion;
		}

        /// <summary>
        /// Deserialization reads only the fields that the stored MyVersion lists, so a stream from
        /// an older format leaves the newer fields at their defaults.
        /// </summary>
        public FirmwareDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();         
            // SupportedBootloaders exists only from Version2 (1.0.1) onwards, so a 1.0 stream
            // leaves the list null.
            ItemDto.SpecificVersionUpdate(() =>
            {
                SupportedBootloaders = (List<Version>)info.GetValue("SupportedBootloaders", typeof(List<Version>));                
            }, MyVersion, Version2, _currentVersion);

            // These fields are present in every known format, so all three versions are listed.
            ItemDto.SpecificVersionUpdate(() =>
            {
                Name = info.GetString("Name");
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdFileName = info.GetString("FdFileName");
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
                Archive = info.GetString("Archive");
                SuppControllers = (List<SuppControllerId>)info.GetValue("SuppControllers", typeof(List<SuppControllerId>));
                Description = info.GetString("Description");
            }, MyVersion, Version1, Version2, _currentVersion);

            // MyVersion is overwritten only after both reads, because each read above is gated by
            // the version found in the stream.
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
            // UpdateContrId runs before the null check, so it also receives null when the source
            // is not a FirmwareDto.
            FirmwareDto itemParsed = item as FirmwareDto;
			UpdateContrId(itemParsed);

            if (itemParsed == null)
            {
                return false;
            }     

			Name = itemParsed.Name;
			FdDateCreated = itemParsed.FdDateCreated;
			FdFileName = itemParsed.FdFileName;
			DtoFdDataVersion = itemParsed.DtoFdDataVersion;
			Archive = itemParsed.Archive;
			// The lists are copied by reference, so both objects share the same list instances
			// after the update.
			SuppControllers = itemParsed.SuppControllers;
			Description = itemParsed.Description;
            SupportedBootloaders = itemParsed.SupportedBootloaders;

            // The base update runs last, after the derived fields have been copied.
            base.UpdateMe(itemParsed);
			return true;
		}

		#endregion

		#region Serialization

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetDtoObjectData(info, context);

            // Without a ContextInfo, or with a newer DtoVersion, the current format is written;
            // otherwise the caller's DtoVersion decides which fields are emitted.
            Version myVersion = _currentVersion;
            ContextInfo contextInfo = context.Context as ContextInfo;
            if (contextInfo != null && contextInfo.DtoVersion != null && contextInfo.DtoVersion <= _currentVersion)
            {
                myVersion = contextInfo.DtoVersion;
            }

            // A target version of 1.0 omits SupportedBootloaders, which keeps the output readable
            // by the 1.0 constructor.
            ItemDto.SpecificVersionUpdate(() =>
            {
                info.AddValue("SupportedBootloaders", SupportedBootloaders);
            }, myVersion, Version2, _currentVersion);

            ItemDto.SpecificVersionUpdate(() =>
            {
                info.AddValue("Name", Name);
                info.AddValue("FdDateCreated", FdDateCreated);
                info.AddValue("FdFileName", FdFileName);
                info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
                info.AddValue("Archive", Archive);
                info.AddValue("SuppControllers", SuppControllers);
                info.AddValue("Description", Description);
            }, myVersion, Version1, Version2, _currentVersion);
        }
		#endregion
	}
}
