using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Class for object instantiation of DTO independent on communication modules, which is free from logging a debugging classes
    /// </summary>
    [Serializable]
    public class HmiProjectDto : ItemDto, IDtoFdDataVersion, IDtoFdDateCreated, IDtoFdDateModified
    {
        #region Filesystem properties (FD)

        /// <summary>
        /// Filesystem property: date and time when the AML file was created 
        /// </summary>
        public DateTime FdDateCreated { get; set; }

        /// <summary>
        /// Filesystem property: date and time when the AML file was last modified
        /// </summary>
        public DateTime FdDateModified { get; set; }

        /// <summary>
        /// Filesystem property: AML project screen shot
        /// </summary>
        public byte[] Preview { get; set; }


        #endregion

        #region Returned Dto Object

        #region IDtoFdDataVersion Members

        /// <summary>
        /// Version of the imported AML project 
        /// </summary>
        public Version DtoFdDataVersion { get; set; }

        #endregion

        #endregion

        #region Statics

        /// <summary>
        /// Not written by GetObjectData. Init rebuilds it in every constructor, including the
        /// deserialization one, so it is never null after construction.
        /// </summary>
        [NonSerialized]
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        #endregion
        #region Own Properties

        /// <summary>
        /// AML project name
        /// </summary>
        public string Name { get; set; }

        public bool TouchMode { get; set; }

        /// <summary>
        /// AML project flag that indicates whether project is running in fullscreen mode
        /// </summary>
        public bool FullscreenProtected { get; set; }

        /// <summary>
        /// Base resolution of AML project (designed resolution)
        /// </summary>
        public Resolution BaseResolution { get; set; }

        /// <summary>
        /// List of controller and controller group links (controller can be in multiple groups)
        /// </summary>
        public List<Tuple<Guid, Guid>> ControllerMappingTable { get; set; }

        /// <summary>
        /// Controller group from which the project has been derived (by way of DeviceDesigner)
        /// </summary>
        public ControllerGroup OriginalControllerGroup { get; set; }

        #region HMIG3 new properties
        /// <summary>
        /// Indicates, whether project is automatic. The onvertion from DIG to AML is on fly.
        /// The window content is not store in project file, but it is on invisible place in GUID 
        /// of AutomaticTemplateIdGuid window
        /// </summary>
        public bool Automatic { get; set; }

        /// <summary>
        /// Special windows for automatics with content on is automatically adjusted 
        /// </summary>
        public Guid AutomaticTemplateIdGuid { get; set; }

        /// <summary>
        /// Description of the hmi project
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Maximal count opened windows, when autorun is setted
        /// </summary>
        public int ControlWindows { get; set; }

        /// <summary>
        /// Indicates, when project is automatic, than window is opened automatic
        /// when InteliVision board is started
        /// </summary>
        public bool IsAutoRun{ get; set; }

        #endregion
        #endregion
        /// <summary>
        /// Stored as MyVersion. The deserialization constructor reads the fields only when the
        /// stored MyVersion equals this value.
        /// </summary>
        private readonly Version _currentVersion = new Version(1, 0);

        /// <summary>
        /// Empty ctor
        /// </summary>
        public HmiProjectDto()
        {
            // Init runs first so every field has a default. MyVersion is set here because the
            // ItemDto constructors leave it unset.
            Init();
            MyVersion = _currentVersion;
        }

        /// <summary>
        /// Empty ctor with id 
        /// </summary>
        /// <param name="id"></param>
        public HmiProjectDto(Guid id)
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
        public HmiProjectDto(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Init runs before any reads, so data stored under another version keeps these
            // defaults. Those defaults include FdDateCreated set to the load time.
            Init();

            // Version equality is used here, so a stored 1.0.0 does not match 1.0. Any mismatch
            // skips every field below.
            if (MyVersion == _currentVersion)
            {
                // Each key here must match one written in GetDtoObjectData. GetValue throws
                // SerializationException for a missing key, so adding a field needs a new version.
                Name = info.GetString("Name");
                TouchMode = info.GetBoolean("TouchMode");
                FullscreenProtected = info.GetBoolean("FullscreenProtected");
                BaseResolution = (Resolution)info.GetValue("BaseResolution", typeof(Resolution));
                FdDateCreated = info.GetDateTime("FdDateCreated");
                FdDateModified = info.GetDateTime("FdDateModified");
                Preview = (byte[])info.GetValue("Preview", typeof(byte[]));
                DtoFdDataVersion = (Version)info.GetValue("DtoFdDataVersion", typeof(Version));
                Automatic = info.GetBoolean("Automatic");
                AutomaticTemplateIdGuid = (Guid)info.GetValue("AutomaticTemplateIdGuid", typeof(Guid));
                Description = info.GetString("Description");
                ControlWindows = info.GetInt32("ControlWindows");
                IsAutoRun = info.GetBoolean("IsAutoRun");
                ControllerMappingTable = (List<Tuple<Guid, Guid>>)info.GetValue("ControllerMappingTable", typeof(List<Tuple<Guid, Guid>>));
                OriginalControllerGroup = (ControllerGroup)info.GetValue("OriginalControllerGroup", typeof(ControllerGroup));
            }
            // Set after the check, so the next serialization writes the current version even when
            // an older one was read.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            Name = string.Empty;
            TouchMode = false;
            FullscreenProtected = true;
            BaseResolution = new Resolution(0, 0);
            // Both dates start at the same local time, because FdDateModified copies FdDateCreated
            // instead of reading the clock again.
            FdDateCreated = DateTime.Now;
            FdDateModified = FdDateCreated;
            Preview = null;
            DtoFdDataVersion = null;
            Automatic = false;
            AutomaticTemplateIdGuid = Guid.Empty;
            Description = null;
            ControlWindows = 0;
            IsAutoRun = false;

            ControllerMappingTable = new List<Tuple<Guid, Guid>>();
            OriginalControllerGroup = null;

            // Per-type limits returned by GetMaxParentType: 1 for HmiWindows and 0 for the other
            // listed types.
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
            { 
                { CoreObjectType.NoType, 0 },
                { CoreObjectType.DeviceGroup, 0 }, 
                { CoreObjectType.HmiProject, 0 }, 
                { CoreObjectType.HmiWindows, 1 } 
            };
        }

        /// <inheritdoc />
        public override bool CanBeAlone
        {
            get { return true; }
        }

        /// <inheritdoc />
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType
        {
            get { return _getMaxParentType; }
        }

        /// <inheritdoc />
        public override bool UpdateMe(object inputItem)
        {
            try
            {
                // A wrong type throws here, before any field changes, and the catch turns that
                // into false. A null input passes the cast, fails at the first member access and
                // also ends in false.
                HmiProjectDto inDto = (HmiProjectDto)inputItem;

                Name = inDto.Name;
                TouchMode = inDto.TouchMode;
                FullscreenProtected = inDto.FullscreenProtected;
                BaseResolution = inDto.BaseResolution;
                FdDateCreated = inDto.FdDateCreated;
                FdDateModified = inDto.FdDateModified;
                // Preview and ControllerMappingTable are assigned by reference, so afterwards both
                // items share the same array and list.
                Preview = inDto.Preview;
                DtoFdDataVersion = inDto.DtoFdDataVersion;
                Automatic = inDto.Automatic;
                AutomaticTemplateIdGuid = inDto.AutomaticTemplateIdGuid;
                Description = inDto.Description;
                ControlWindows = inDto.ControlWindows;
                IsAutoRun = inDto.IsAutoRun;
                ControllerMappingTable = inDto.ControllerMappingTable;
                OriginalControllerGroup = inDto.OriginalControllerGroup;
                // Runs last, so IsDefault and IsUnique change only after all own fields were
                // copied.
                base.UpdateMe(inDto);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <inheritdoc />
        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names and value types here must stay in step with the deserialization
            // constructor.
            info.AddValue("Name", Name);
            info.AddValue("TouchMode", TouchMode);
            info.AddValue("FullscreenProtected", FullscreenProtected);
            info.AddValue("BaseResolution", BaseResolution);
            info.AddValue("FdDateCreated", FdDateCreated);
            info.AddValue("FdDateModified", FdDateModified);
            info.AddValue("Preview", Preview);
            info.AddValue("DtoFdDataVersion", DtoFdDataVersion);
            info.AddValue("Automatic", Automatic);
            info.AddValue("AutomaticTemplateIdGuid", AutomaticTemplateIdGuid);
            info.AddValue("Description", Description);
            info.AddValue("ControlWindows", ControlWindows);
            info.AddValue("IsAutoRun", IsAutoRun);
            info.AddValue("ControllerMappingTable", ControllerMappingTable);
            info.AddValue("OriginalControllerGroup", OriginalControllerGroup);
        }
    }
}
