namespace FenteVo.GlobalShared
{
    /// <summary>
    /// Controller errors
    /// </summary>
    public enum ControllerError : uint
    {
        /// <summary>
        /// NonExistingCommunicationObject
        /// </summary>
        NonExistingCommunicationObject = 0x06020000,
        /// <summary>
        /// NotAllowedAccess
        /// </summary>
        NotAllowedAccess = 0x06010000,
        /// <summary>
        /// UnexpectedData
        /// </summary>
        UnexpectedData = 0x05030000,
        /// <summary>
        /// ApplicationNotRunning
        /// </summary>
        ApplicationNotRunning = 0x080000FF,
        /// <summary>
        /// UnexpectedMessage
        /// </summary>
        UnexpectedMessage = 0x080000FE,
        /// <summary>
        /// NoUnreadHistoryRecords
        /// </summary>
        NoUnreadHistoryRecords = 0x080000FD,
        /// <summary>
        /// SetpointNotInCfg
        /// </summary>
        SetpointNotInCfg = 0x080000FC,
        /// <summary>
        /// SetpointBadLength
        /// </summary>
        SetpointBadLength = 0x080000FB,
        /// <summary>
        /// InvalidPassword
        /// </summary>
        InvalidPassword = 0x080000FA,
        /// <summary>
        /// EepromQueueFull
        /// </summary>
        EepromQueueFull = 0x080000F9,
        /// <summary>
        /// SetpointIsTooLong
        /// </summary>
        SetpointIsTooLong = 0x080000F8,
        /// <summary>
        /// InvalidCfg
        /// </summary>
        InvalidCfg = 0x080000F7,
        /// <summary>
        /// UnknownCommand
        /// </summary>
        UnknownCommand = 0x080000F6,
        /// <summary>
        /// InvalidCommand
        /// </summary>
        InvalidCommand = 0x080000F5,
        /// <summary>
        /// LongReadData
        /// </summary>
        LongReadData = 0x080000F4,
        /// <summary>
        /// LongWriteData
        /// </summary>
        LongWriteData = 0x080000F3,
        /// <summary>
        /// UnknownPeriphery
        /// </summary>
        UnknownPeriphery = 0x080000F2,
        /// <summary>
        /// InvalidPeripheryOperation
        /// </summary>
        InvalidPeripheryOperation = 0x080000F1,
        /// <summary>
        /// EepromBusy
        /// </summary>
        EepromBusy = 0x080000F0,
        /// <summary>
        /// ProgrammingNotAllowed
        /// </summary>
        ProgrammingNotAllowed = 0x080000EF,
        /// <summary>
        /// PowerError
        /// </summary>
        PowerError = 0x080000EE,
        /// <summary>
        /// NextRequest
        /// </summary>
        NextRequest = 0x080000ED,
        /// <summary>
        /// ProgrammingError
        /// </summary>
        ProgrammingError = 0x080000EC,
        /// <summary>
        /// TimeoutIgmu
        /// </summary>
        TimeoutIgmu = 0x080000EB,
        /// <summary>
        /// CantWriteNotRespondignExternalDevice
        /// </summary>
        CantWriteNotRespondingExternalDevice = 0x080000EA,
        /// <summary>
        /// CantWriteSetpointIsntDefinedInExternalDevice
        /// </summary>
        CantWriteSetpointIsntDefinedInExternalDevice = 0x080000E9,
        /// <summary>
        /// TerminalAccessDisabled
        /// </summary>
        TerminalAccessDisabled = 0x080000E8,
        /// <summary>
        /// InvalidAddress
        /// </summary>
        InvalidAddress = 0x080000E7,
        /// <summary>
        /// BadOscilloscopeDefinition
        /// </summary>
        BadOscilloscopeDefinition = 0x080000E6,
        /// <summary>
        /// BadKey
        /// </summary>
        BadKey = 0x080000E5,
        /// <summary>
        /// KeyError
        /// </summary>
        KeyError = 0x080000E4,
        /// <summary>
        /// BadWriteValue
        /// </summary>
        BadWriteValue = 0x080000E3,

