using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Item that lists the controllers it supports. This layer keeps its own version field.
    /// </summary>
    [Serializable]
    public abstract class SuppControllerIdsDto : ControllerIdDto
    {
        private readonly Version _currentVersion = new Version(1, 0);

        /// <summary>
        /// Gets or sets the supported controllers.
        /// </summary>
        public List<SuppControllerId> SuppControllerIds { get; set; }

        /// <summary>
        /// Version of this layer's data.
        /// </summary>
        public Version SuppContrIdVersion { get; private set; }

        protected SuppControllerIdsDto()
        {
            SuppControllerIds = new List<SuppControllerId>();
            SuppContrIdVersion = _currentVersion;
        }

        protected SuppControllerIdsDto(Guid id)
            : base(id)
        {
            SuppControllerIds = new List<SuppControllerId>();
            SuppContrIdVersion = _currentVersion;
        }

        protected SuppControllerIdsDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            SuppContrIdVersion = (Version)info.GetValue(SuppControllerIdsDtoInfo.SuppContrIdVersion, typeof(Version));
            if (SuppContrIdVersion.Equals(_currentVersion))
            {
                SuppControllerIds = (List<SuppControllerId>)info.GetValue(SuppControllerIdsDtoInfo.SuppControllerIds, typeof(List<SuppControllerId>));
            }
            SuppContrIdVersion = _currentVersion;
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            var inDto = item as SuppControllerIdsDto;
            if (inDto == null)
            {
                return false;
            }
            SuppControllerIds = inDto.SuppControllerIds;
            return base.UpdateMe(inDto);
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetDtoObjectData(info, context);
            info.AddValue(SuppControllerIdsDtoInfo.SuppControllerIds, SuppControllerIds);
            info.AddValue(SuppControllerIdsDtoInfo.SuppContrIdVersion, SuppContrIdVersion);
        }
    }
}
