using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    //So none value has to equals null
    public enum HistoryEnabling : byte
    {
        /// <summary>
        /// The first member has the value 0. This makes ChildSelect the default value of the enum.
        /// </summary>
        ChildSelect,

        EnableAll,

        DisableAll,

        EnableOnlyThis
    }

    public enum HistoryType : byte
    {
        /// <summary>
        /// Stored as a byte. New members must be added at the end so that existing stored values
        /// keep their meaning.
        /// </summary>
        ServiceTool,

        FromOnePc
    }

    public enum ExtraType : byte
    {
        /// <summary>
        /// Values are explicit because they are stored.
        /// </summary>
        Others = 0,

        Picture = 1,

        Description = 2
    }

    /// <summary>
    /// Numbering of the kinds starts at 1; NoType, the value 0, is no valid kind. Members
    /// after HmiProject are numbered implicitly, so inserting a member in the middle shifts every
    /// stored value that follows it.
    /// </summary>
    public enum CoreObjectType : byte
    {
        NoType = 0,

        Controller = 1,

        Group = 2,

        Archive = 3,

        HmiProject = 4,
        Style,

        Template,

        /// <summary>
        /// AstArchive has the implicit value 7.
        /// </summary>
        AstArchive,

        Manual,

        Dictionary,

        Firmware,

        EcuFile,

        Image,

        ControlWindow,

        GraphicFont,

        Curve,

        GeneralFile,

        Clone,

        Connection,

        QuickConnection,

        ConfFile,

        Help,

        Password,

        TranslationUi,

        Font,

        EcuList,

        FwModule,

        FwExtras,

        BufferedArchive,

        Configuration,

        Customer,

        Profile,

        InstalledModule,

        Site,

        AppSwitchBoard,

        Item,

        ArchiveData,

        DeviceGroup,

        HmiWindows,

        HmiResources,

        DeviceResourceGroup,

        Language,

        FixedGroup,

        Log,

        Note
    }

    /// <summary>
    /// Other is 0, so it is the default value.
    /// </summary>
    public enum CurveTypes : byte
    {
        Other = 0,

        Input,

        Output
    }

    /// <summary>
    /// Other is 0, so it is the default value.
    /// </summary>
    public enum DictionaryFormatTypes : byte
    {
        Other = 0,
        
        Trn,

        Xml,

        BinaryFile
    }

    /// <summary>
    /// Esf is 0, so it is the default value.
    /// </summary>
    public enum EcuFileFormat : byte
    {
        Esf = 0,

        Esc,

        FentevoBinary,

        FentevoXml
    }

    /// <summary>
    /// Stored as a byte, so new members must be added only at the end.
    /// </summary>
    public enum ImageUseTypes : byte
    {
        Other = 0,

        Preview,

        Wiring,

        Ecu,

        AppManConfIcons,

        LiteEdit,

        HmiProject,

        Language,

        PlcAdapter,

        Background,

        EcuDoors
    }

    /// <summary>
    /// Other is 0, so it is the default value.
    /// </summary>
    public enum ManualTypes : byte
    {
        Other = 0,

        RefGuide,

        FeatureList,

        AppGuide
    }

    /// <summary>
    /// A flags enum, so the members can be combined. AllValues equals 1|2|4, which is 7. There is
    /// no member for 0, which would mean no comparison.
    /// </summary>
    [Flags]
    public enum ValueValidationType
    {
        EqualValue = 1,

        HigherThanValue = 2,

        LowerThanValue = 4,

        AllValues = 7
    }

    /// <summary>
    /// Can is 0, so it is the default value.
    /// </summary>
    public enum BusTypes : byte
    {
        Can,

        Rs232
    }

    /// <summary>
    /// Alpha is 0, so it is the default value.
    /// </summary>
    public enum BuildTypes : byte
    {
        Alpha,

        Beta,

        Release,

        None
    }

    /// <summary>
    /// The values are powers of two, so several search goals can be combined. For example,
    /// Name|User gives 5. DateModifield is spelled this way in the code.
    /// </summary>
    [Flags]
    public enum NotesSearchedGoals
    { Name = 1, 
      Description = 2, 
      User = 4, 
      DateCreate = 8, 
      DateModifield = 16
    }

    /// <summary>
    /// Purpose = determines the method of data series communication
    /// </summary>
    public enum ConnTypes : int
    {
        /// <summary>
        /// standard working mode - through service server
        /// </summary>
        Standard = 0,

        /// <summary>
        /// alternative mode bypass service server
        /// </summary>
        Alternate = 1
    }

    /// <summary>
    /// Purpose = determines the customization mode
    /// </summary>
    public enum CustomizationMode : int
    {
        /// <summary>
        /// FenteVo customization = no customization
        /// </summary>
        FenteVo = 0,

        /// <summary>
        /// Apm customization
        /// </summary>
        Apm = 1,

        /// <summary>
        /// Unit tests customization - this is used for unit tests startup purposes
        /// </summary>
        UnitTests = 2
    }



    /// <summary>
    /// None is 0, so it is the default value.
    /// </summary>
    public enum WsvSynchronization : byte
    { 
        None,
        WsvToPc,
        PcToWsv,
        Both
    }
}
