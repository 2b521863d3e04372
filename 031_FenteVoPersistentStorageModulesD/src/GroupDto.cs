using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a Group item.
    /// </summary>
    [Serializable]
    public class GroupDto : WsvItemDto
    {
        private readonly Version _currentVersion = new Version(1, 0);
        private HistoryType _historyTypeRead;
        private HistoryEnabling _historyEnable;
        SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the history.
        /// </summary>
        /// <value>The type of the history.</value>
        public HistoryType HistoryTypeRead
        {
            get { return _historyTypeRead; }
            // Both enum setters pass through ItemDto.CheckEnum, so Init, deserialization and
            // UpdateMe all apply the same check.
            set { _historyTypeRead = ItemDto.CheckEnum(value); }
        }

        /// <summary>
        /// Gets or sets the history enable.
        /// </summary>
        /// <value>The history enable.</value>
        public HistoryEnabling HistoryEnable
        {
            get { return _historyEnable; }
            set { _historyEnable = ItemDto.CheckEnum(value); }
        }

        /// <summary>
        ///   Gets the indication if DTO can be stored in DB as row
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be stored as row; otherwise, <c>false</c>.
        /// </value>
        public override bool CanBeAlone
        {           
            get { return true; }         
        }

        /// <summary>
        ///   Gets the maximum parent type.
        /// </summary>
        /// <value>
        ///   The maximum parent type.
        /// </value>
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        #endregion

        #region Construction

        /// <summary>
        ///   Constructor
        /// </summary>
        public GroupDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor
        /// </summary>
        /// <param name="id">Item's Id</param>
        public GroupDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        ///   Constructor for deserialization.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public GroupDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Init();

            // The fields are read only for a 1.0 stream; otherwise the Init defaults (ServiceTool,
            // ChildSelect) stay.
            if (MyVersion == _currentVersion)
            {               
                Name = info.GetString("Name");
                HistoryTypeRead = (HistoryType)info.GetValue("HistoryTypeRead", typeof(HistoryType));
                HistoryEnable = (HistoryEnabling) info.GetValue("HistoryEnable", typeof (HistoryEnabling));
            }

            MyVersion = _currentVersion; 
        }

        private void Init()
        {
            Name = string.Empty;
            HistoryTypeRead = HistoryType.ServiceTool;
            HistoryEnable = HistoryEnabling.ChildSelect;
            // ArchiveData, mapped to 0, is the only parent type listed.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>()
            {
                {
                    CoreObjectType.ArchiveData, 0
                }
            };
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Updates the dto object
        /// </summary>
        /// <param name="inputItem"> Source DTO </param>
        /// <returns> True if update was success</returns>
        public override bool UpdateMe(object inputItem)
        {
            try
            {
                GroupDto gt = (GroupDto)inputItem;
                Name = gt.Name;
                HistoryTypeRead = gt.HistoryTypeRead;
                HistoryEnable = gt.HistoryEnable;

                // The WSV part is updated before the base ItemDto update.
                UpdateWsv(gt);
                base.UpdateMe(gt);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        ///   Gets the object data.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first, then the group fields, with no version gating.
            base.GetDtoObjectData(info, context);

            info.AddValue("Name", Name);
            info.AddValue("HistoryTypeRead", HistoryTypeRead);
            info.AddValue("HistoryEnable", HistoryEnable);
        }

        #endregion
    }
}
