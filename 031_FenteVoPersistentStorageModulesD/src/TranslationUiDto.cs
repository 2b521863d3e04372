/*
 * Holds which application a user-interface translation targets, its language as an LCID and the
 * version of its field data. GetDtoObjectData writes these three values, two of them under their
 * property names. The deserialization constructor reads them back only when MyVersion is 1.0 and
 * then stamps 1.0 again. UpdateMe copies the three values from another TranslationUiDto and then
 * defers to the base.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a translation of an application's user interface into one language; the
    /// translation file is the field data.
    /// </summary>
    [Serializable]
    public class TranslationUiDto : ItemDto, IDtoFdLanguage, IDtoFdDataVersion
    {
        private readonly Version _currentVersion = new Version(1, 0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        /// <summary>
        /// Gets or sets the application the translation is for.
        /// </summary>
        public int TargetAppType { get; set; }

        public int FdLanguageLcid { get; set; }

        public Version DtoFdDataVersion { get; set; }

        public override bool CanBeAlone => true;

        /// <summary>
        /// Init creates this map empty in every constructor, and nothing in this class adds to it.
        /// </summary>
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        public TranslationUiDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public TranslationUiDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public TranslationUiDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // On any other version the three values stay at their defaults: 0, 0 and null.
            if (MyVersion == _currentVersion)
            {
                TargetAppType = info.GetInt32(TranslationUiDtoInfo.TargetAppType);
                // This key is the property's name, not a TranslationUiDtoInfo constant, so
                // renaming the property changes the key it is stored and looked up under.
                FdLanguageLcid = info.GetInt32(nameof(FdLanguageLcid));
                DtoFdDataVersion = (Version)info.GetValue(nameof(DtoFdDataVersion), typeof(Version));
            }
            // Restamping makes a later serialization write 1.0 even when a different version was
            // read.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            // A null item or an item of another type changes nothing and returns false.
            var inDto = item as TranslationUiDto;
            if (inDto == null)
            {
                return false;
            }
            TargetAppType = inDto.TargetAppType;
            FdLanguageLcid = inDto.FdLanguageLcid;
            DtoFdDataVersion = inDto.DtoFdDataVersion;
            return base.UpdateMe(inDto);
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(TranslationUiDtoInfo.TargetAppType, TargetAppType);
            info.AddValue(nameof(FdLanguageLcid), FdLanguageLcid);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
        }
    }
}