        /// <summary>
        /// NoSlot
        /// </summary>
        NoSlot = 0x080000E2,
        /// <summary>
        /// NoConnection
        /// </summary>
        NoConnection = 0x080000E1,
        /// <summary>
        /// LockBlockRead
        /// </summary>
        LockBlockRead = 0x080000E0,
        /// <summary>
        /// LockCommand
        /// </summary>
        LockCommand = 0x080000DF,
        /// <summary>
        /// LockHistoryRequest
        /// </summary>
        LockHistoryRequest = 0x080000DE,
        /// <summary>
        /// LockProgramming
        /// </summary>
        LockProgramming = 0x080000DD,
        /// <summary>
        /// IBCommError
        /// </summary>
        IBCommError = 0x080000DC,
        /// <summary>
        /// ActiveCallRequestData
        /// </summary>
        ActiveCallRequestData = 0x080000DB,
        /// <summary>
        /// ActiveCallRequestSms
        /// </summary>
        ActiveCallRequestSms = 0x080000DA,
        /// <summary>
        /// ActiveCallRequestEmail
        /// </summary>
        ActiveCallRequestEmail = 0x080000D9,
        /// <summary>
        /// ActiveCallRequestMobil
        /// </summary>
        ActiveCallRequestMobil = 0x080000D8,
        /// <summary>
        /// ActiveCallRequestFax
        /// </summary>
        ActiveCallRequestFax = 0x080000D7,
        /// <summary>
        /// AccessDeniedAbort
        /// </summary>
        AccessDeniedAbort = 0x080000D6,
        /// <summary>
        /// IBAccessDenied
        /// </summary>
        IBAccessDenied = 0x080000D5,
        /// <summary>
        /// DataOverrun
        /// </summary>
        DataOverrun = 0x080000D4,
        /// <summary>
        /// AccessRghtMissing
        /// </summary>
        AccessRightMissing = 0x080000D3,
        /// <summary>
        /// AdministratorRequired
        /// </summary>
        AdministratorRequired = 0x080000D2,
        /// <summary>
        /// AdministratorBadUser
        /// </summary>
        AdministratorBadUser = 0x080000D1,
        /// <summary>
        /// ParamValueForced
        /// </summary>
        ParamValueForced = 0x080000D0,
        /// <summary>
        /// AdminRequestedBadOperation
        /// </summary>
        AdminRequestedBadOperation = 0x080000CF,

        /// <summary>
        /// UnmatchedMode
        /// </summary>
        UnmatchedMode = 0x080000CE,
        /// <summary>
        /// UnmatchedInterface
        /// </summary>
        UnmatchedInterface = 0x080000CD,
        /// <summary>
        /// HwFlow
        /// </summary>
        HwFlow = 0x080000CC,
        /// <summary>
        /// SwFlow
        /// </summary>
        SwFlow = 0x080000CB,
        /// <summary>
        /// IpAddressDenied
        /// </summary>
        IpAddressDenied = 0x080000CA,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0x080000C9,
        /// <summary>
        /// BadRegister
        /// </summary>
        BadRegister = 0x080000C8,
        /// <summary>
        /// AlarmLock
        /// </summary>
        AlarmLock = 0x080000C7,
        /// <summary>
        /// HistoryLock
        /// </summary>
        HistoryLock = 0x080000C6,
        /// <summary>
        /// BadAlarmStart
        /// </summary>
        BadAlarmStart = 0x080000C5,
        /// <summary>
        /// UnknownHistoryRecord
        /// </summary>
        UnknownHistoryRecord = 0x080000C4,
        /// <summary>
        /// TooManyObjects
        /// </summary>
        TooManyObjects = 0x080000C3,
        /// <summary>
        /// TerminalNotReady
        /// </summary>
        TerminalNotReady = 0x080000C2,
        /// <summary>
        /// TerminalCommunicationError
        /// </summary>
        TerminalCommunicationError = 0x080000C1,
        /// <summary>
        /// WriteLocked
        /// </summary>
        WriteLocked = 0x080000C0,
        /// <summary>
        /// NodeTimeout
        /// </summary>
        NodeTimeout = 0x080000B9,
        /// <summary>
        /// NodeNoMemory
        /// </summary>
        NodeNoMemory = 0x080000B8,
        /// <summary>
        /// WriteError
        /// </summary>
        WriteError = 0x080000B7,
        /// <summary>
        /// NoControllerAddress
        /// </summary>
        NoControllerAddress = 0x080000B6,
        /// <summary>
        /// IBNotRegistered
        /// </summary>
        IBNotRegistered = 0x080000B5,
        /// <summary>
        /// NoIBPrompt
        /// </summary>
        NoIBPrompt = 0x080000B4,
        /// <summary>
        /// TooManyConnections
        /// </summary>
        TooManyConnections = 0x080000B3,
        /// <summary>
        /// ControllerInitialized
        /// </summary>
        ControllerInitialized = 0x080000B2,
        /// <summary>
        /// BadHistoryRecord
        /// </summary>
        BadHistoryRecord = 0x080000B1,

