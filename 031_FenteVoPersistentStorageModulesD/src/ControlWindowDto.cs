using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents container for serializing control window in DTO. Derived from ControllerIdDto.
    /// </summary>
    [Serializable]
    public class ControlWindowDto : ControllerIdDto, IDtoFdDataVersion, IDtoFdLanguage, IDtoFdDateCreated
    {
        private readonly System.Version _currentVersion = new System.Version(1,0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        /// <summary>
        /// Gets or sets name of control window.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets character set.
        /// </summary>
        public string CharacterSet { get; set; }

        /// <summary>
        /// Gets or sets supported display size.
        /// </summary>
        public List<int> SuppDisplays { get; set; }

        /// <summary>
        /// Gets or sets date of control window creation.
        /// </summary>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        /// Gets or sets version of graphic library.
        /// </summary>
        public System.Version LibraryVersion { get; set; }

        /// <summary>
        /// Gets or sets minimum required terminal version.
        /// </summary>
        public System.Version MinAppVersion { get; set; }

        /// <summary>
        /// Gets or sets data version.
        /// </summary>
        public System.Version DtoFdDataVersion { get; set; }

        /// <summary>
        /// Gets or sets control window language.
        /// </summary>
        public int FdLanguageLcid { get; set; }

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
        public ControlWindowDto()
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
        public ControlWindowDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the ControlWindowDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ControlWindowDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Read only at version 1.0; MyVersion is already set by the base constructor at this
            // point.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(nameof(Name));
                CharacterSet = info.GetString(nameof(CharacterSet));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                // The list of display sizes may come back null.
                SuppDisplays = (List<int>)info.GetValue(nameof(SuppDisplays), typeof(List<int>));
                LibraryVersion = (System.Version)info.GetValue(nameof(LibraryVersion), typeof(System.Version));
                MinAppVersion = (System.Version)info.GetValue(nameof(MinAppVersion), typeof(System.Version));
                DtoFdDataVersion = (System.Version)info.GetValue(nameof(DtoFdDataVersion), typeof(System.Version));
                FdLanguageLcid = info.GetInt32(nameof(FdLanguageLcid));
            }
            // The version is reset to current so a later save writes 1.0.
            MyVersion = _currentVersion;

        }

        private void Init()
        {
            // Init sets only the parent map; the other fields start null or zero.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inherited />
        public override bool UpdateMe(object item)
        {
            var fd = item as ControlWindowDto;
            // Null or wrong type returns false before any field is touched.
            if (fd == null)
            {
                return false;
            }
            Name = fd.Name;
            CharacterSet = fd.CharacterSet;
            FdDateCreated = fd.FdDateCreated;
            // The display list is shared by reference with the source.
            SuppDisplays = fd.SuppDisplays;
            LibraryVersion = fd.LibraryVersion;
            MinAppVersion = fd.MinAppVersion;
            DtoFdDataVersion = fd.DtoFdDataVersion;
            FdLanguageLcid = fd.FdLanguageLcid;
            // Identification fields from ControllerIdDto are copied before the base update.
            UpdateContrId(fd);
            base.UpdateMe(fd);
            return true;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the identification fields and their own version before this type's fields.
            base.GetDtoObjectData(info, context);
            info.AddValue(nameof(Name), Name);
            info.AddValue(nameof(CharacterSet), CharacterSet);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(SuppDisplays), SuppDisplays);
            info.AddValue(nameof(LibraryVersion), LibraryVersion);
            info.AddValue(nameof(MinAppVersion), MinAppVersion);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
            info.AddValue(nameof(FdLanguageLcid), FdLanguageLcid);
        }
    }
}
