/*
 * Holds a style's name, preview bytes, data version, and creation and modification times, and
 * stores them through a SerializationInfo under a layout version. Init supplies defaults in every
 * constructor. The serialization constructor overwrites them only when the stored version is 1.0,
 * and GetDtoObjectData writes the keys it reads. UpdateMe copies all five fields from another
 * style before the base update.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a style; its file is the field data.
    /// </summary>
    [Serializable]
    public class StyleDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        private readonly Version _currentVersion = new Version(1, 0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the preview picture.
        /// </summary>
        public byte[] Preview { get; set; }

        /// <summary>
        /// Not set by Init, so it is null until assigned or read.
        /// </summary>
        public Version DtoFdDataVersion { get; set; }

        /// <summary>
        /// Both dates hold the default DateTime value until set or read.
        /// </summary>
        public DateTime FdDateCreated { get; set; }

        public DateTime FdDateModified { get; set; }

        public override bool CanBeAlone => true;

        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        public StyleDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public StyleDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public StyleDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Any other stored version leaves Name empty and Preview and DtoFdDataVersion null.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(StyleDtoInfo.Name);
                Preview = (byte[])info.GetValue(StyleDtoInfo.Preview, typeof(byte[]));
                DtoFdDataVersion = (Version)info.GetValue(nameof(DtoFdDataVersion), typeof(Version));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                FdDateModified = info.GetDateTime(nameof(FdDateModified));
            }
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            Name = string.Empty;
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            var inDto = item as StyleDto;
            if (inDto == null)
            {
                return false;
            }
            Name = inDto.Name;
            // The array reference is shared, not copied, so later changes to its bytes show in
            // both items.
            Preview = inDto.Preview;
            DtoFdDataVersion = inDto.DtoFdDataVersion;
            FdDateCreated = inDto.FdDateCreated;
            FdDateModified = inDto.FdDateModified;
            return base.UpdateMe(inDto);
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(StyleDtoInfo.Name, Name);
            info.AddValue(StyleDtoInfo.Preview, Preview);
            // These three keys come from nameof, so renaming a property changes its stored key.
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(FdDateModified), FdDateModified);
        }
    }
}
