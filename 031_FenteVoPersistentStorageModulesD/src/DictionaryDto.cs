using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents container for serializing dictionary in DTO. Derived from ItemDto.
    /// </summary>
    [Serializable]
    public class DictionaryDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        private readonly System.Version _currentVersion = new System.Version(1,0);
        private DictionaryFormatTypes _formatType;
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        /// <summary>
        /// Gets or sets name of dictionary.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets list of source languages.
        /// </summary>
        public List<int> DictLanguageLcid { get; set; }

        /// <summary>
        /// Gets or sets source language.
        /// </summary>
        public int SourceLangLcid { get; set; }

        /// <summary>
        /// Gets or sets code page.
        /// </summary>
        public int CodePage { get; set; }

        /// <summary>
        /// Gets or sets source format of dictionary.
        /// </summary>
        public DictionaryFormatTypes FormatType
        {
            get
            {
                return _formatType;
            }
            set
            {
                _formatType = CheckEnum(value);
            }
        }

        /// <summary>
        /// Gets or sets version of source file.
        /// </summary>
        public System.Version FormatVersion { get; set; }

        /// <summary>
        /// Gets or sets date of source file creation.
        /// </summary>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        /// Gets or sets date of source file last change.
        /// </summary>
        public DateTime FdDateModified { get; set; }

        /// <summary>
        /// Gets or sets data version.
        /// </summary>
        public System.Version DtoFdDataVersion { get; set; }

        /// <summary>
        /// Gets or sets supported controllers.
        /// </summary>
        public List<byte> SuppControllers { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can be alone in db.
        /// </summary>
        public override bool CanBeAlone
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets max parent type
        /// </summary>
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DictionaryDto()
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
        public DictionaryDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the DictionaryDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public DictionaryDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Fields are read only for version 1.0; otherwise lists stay null and numbers zero.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(nameof(Name));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                FdDateModified = info.GetDateTime(nameof(FdDateModified));
                // The stored list is cast directly; a null stored list stays null.
                DictLanguageLcid = (List<int>)info.GetValue(nameof(DictLanguageLcid), typeof(List<int>));
                CodePage = info.GetInt32(nameof(CodePage));
                SourceLangLcid = info.GetInt32(nameof(SourceLangLcid));
                // The stored format passes through CheckEnum via the property setter.
                FormatType = (DictionaryFormatTypes)info.GetValue(nameof(FormatType), typeof(DictionaryFormatTypes));
                FormatVersion = (System.Version)info.GetValue(nameof(FormatVersion), typeof(System.Version));
                DtoFdDataVersion = (System.Version)info.GetValue(nameof(DtoFdDataVersion), typeof(System.Version));
                SuppControllers = (List<byte>)info.GetValue(nameof(SuppControllers), typeof(List<byte>));
            }
            MyVersion = _currentVersion;

        }

        private void Init()
        {
            // Init sets only the parent map, so Name and the lists start null.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inherited />
        public override bool UpdateMe(object item)
        {
            var dic = item as DictionaryDto;
            // A null or wrongly typed input returns false and leaves this instance unchanged.
            if (dic == null)
            {
                return false;
            }
            Name = dic.Name;
            FdDateCreated = dic.FdDateCreated;
            FdDateModified = dic.FdDateModified;
            // The language list is shared with the source, not copied, so later edits to one show
            // in both.
            DictLanguageLcid = dic.DictLanguageLcid;
            CodePage = dic.CodePage;
            SourceLangLcid = dic.SourceLangLcid;
            FormatType = dic.FormatType;
            FormatVersion = dic.FormatVersion;
            DtoFdDataVersion = dic.DtoFdDataVersion;
            // The supported-controller list is also shared by reference.
            SuppControllers = dic.SuppControllers;
            base.UpdateMe(dic);
            return true;
        }

        /// <summary>
        /// Field order differs from the reader's, which is harmless because values are looked up by
        /// name; the base writer is not called.
        /// </summary>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Name), Name);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(FdDateModified), FdDateModified);
            info.AddValue(nameof(DictLanguageLcid), DictLanguageLcid);
            info.AddValue(nameof(CodePage), CodePage);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
            info.AddValue(nameof(SourceLangLcid), SourceLangLcid);
            info.AddValue(nameof(FormatType), FormatType);
            info.AddValue(nameof(FormatVersion), FormatVersion);
            info.AddValue(nameof(SuppControllers), SuppControllers);
        }
    }
}
