using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Item that can be synchronized with a WSV group. Like ControllerIdDto, this layer keeps its
    /// own version field.
    /// </summary>
    [Serializable]
    public abstract class WsvItemDto : ItemDto
    {
        private readonly Version _currentVersion = new Version(1, 0);
        private WsvSynchronization _synchronizeWithWsv;

        /// <summary>
        /// Gets or sets the WSV group the item belongs to.
        /// </summary>
        public Guid WsvGroupId { get; set; }

        /// <summary>
        /// Gets or sets the direction of the synchronization.
        /// </summary>
        public WsvSynchronization SynchronizeWithWsv
        {
            get { return _synchronizeWithWsv; }
            set { _synchronizeWithWsv = CheckEnum(value); }
        }

        /// <summary>
        /// Version of this layer's data.
        /// </summary>
        public Version WsvItemVersion { get; private set; }

        protected WsvItemDto()
        {
            WsvItemVersion = _currentVersion;
        }

        protected WsvItemDto(Guid id)
            : base(id)
        {
            WsvItemVersion = _currentVersion;
        }

        protected WsvItemDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            WsvItemVersion = (Version)info.GetValue(WsvItemDtoInfo.WsvItemVersion, typeof(Version));
            if (WsvItemVersion.Equals(_currentVersion))
            {
                WsvGroupId = (Guid)info.GetValue(WsvItemDtoInfo.WsvGroupId, typeof(Guid));
                SynchronizeWithWsv = (WsvSynchronization)info.GetValue(WsvItemDtoInfo.SynchronizeWithWsv, typeof(WsvSynchronization));
            }
            WsvItemVersion = _currentVersion;
        }

        protected void UpdateWsv(WsvItemDto item)
        {
            WsvGroupId = item.WsvGroupId;
            SynchronizeWithWsv = item.SynchronizeWithWsv;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(WsvItemDtoInfo.WsvGroupId, WsvGroupId);
            info.AddValue(WsvItemDtoInfo.SynchronizeWithWsv, SynchronizeWithWsv);
            info.AddValue(WsvItemDtoInfo.WsvItemVersion, WsvItemVersion);
        }
    }
}
