/*
 * Adds a list of supported controller ids, with its own layer version, to an item. The regular
 * constructors start with an empty list and version 1.0. The deserialization constructor reads the
 * stored version, takes the list only when that version equals 1.0, and then stamps 1.0 again.
 * GetDtoObjectData writes the list and the version under SuppControllerIdsDtoInfo keys, and
 * derived types call UpdateContrId to take over another item's list.
 */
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
    public abstract class SuppControllerIdsDto : ItemDto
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
            // On any other stored version the list is not read and stays null.
            if (SuppContrIdVersion.Equals(_currentVersion))
            {
                SuppControllerIds = (List<SuppControllerId>)info.GetValue(SuppControllerIdsDtoInfo.SuppControllerIds, typeof(List<SuppControllerId>));
            }
            // Restamping means the next serialization writes 1.0 whatever version was read.
            SuppContrIdVersion = _currentVersion;
        }

        protected void UpdateContrId(SuppControllerIdsDto item)
        {
            // This assigns the reference, so both items share one list object afterwards.
            SuppControllerIds = item.SuppControllerIds;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(SuppControllerIdsDtoInfo.SuppControllerIds, SuppControllerIds);
            info.AddValue(SuppControllerIdsDtoInfo.SuppContrIdVersion, SuppContrIdVersion);
        }
    }
}
