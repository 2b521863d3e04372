/*
 * Stores an image record's name, storage file name, description, creation date and use type as an
 * ItemDto, writing them to a SerializationInfo after the base fields and reading them back in the
 * matching constructor. Every constructor runs Init to rebuild the parent-limit map.
 * Deserialization reads these fields only when the stored MyVersion equals 1.0, then resets
 * MyVersion to 1.0 so a later save uses the current layout. UpdateMe copies the same fields from
 * another ImageDto.
 */
using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class ImageDto : ItemDto, IDtoFdDateCreated, IDtoFdFileName
    {
        private ImageUseTypes _imageType;

        #region Statics

        /// <summary>
        /// Not written by GetDtoObjectData; each constructor rebuilds it in Init instead.
        /// </summary>
        [NonSerialized]
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #endregion

        #region Own Properties
        public string Name { get; set; }

        public DateTime FdDateCreated { get; set; }

        /// <summary>
        /// FD file name in current storage
        /// </summary>
        public string FdFileName { get; set; }

        /// <summary>
        /// Information about intended use
        /// </summary>
        public string Description { get; set; }

        public ImageUseTypes ImageType
        {
            get
            {
                return _imageType;
            }
            set
            {
                // CheckEnum keeps a defined ImageUseTypes value and turns any undefined one, such
                // as an arbitrary integer cast to the enum, into default(ImageUseTypes).
                _imageType = CheckEnum(value);
            }
        }
        #endregion

        private readonly Version _currentVersion = new Version(1, 0);

        /// <summary>
        /// empty ctor
        /// </summary>
        public ImageDto()
        {
            Init();

            MyVersion = _currentVersion;
        }

        /// <summary>
        /// empty ctor with id
        /// </summary>
        /// <param name="id"></param>
        public ImageDto(Guid id)
            : base(id)
        {
            Init();

            MyVersion = _currentVersion;
        }

        /// <summary>
        /// deserialization ctor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public ImageDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Init();

            // MyVersion here is the value ItemDto read from the stream; for any other version
            // these fields are skipped and Name, FdFileName and Description stay null.
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString("Name");
                FdFileName = info.GetString("FdFileName");
                Description = info.GetString("Description");
                FdDateCreated = info.GetDateTime("FdDateCreated");
                ImageType = (ImageUseTypes)info.GetValue("ImageType", typeof(ImageUseTypes));
            }

            MyVersion = _currentVersion;
        }

        private void Init()
        {
            // Parent-type limits returned by GetMaxParentType: Image, HmiResources and
            // DeviceResourceGroup, each mapped to 0.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
            { 
                { CoreObjectType.Image, 0 }, 
                { CoreObjectType.HmiResources, 0 }, 
                { CoreObjectType.DeviceResourceGroup, 0 }
            };
        }

        /// <inheritdoc />
        public override bool CanBeAlone
        {
            get { return false; }
        }

        /// <inheritdoc />
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        /// <inheritdoc />
        public override bool UpdateMe(object item)
        {
            var inDto = item as ImageDto;

            if (inDto == null)
            {
                return false;
            }

            Name = inDto.Name;
            FdDateCreated = inDto.FdDateCreated;
            FdFileName = inDto.FdFileName;
            Description = inDto.Description;
            ImageType = inDto.ImageType;
            // The base call copies only IsDefault and IsUnique, so Id, Parents and Childs of this
            // object are left unchanged.
            base.UpdateMe(inDto);

            return true;
        }

        /// <inheritdoc />
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keys must match those read in the deserialization constructor; ItemDto.GetObjectData
            // calls this after writing its own entries.
            info.AddValue("Name", Name);
            info.AddValue("FdDateCreated", FdDateCreated);
            info.AddValue("FdFileName", FdFileName);
            info.AddValue("Description", Description);
            info.AddValue("ImageType", ImageType);
        }
    }
}