        /// <summary>
        /// BadLanguage
        /// </summary>
        BadLanguage = 0x080000B0,
        /// <summary>
        /// BadObject
        /// </summary>
        BadObject = 0x080000AF,
        /// <summary>
        /// LockAccess
        /// </summary>
        LockAccess = 0x080000AE,
        /// <summary>
        /// BadProgrammingData
        /// </summary>
        BadProgrammingData = 0x080000AD,
        /// <summary>
        /// BadCfgVersion
        /// </summary>
        BadCfgVersion = 0x080000AC,
        /// <summary>
        /// ServerBusy
        /// </summary>
        ServerBusy = 0x080000AB,
        /// <summary>
        /// ConfigBusy
        /// </summary>
        ConfigBusy = 0x080000AA,
        /// <summary>
        /// ActiveCallEventEmail
        /// </summary>
        ActiveCallEventEmail = 0x080000A7,

        /// <summary>
        /// TimeHistoryRecord
        /// </summary>
        TimeHistoryRecord = 0x080000A6,
        /// <summary>
        /// ActiveCallEventSms
        /// </summary>
        ActiveCallEventSms = 0x080000A5,
        /// <summary>
        /// PeripheryIdle
        /// </summary>
        PeripheryIdle = 0x080000A4,
        /// <summary>
        /// ShortMemory
        /// </summary>
        ShortMemory = 0x080000A3,
        /// <summary>
        /// ProgrammingBadRequest
        /// </summary>
        ProgrammingBadRequest = 0x080000A2,
        /// <summary>
        /// ProgrammingBadAddress
        /// </summary>
        ProgrammingBadAddress = 0x080000A1,
        /// <summary>
        /// ProgrammingOverMemory
        /// </summary>
        ProgrammingOverMemory = 0x080000A0,
        /// <summary>
        /// PeripheryNotExist
        /// </summary>
        PeripheryNotExist = 0x0800009F,

        /// <summary>
        /// ActiveCallRequestTrap
        /// </summary>
        ActiveCallRequestTrap = 0x0800009B,
        /// <summary>
        /// ActiveCallRequestGeneralSms
        /// </summary>
        ActiveCallRequestGeneralSms = 0x0800009A,
        /// <summary>
        /// ActiveCallRequestGeneralEmail
        /// </summary>
        ActiveCallRequestGeneralEmail = 0x08000099,
        /// <summary>
        /// EmailSmsFailed
        /// </summary>
        EmailSmsFailed = 0x08000098,
        /// <summary>
        /// InvalidIdChip
        /// </summary>
        InvalidIdChip = 0x08000097,
        /// <summary>
        /// HistoryEmptied
        /// </summary>
        HistoryEmptied = 0x08000096,
        /// <summary>
        /// CantCloseConnection
        /// </summary>
        CantCloseConnection = 0x08000095,
        /// <summary>
        /// ProgrammingBadCfg
        /// </summary>
        ProgrammingBadCfg = 0x08000094,

        // The names below are the ones the callers use. Three are other names of codes above;
        // the rest take free codes below the last one.
        ReadingOfUnknownObject = NonExistingCommunicationObject,
        IgmuRequestTimeout = TimeoutIgmu,
        LackOfMemory = ShortMemory,
        AccessCodeIsNotValid = 0x08000093,
        AccessDeniedWithoutPassword = 0x08000092,
        AccessRightsNotDefined = 0x08000091,
        ArchiveNotFoundCommObjectNotExisting = 0x08000090,
        BadDataFormat = 0x0800008F,
        CanNotRecognizeFile = 0x0800008E,
        CommObjNotAvailable = 0x0800008D,
        CompileError = 0x0800008C,
        ControllerIsRunning = 0x0800008B,
        CrcError = 0x0800008A,
        IncompatibleModuleVersions = 0x08000089,
        IncorrectPlatformId = 0x08000088,
        IncorrectVersion = 0x08000087,
        InvalidMessageObject = 0x08000086,
        InvalidNumericParameterValue = 0x08000085,
        MissingDataElement = 0x08000084,
        NotConfigured = 0x08000083,
        NotEncrypted = 0x08000082,
        NotExist = 0x08000081,
        ObjectNotAccessible = 0x08000080,
        OutOfRange = 0x0800007F,
        PasswordIsNotSufficient = 0x0800007E,
        PlatformIdNotCorrect = 0x0800007D,
        ProgrammingFailed = 0x0800007C,
        ProtectedByPassword = 0x0800007B,
        ResponseValueNotPrepared = 0x0800007A,
        SfxElementNotSelected = 0x08000079,
        SourceCodeChanged = 0x08000078,
        Timeout = 0x08000077,
        UnknownCommunicationAddress = 0x08000076,
        VersionNotCorrect = 0x08000075,
        WritePasswordIsInsufficient = 0x08000074,
    }
}
