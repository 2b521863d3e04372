using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Contains version and application identification data.
    /// </summary>
    [Serializable]
    public abstract class ControllerIdDto : ItemDto
    {
        /// <summary>
        /// Gets or sets value of controller type.
        /// </summary>
        public byte ControllerType { get; set; }

        /// <summary>
        /// Gets or sets controller application type.
        /// </summary>
        public int ApplicationType { get; set; }

        /// <summary>
        /// Gets or sets controller application branch.
        /// </summary>
        public int ApplicationBranch { get; set; }

        /// <summary>
        /// Gets or sets controller application version.
        /// </summary>
        public System.Version ApplicationVersion { get; set; }

        /// <summary>
        /// Version of this control data.
        /// </summary>
        public System.Version ContrIdVersion { get; private set; }

        private readonly System.Version _currentVersion = new System.Version(1, 0);
        /// <summary>
        /// Default constructor.
        /// </summary>
        protected ControllerIdDto()
        {
            Init();
            ContrIdVersion = _currentVersion;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">
        /// Object id.
        /// </param>
        protected ControllerIdDto(Guid id)
            : base(id)
        {
            Init();
            ContrIdVersion = _currentVersion;
        }

        /// <summary>
        ///     Initializes a new instance of the CtrlIdDto class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        protected ControllerIdDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reading its own version field lets this layer version independently of the derived
            // type's MyVersion.
            ContrIdVersion = (System.Version)info.GetValue(nameof(ContrIdVersion), typeof(System.Version));
            // A null stored version throws here.
            if (ContrIdVersion.Equals(_currentVersion))
            {
                ControllerType = info.GetByte(nameof(ControllerType));
                ApplicationType = info.GetInt32(nameof(ApplicationType));
                ApplicationBranch = info.GetInt32(nameof(ApplicationBranch));
                ApplicationVersion = (System.Version)info.GetValue(nameof(ApplicationVersion), typeof(System.Version));
            }
            // After loading, the version is reset to current so the next save writes 1.0.
            ContrIdVersion = _currentVersion;
        }

        private void Init()
        {
            ControllerType = 0;
            ApplicationType = 0;
            ApplicationBranch = 0;
            // The default application version is 1.0 rather than null.
            ApplicationVersion = new System.Version(1, 0);
        }

        protected void UpdateContrId(ControllerIdDto item)
        {
            ControllerType = item.ControllerType;
            ApplicationType = item.ApplicationType;
            ApplicationBranch = item.ApplicationBranch;
            // The version object is shared with the source item, not copied.
            ApplicationVersion = item.ApplicationVersion;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(ControllerType), ControllerType);
            info.AddValue(nameof(ApplicationType), ApplicationType);
            info.AddValue(nameof(ApplicationBranch), ApplicationBranch);
            info.AddValue(nameof(ApplicationVersion), ApplicationVersion);
            // No base call is made here, so base data is written only if a caller adds it.
            info.AddValue(nameof(ContrIdVersion), ContrIdVersion);
        }
    }
}
