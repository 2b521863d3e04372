namespace FenteVo.Cooperation
{
    /// <summary>
    /// Defines a program code: the program's identification towards a communication counterpart
    /// after the handshake, and the product whose folders <see cref="Paths"/> gives.
    /// The codes up to 0x18 are the handshake codes; a stored code keeps its meaning.
    /// </summary>
    public enum ProgramCode
    {
        None = 0x00,
        IGSNTConfig = 0x01,
        GenConfig = 0x02,
        InteliMonitor = 0x03,
        SuperHyperVisor = 0x04,
        ArchiveEdit = 0x05,
        IDConfig = 0x06,
        DriveConfig = 0x07,
        LiteEdit = 0x08,
        ILNTConfig = 0x09,
        IGSNTAutGenerArchive = 0x0A,
        MPConfig = 0x0B,
        ImportArchive = 0x0C,
        DriveMonitor = 0x0D,
        IV8 = 0x0E,
        GenConfigIS3 = 0x0F,
        NanoEdit = 0x10,
        DriveEdit = 0x11,
        MPNano = 0x12,
        APM303Configurator = 0x13,
        IS3Config = 0x14,
        LiteEdit3 = 0x15,
        IL3Config = 0x16,
        CommunicationService = 0x17,
        IL3ConfigurationLibrary = 0x18,
        IvProg,
        InteliDDE,
        WinScope,
        EsfDebug,
        USBDeviceManager,
        FenteVoPersistentStorage,
        IBConfig,
        IBNTConfig,
        ICBEdit,
        IGSLog,
        ImageManager,
        InteliComServer,
        PLCMonitor,
        FirmwareImport,
        GmSetup,
        UserManagement,
        ScadaRuntime,
        ScadaEditor,
        ApplicationManager,
        LicenceService,
        NanoEditU8,
        InteliNano,
        LiteEditor,
        MCDAQ,
        NotAllowed = 0xFF
    }
}
