/*
 * Describes a stored manual document (name, file name, section, language, type, application type
 * and file-system path) on top of SuppControllerIdsDto and supports several stored layouts through
 * version tags. Deserialization and GetDtoObjectData both use SpecificVersionUpdate blocks, each
 * run only when the version equals one of its listed values, so a field group exists only in the
 * layouts that list it. After reading, MyVersion is raised to 1.1.0, so an object loaded from an
 * older layout is written back in the current one unless a ContextInfo asks for an older version.
 */
using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class ManualDto : SuppControllerIdsDto, IDtoFdDataVersion, IDtoFdLanguage, IDtoFdDateCreated, IDtoFdFileName, IDtoFdFileSystemPath
    {
        private static readonly Version _currentVersion = new Version(1, 1, 0);

        private ManualTypes _manualType;

        #region Statics

        /// <summary>
        /// Older layout tags. Version1 has two components, so it equals only a stored 1.0 and not
        /// 1.0.0, because System.Version keeps the unset build number as -1 and compares it.
        /// </summary>
        private static readonly Version Version1 = new Version(1, 0);
        private static readonly Version Version2 = new Version(1, 0, 1);
        private static readonly Version Version3 = new Version(1, 0, 2);
        [NonSerialized]
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        #endregion
        #region Own Properties
        public string Name { get; set; }

        /// <summary>
        /// FD file name in current storage
        /// </summary>
        public string FdFileName { get; set; }

        public string Section { get; set; }

        public DateTime FdDateCreated { get; set; }

        public Version DtoFdDataVersion { get; set; }

        public int ApplicationType { get; set; }

        public ManualTypes ManualType
        {
            get
            {
                return _manualType;
            }
            set
            {
                // An undefined ManualTypes value, including one read from the stream, becomes
                // default(ManualTypes).
                _manualType = CheckEnum(value);
            }
        }

        /// <summary>
        /// Language of the document
        /// </summary>
        public int FdLanguageLcid { get; set; }
        #endregion

        /// <inheritdoc />
        public override bool CanBeAlone
        {
            get { return true; }
        }

        /// <inheritdoc />
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        public string FdFileSystemPath { get; set; }

        public ManualDto()
        {
            Init();

            MyVersion = _currentVersion;
        }

        public ManualDto(Guid id)
            : base(id)
        {
            Init();

            MyVersion = _currentVersion;
        }

        public ManualDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();

            // Each block reads different keys, so their order does not matter. Example: a stored
            // 1.0.1 object gets ApplicationType and the common fields while FdFileSystemPath stays
            // null; a stored 1.0 object gets only the common fields and ApplicationType stays 0.
            SpecificVersionUpdate(
                () =>
                {
                    FdFileSystemPath = info.GetString("FdFileSystemPath");
                },
                MyVersion,
                Version3,
                _currentVersion
            );

            SpecificVersionUpdate(
                () =>
                {
                    ApplicationType = info.GetInt32("ApplicationType");
                },
                MyVersion,
                Version2,
                Version3,
                _currentVersion
            );

            // Shared by all four layouts; a stored version not in this list, such as 1.0.0, reads
            // none of these fields.
            SpecificVersionUpdate(
                () =>
                {
                    Name = info.GetString("Name");
                    FdDateCreated = info.GetDateTime("FdDateCreated");
                    FdFileName = info.GetString("FdFileName");
                    Section = info.GetString("Section");
                    DtoFdDataVersion = (Version) info.GetValue("DtoFdDataVersion", typeof (Version));
                    ManualType = (ManualTypes) info.GetValue("ManualType", typeof (ManualTypes));
                    FdLanguageLcid = info.GetInt32("FdLanguageLcid");
                },
                MyVersion,
                Version1,
                Version2,
                Version3,
                _currentVersion
            );

            MyVersion = _currentVersion;
        }

        private void Init()
        {
            // Empty map, so GetMaxParentType lists no parent types for manuals.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            var inDto = item as ManualDto;

            if (inDto == null)
            {
                return false;
            }

            // Unlike the serialized layout, every field is copied here regardless of version.
            Name = inDto.Name;
            FdDateCreated = inDto.FdDateCreated;
            FdFileName = inDto.FdFileName;
            Section = inDto.Section;
            DtoFdDataVersion = inDto.DtoFdDataVersion;
            ManualType = inDto.ManualType;
            ApplicationType = inDto.ApplicationType;
            FdLanguageLcid = inDto.FdLanguageLcid;
            FdFileSystemPath = inDto.FdFileSystemPath;
            UpdateContrId(inDto);
            base.UpdateMe(inDto);

            return true;
        }

        /// <inheritdoc />
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base class adds its entries before this class's fields.
            base.GetDtoObjectData(info, context);
            // Without a ContextInfo, or with a requested version newer than 1.1.0, all three
            // groups are written.
            var version = _currentVersion;

            // With a ContextInfo the layout follows the requested DtoVersion when it is not newer,
            // matching the MyVersion that ItemDto wrote; a newer request uses the current layout.
            // Example: 1.0.1 requested omits FdFileSystemPath.
            var ctx = context.Context as ContextInfo;
            if (ctx != null && ctx.DtoVersion != null && ctx.DtoVersion <= _currentVersion)
            {
                version = ctx.DtoVersion;
            }

            // These blocks use the same version lists as the read blocks, so a layout written at
            // version v is read back in full by an object whose stored MyVersion is v.
            SpecificVersionUpdate(
                () =>
                {
                    info.AddValue("FdFileSystemPath", FdFileSystemPath);
                },
                version,
                Version3,
                _currentVersion
            );

            SpecificVersionUpdate(
                () =>
                {
                    info.AddValue("ApplicationType", ApplicationType);
                },
                version,
                Version2,
                Version3,
                _currentVersion
            );

            SpecificVersionUpdate(
                () =>
                {
                    info.AddValue("Name", Name);
                    info.AddValue("FdDateCreated", FdDateCreated);
                    info.AddValue("FdFileName", FdFileName);
                    info.AddValue("Section", Section);
                    info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
                    info.AddValue("ManualType", ManualType);
                    info.AddValue("FdLanguageLcid", FdLanguageLcid);
                },
                version,
                Version1,
                Version2,
                Version3,
                _currentVersion
            );
        }
    }
}
