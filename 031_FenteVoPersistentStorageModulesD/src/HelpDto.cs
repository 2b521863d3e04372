using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents help file.
    /// </summary>
	[Serializable]
	public class HelpDto : SuppControllerIdsDto, IDtoFdDataVersion, IDtoFdLanguage, IDtoFdDateCreated,
        IDtoFdFileName, IDtoFdFileSystemPath
	{
		private static readonly Version _currentVersion = new Version(1, 1, 0);
		private static readonly Version Version1 = new Version(1, 0);

		SerializableDictionary<CoreObjectType, int> _getMaxParentType;

		#region Properties

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

		/// <summary>
		///   Gets or sets the name of file
		/// </summary>
		/// <value>
		///   The name of file
		/// </value>
		public string FdFileName { get; set; }

        /// <summary>
        ///   Gets or sets the path to file in file system
        /// </summary>
        /// <value>
        ///   The path.
        /// </value>
        public string FdFileSystemPath { get; set; }

        /// <summary>
        /// Gets or sets the file format version
        /// </summary>
        /// <value>
        ///   The data version.
        /// </value>
        public Version DtoFdDataVersion { get; set; }

		/// <summary>
		///   Gets or sets the date of file creation
		/// </summary>
		/// <value>
		///   The FD date created.
		/// </value>
		public DateTime FdDateCreated { get; set; }

		/// <summary>
		///   Gets or sets the FD language LCID
		/// </summary>
		/// <value>
		///   The FD language LCID.
		/// </value>
		public int FdLanguageLcid { get; set; }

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

		public HelpDto()
		{
            Init();
            MyVersion = _currentVersion; 
		}


		/// <summary>
		///   Initializes a new instance of the <see cref="HelpDto" /> class.
		/// </summary>
		/// <param name="id"> The idetification of instance. </param>
		public HelpDto(Guid id)
			: base(id)
		{
            Init();
            MyVersion = _currentVersion;
		}

		public HelpDto(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Init();
			// The fields exist in both formats, 1.0 and 1.1.0, so either stream fills them.
			ItemDto.SpecificVersionUpdate(() =>
            {
                Name = info.GetString("Name");
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdFileName = info.GetString("FdFileName");
                FdFileSystemPath = info.GetString("FdFileSystemPath");
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
                FdLanguageLcid = info.GetInt32("FdLanguageLcid");
			}, MyVersion, Version1, _currentVersion);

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
			HelpDto itemParsed = item as HelpDto;

			if (itemParsed == null)
			{
				return false;
			}

			Name = itemParsed.Name;
			FdDateCreated = itemParsed.FdDateCreated;
			FdFileName = itemParsed.FdFileName;
            FdFileSystemPath = itemParsed.FdFileSystemPath;
			DtoFdDataVersion = itemParsed.DtoFdDataVersion;
			FdLanguageLcid = itemParsed.FdLanguageLcid;

			// The controller IDs are updated only after a successful type check, unlike
			// FirmwareDto.
			UpdateContrId(itemParsed);
			base.UpdateMe(itemParsed);
			return true;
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
			base.GetDtoObjectData(info, context);

			// The target format comes from ContextInfo when present and not newer, and otherwise is
			// the current 1.1.0.
			Version myVersion = _currentVersion;
			ContextInfo contextInfo = context.Context as ContextInfo;
			if (contextInfo != null && contextInfo.DtoVersion != null && contextInfo.DtoVersion <= _currentVersion)
			{
				myVersion = contextInfo.DtoVersion;
			}              
       
            ItemDto.SpecificVersionUpdate(() =>
            {
                info.AddValue("Name", Name);
                info.AddValue("FdDateCreated", FdDateCreated);
                info.AddValue("FdFileName", FdFileName);
                info.AddValue("FdFileSystemPath", FdFileSystemPath);
                info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
                info.AddValue("FdLanguageLcid", FdLanguageLcid);
			}, myVersion, Version1, _currentVersion);
		}

		#endregion
	}
}
