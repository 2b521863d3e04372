/*
 * Holds a template's name, preview picture and list order, plus the version and dates of its field
 * data, on top of the supported-controller list it inherits. GetDtoObjectData first writes the
 * base layer's values, then its own under TemplateDtoInfo keys, with the three field-data values
 * under their property names. The deserialization constructor reads its own values back only when
 * MyVersion equals 1.0. UpdateMe copies all of them, plus the controller list, from another
 * TemplateDto before handing over to the base.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a configuration template for the controllers it supports; its file is the field
    /// data.
    /// </summary>
    [Serializable]
    public class TemplateDto : SuppControllerIdsDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        private readonly Version _currentVersion = new Version(1, 0);
        /// <summary>
        /// Init creates this empty in every constructor, and GetMaxParentType exposes it.
        /// </summary>
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the preview picture.
        /// </summary>
        public byte[] Preview { get; set; }

        /// <summary>
        /// Gets or sets the position of the template in a list; the lowest comes first.
        /// </summary>
        public int Order { get; set; }

        public Version DtoFdDataVersion { get; set; }

        public DateTime FdDateCreated { get; set; }

        public DateTime FdDateModified { get; set; }

        public override bool CanBeAlone => true;

        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        public TemplateDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public TemplateDto(Guid id)
            : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public TemplateDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();
            // Version compares by value with ==, so a stream stamped 1.0 matches. On any other
            // version the reads are skipped, leaving Name empty from Init and the other fields at
            // their defaults.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString(TemplateDtoInfo.Name);
                Preview = (byte[])info.GetValue(TemplateDtoInfo.Preview, typeof(byte[]));
                Order = info.GetInt32(TemplateDtoInfo.Order);
                DtoFdDataVersion = (Version)info.GetValue(nameof(DtoFdDataVersion), typeof(Version));
                FdDateCreated = info.GetDateTime(nameof(FdDateCreated));
                FdDateModified = info.GetDateTime(nameof(FdDateModified));
            }
            // Stamping the current version afterwards makes the next serialization write 1.0
            // whatever was read.
            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Init runs before the version check, so Name is never null even when the stored values
        /// are skipped.
        /// </summary>
        private void Init()
        {
            Name = string.Empty;
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            var inDto = item as TemplateDto;
            if (inDto == null)
            {
                // A null or non-template item changes nothing and reports false.
                return false;
            }
            Name = inDto.Name;
            Preview = inDto.Preview;
            Order = inDto.Order;
            DtoFdDataVersion = inDto.DtoFdDataVersion;
            FdDateCreated = inDto.FdDateCreated;
            FdDateModified = inDto.FdDateModified;
            // The other item's list object is assigned, not copied, so both templates share it.
            UpdateContrId(inDto);
            return base.UpdateMe(inDto);
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base layer's values go first; the deserialization constructor reads them through
            // base(info, context) before its own.
            base.GetDtoObjectData(info, context);
            info.AddValue(TemplateDtoInfo.Name, Name);
            info.AddValue(TemplateDtoInfo.Preview, Preview);
            info.AddValue(TemplateDtoInfo.Order, Order);
            info.AddValue(nameof(DtoFdDataVersion), DtoFdDataVersion);
            info.AddValue(nameof(FdDateCreated), FdDateCreated);
            info.AddValue(nameof(FdDateModified), FdDateModified);
        }
    }
}
