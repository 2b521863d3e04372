/*
 * Defines a fixed catalog of numbered controller communication objects. Each entry is a shared
 * static instance holding a number, an optional size and read/write access flags. When the type is
 * first used, the static constructor scans those public static fields with reflection and builds
 * two tables keyed by number: one maps back to the instance and the other to the field name.
 * Implicit conversions let an object be passed where an int is expected and turn any int back into
 * an object, reusing the catalog entry when one exists. Equality, hashing and the comparison
 * operators look only at Number, so an ad hoc instance and a catalog entry with the same number
 * are interchangeable. ToString uses the name table to print readable numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace FenteVo.Controller.Common
{
    /// <summary>
    /// Only Number is marked as a data member, so serialization carries just the number and drops
    /// Size and Access. DataContractSerializer does not run constructors, so a deserialized
    /// instance has Size null and Access at None. It still compares equal to the catalog entry with
    /// the same number, because equality uses Number alone.
    /// </summary>
    [DataContract]
    public class CommunicationObject
    {
        #region Objects
        /// <summary>
        /// Each entry below calls the private constructor with its number and, optionally, a size
        /// and access flags. An omitted size stays null and an omitted access becomes ReadAndWrite.
        /// These fields are set before the static constructor reads them, because C# runs static
        /// field initializers before the static constructor body.
        /// </summary>
        public static readonly CommunicationObject ProgramData = new CommunicationObject(0);
        public static readonly CommunicationObject ProgramEnd = new CommunicationObject(1);
        /// <summary>
        /// Entries with only a number, like this one and its neighbours, have Size null and Access
        /// ReadAndWrite (value 3).
        /// </summary>
        public static readonly CommunicationObject KWHours = new CommunicationObject(8205);
        public static readonly CommunicationObject RunHours = new CommunicationObject(8206);
        public static readonly CommunicationObject NumStarts = new CommunicationObject(8207);
        public static readonly CommunicationObject RpmG = new CommunicationObject(8209);
        /// <summary>
        /// A second argument fixes the size, here 1, while access stays at the default
        /// ReadAndWrite.
        /// </summary>
        public static readonly CommunicationObject ControllerMode = new CommunicationObject(8315, 1);
        public static readonly CommunicationObject ILNTGCBGreenState = new CommunicationObject(8316, 1);
        public static readonly CommunicationObject ILNTGCBRedState = new CommunicationObject(8317, 1);
        public static readonly CommunicationObject ILNTMCBGreenState = new CommunicationObject(8318, 1);
        public static readonly CommunicationObject ILNTMCBRedState = new CommunicationObject(8319, 1);
        public static readonly CommunicationObject ILNTGenGreenState = new CommunicationObject(8320, 1);
        public static readonly CommunicationObject ILNTGenRedState = new CommunicationObject(8321, 1);
        public static readonly CommunicationObject ILNTMainsGreenState = new CommunicationObject(8322, 1);
        public static readonly CommunicationObject ILNTMainsRedState = new CommunicationObject(8323, 1);
        public static readonly CommunicationObject SwVersionOld = new CommunicationObject(8393, 1);
        public static readonly CommunicationObject KWhours1 = new CommunicationObject(8536);
        public static readonly CommunicationObject KWhours2 = new CommunicationObject(8537);
        public static readonly CommunicationObject KWhours3 = new CommunicationObject(8538);
        public static readonly CommunicationObject KvarHours = new CommunicationObject(8539);
        public static readonly CommunicationObject GensetName = new CommunicationObject(8637);
        public static readonly CommunicationObject Branch = new CommunicationObject(8707, 1);
        public static readonly CommunicationObject FuelCounter = new CommunicationObject(9040);
        public static readonly CommunicationObject EngineState = new CommunicationObject(9244, 1);
        public static readonly CommunicationObject BreakerState = new CommunicationObject(9245, 1);
        public static readonly CommunicationObject ControllerModeLegacyValue = new CommunicationObject(9651, 1);
        public static readonly CommunicationObject ControllerModeMirror = new CommunicationObject(9887, 1);
        public static readonly CommunicationObject ILNTMCBFDBGreenState = new CommunicationObject(9647, 1);
        public static readonly CommunicationObject ServiceTime = new CommunicationObject(9648);
        /// <summary>
        /// Four consecutive numbers, 9700 to 9703, each with no size and default access; each is a
        /// separate key in both lookup tables.
        /// </summary>
        public static readonly CommunicationObject IntegralBin0 = new CommunicationObject(9700);
        public static readonly CommunicationObject IntegralBin1 = new CommunicationObject(9701);
        public static readonly CommunicationObject IntegralBin2 = new CommunicationObject(9702);
        public static readonly CommunicationObject IntegralBin3 = new CommunicationObject(9703);
        public static readonly CommunicationObject OilCounter = new CommunicationObject(9817);
        public static readonly CommunicationObject Rpm = new CommunicationObject(10123);
        public static readonly CommunicationObject RemoteControlBinary = new CommunicationObject(10627);
        public static readonly CommunicationObject MainsKwhE = new CommunicationObject(11025);
        public static readonly CommunicationObject MainsKvarhE = new CommunicationObject(11026);
        public static readonly CommunicationObject EmStopCnt = new CommunicationObject(11195);
        public static readonly CommunicationObject ShutDownCnt = new CommunicationObject(11196);
        public static readonly CommunicationObject RunHours2 = new CommunicationObject(11225);
        public static readonly CommunicationObject RunHours3 = new CommunicationObject(11226);
        public static readonly CommunicationObject RunHours4 = new CommunicationObject(11227);
        public static readonly CommunicationObject FuelManRefTot = new CommunicationObject(11333);
        public static readonly CommunicationObject FuelAutRefTot = new CommunicationObject(11334);
        public static readonly CommunicationObject FuelConTot = new CommunicationObject(11373);
        /// <summary>
        /// This is the first entry that passes an explicit access: size 4 with only the Read flag.
        /// Access therefore holds 2 rather than 3, and a test for the Write flag on it is false.
        /// </summary>
        public static readonly CommunicationObject StatusDW = new CommunicationObject(11388, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ILNTBusGreenState = new CommunicationObject(11420, 1);
        public static readonly CommunicationObject ConnectionType1 = new CommunicationObject(12058, 1);
        public static readonly CommunicationObject ConnectionType2 = new CommunicationObject(12059, 1);
        public static readonly CommunicationObject ConnectionType3 = new CommunicationObject(12060, 1);
        public static readonly CommunicationObject RunHours5 = new CommunicationObject(12924);
        public static readonly CommunicationObject RunHours6 = new CommunicationObject(12925);
        public static readonly CommunicationObject TotalIn = new CommunicationObject(13433);
        public static readonly CommunicationObject TotalOut = new CommunicationObject(13434);
        public static readonly CommunicationObject NumOfCycles = new CommunicationObject(13435);
        public static readonly CommunicationObject ApplicationMode = new CommunicationObject(14446, 1);
        /// <summary>
        /// Passing null as the size together with an access flag leaves the size unspecified while
        /// still narrowing access. The same pattern recurs for many Read and Write entries below.
        /// </summary>
        public static readonly CommunicationObject TerminalDescriptions = new CommunicationObject(24089, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject TimeUntilPasswordEnteringUnblocks = new CommunicationObject(24109, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject WebServerEnabled = new CommunicationObject(24110, 1);
        public static readonly CommunicationObject PasswordTimeValidity = new CommunicationObject(24111, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject MemoryAvailableForBlockWrite = new CommunicationObject(24112, 2, CommunicationObject.AccessType.Read);
        /// <summary>
        /// Some sizes are written in hexadecimal: 0x40 here is 64, and 0x20 in other entries is 32.
        /// </summary>
        public static readonly CommunicationObject EmailAddressForPasswordRecovery = new CommunicationObject(24113, 0x40);
        public static readonly CommunicationObject PasswordReset = new CommunicationObject(24114);
        public static readonly CommunicationObject FileData = new CommunicationObject(24160);
        public static readonly CommunicationObject FileOperation = new CommunicationObject(24161);
        /// <summary>
        /// Access here is Write only, value 1, so a test for the Read flag on this entry is false.
        /// </summary>
        public static readonly CommunicationObject ProgramEndX = new CommunicationObject(24190, 1, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject ProgramDataX = new CommunicationObject(24191, null, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject ProgramBeginX = new CommunicationObject(24192, null, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject ConfigurationTableCrc32 = new CommunicationObject(24205, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject SwPatchVersion = new CommunicationObject(24212, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject SwVersion = new CommunicationObject(24213, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject Discovery = new CommunicationObject(24237, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject PasswordProtection = new CommunicationObject(24243, 1);
        public static readonly CommunicationObject NotReadHistoryRecordsDescriptionExtended = new CommunicationObject(24251, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject MaxMessageDataLengths = new CommunicationObject(24269, 5);
        public static readonly CommunicationObject UsbCommunicationMode = new CommunicationObject(24270, 1);
        public static readonly CommunicationObject AllowProgramming = new CommunicationObject(24281, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ProgramResult = new CommunicationObject(24316, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject SubstituteSwitches = new CommunicationObject(24329, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject AlarmListExtended = new CommunicationObject(24348, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject AirgateUdpPromt2 = new CommunicationObject(24356, 10, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject AirgateTcpPrompt = new CommunicationObject(24359, 10, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject AirgateName = new CommunicationObject(24380, 0x20, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject ControllerType = new CommunicationObject(24400, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ConnectedPeripheryList = new CommunicationObject(24434, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ModemCommunicationInterface = new CommunicationObject(24435, 1);
        public static readonly CommunicationObject ModemAdditionalInitializationString = new CommunicationObject(24436, 0x20);
        public static readonly CommunicationObject ModemCommunicationControl = new CommunicationObject(24437, 1, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject IdentificationChip = new CommunicationObject(24438, 0x44, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ControllerProperties = new CommunicationObject(24439, null, CommunicationObject.AccessType.Read);
        /// <summary>
        /// UserAccessAttributes0 to 7 take eight consecutive numbers, 24440 to 24447, each with
        /// size 8 and Read only. Each is a separate dictionary key, so ToString names the exact
        /// one, e.g. "24443(UserAccessAttributes3)".
        /// </summary>
        public static readonly CommunicationObject UserAccessAttributes0 = new CommunicationObject(24440, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes1 = new CommunicationObject(24441, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes2 = new CommunicationObject(24442, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes3 = new CommunicationObject(24443, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes4 = new CommunicationObject(24444, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes5 = new CommunicationObject(24445, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes6 = new CommunicationObject(24446, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes7 = new CommunicationObject(24447, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CryptedAccessData = new CommunicationObject(24448, 0x18, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject EcomAdditionalInitializationString = new CommunicationObject(24449, 0x20);
        public static readonly CommunicationObject EcomInterface = new CommunicationObject(24450, 1);
        public static readonly CommunicationObject Uart2Communication = new CommunicationObject(24451, 1);
        public static readonly CommunicationObject ReadCommunicationObjectsData = new CommunicationObject(24452, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ReadCommunicationObjectsDescription = new CommunicationObject(24453, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ForcedParametersStates = new CommunicationObject(24454, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAccessAttributes = new CommunicationObject(24455, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ExtendedCommunicationState = new CommunicationObject(24456, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject MemoryReadWrite = new CommunicationObject(24457);
        /// <summary>
        /// This entry spells out ReadAndWrite, which is the same value, 3, that the constructor
        /// would use by default.
        /// </summary>
        public static readonly CommunicationObject IndirectReadWrite = new CommunicationObject(24458, null, CommunicationObject.AccessType.ReadAndWrite);
        public static readonly CommunicationObject UserNames = new CommunicationObject(24459, 0x80, CommunicationObject.AccessType.Read);
        /// <summary>
        /// UserAlias0 to 7 take 24460 to 24467 with size 0x10 (16) and Read only. UserAlias at
        /// 24468 has the same size but keeps the default ReadAndWrite.
        /// </summary>
        public static readonly CommunicationObject UserAlias0 = new CommunicationObject(24460, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias1 = new CommunicationObject(24461, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias2 = new CommunicationObject(24462, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias3 = new CommunicationObject(24463, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias4 = new CommunicationObject(24464, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias5 = new CommunicationObject(24465, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias6 = new CommunicationObject(24466, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias7 = new CommunicationObject(24467, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UserAlias = new CommunicationObject(24468, 0x10);
        public static readonly CommunicationObject PeripheryModuleIdentification = new CommunicationObject(24469, 4);
        public static readonly CommunicationObject UserIdentification = new CommunicationObject(24470, 1);
        public static readonly CommunicationObject CylinderVibrations = new CommunicationObject(24471, 20, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject UsersAdministrations = new CommunicationObject(24472, 0x11, CommunicationObject.AccessType.Write);
        /// <summary>
        /// A size of 0 is not the same as null. Size.HasValue is true here and the value is zero,
        /// whereas entries that omit the size have no value.
        /// </summary>
        public static readonly CommunicationObject StopSoundRecord = new CommunicationObject(24473, 0, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject StartSoundRecord = new CommunicationObject(24474, 0, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject SoundRecordChannel = new CommunicationObject(24475, 1);
        public static readonly CommunicationObject J1708DiagnosticData = new CommunicationObject(24476, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ModbusSpeed = new CommunicationObject(24477, 1);
        public static readonly CommunicationObject DiagnosticCodes = new CommunicationObject(24478, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject DisplayBrightness = new CommunicationObject(24479, 1);
        public static readonly CommunicationObject ValueDataCategoryOT = new CommunicationObject(24480, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ControllerOperationTime = new CommunicationObject(24481, 4);
        public static readonly CommunicationObject LongestEventIdentification = new CommunicationObject(24482, 3, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject MaxEventTime = new CommunicationObject(24483, 2);
        public static readonly CommunicationObject MaxMainProgramLoopTime = new CommunicationObject(24484, 2);
        public static readonly CommunicationObject DiagnosticData = new CommunicationObject(24485, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject SelectedLanguageIndex = new CommunicationObject(24486, 1);
        public static readonly CommunicationObject TerminalTextTableCrc = new CommunicationObject(24487, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject SelectedLanguageIdentification = new CommunicationObject(24488, 4);
        public static readonly CommunicationObject ConfigurationTableMaximalLength = new CommunicationObject(24489, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject TerminalTextTableLength = new CommunicationObject(24490, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject TerminalConfigurationTableLength = new CommunicationObject(24491, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ConfigurationTableLength = new CommunicationObject(24492, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject LanguageList = new CommunicationObject(24493, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject TextTable = new CommunicationObject(24494, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject InternalTerminalState = new CommunicationObject(24495, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ControllerState = new CommunicationObject(24496, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject EventHistoryRequestedRecords = new CommunicationObject(24497, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject EventHistoryRequestedRecordsCount = new CommunicationObject(24498, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject MaxConnectedControllersCount = new CommunicationObject(24499, 1);
        public static readonly CommunicationObject UnreadHistoryRecordsCount = new CommunicationObject(24500, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ControllerIdentificationString = new CommunicationObject(24501, 0x20, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ImacsValues = new CommunicationObject(24502, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ConnectionIdentification = new CommunicationObject(24503, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ReturnCallRequest = new CommunicationObject(24504, 0x24, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject CallRequestCount = new CommunicationObject(24505, 1);
        public static readonly CommunicationObject Version = new CommunicationObject(24506, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ReadDataToSms = new CommunicationObject(24507, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject WriteDataFromSms = new CommunicationObject(24508, null, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject CallModuleIdentification = new CommunicationObject(24509, 1, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject NotReadHistoryRecordsDescription = new CommunicationObject(24510, 8, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ControllerStrain = new CommunicationObject(24511, 13, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject RingCount = new CommunicationObject(24512, 1);
        public static readonly CommunicationObject PasswordLevel1Change = new CommunicationObject(24513, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject PasswordLevel2Change = new CommunicationObject(24514, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject HwKeyProperties = new CommunicationObject(24515, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject InternalTerminalVersion = new CommunicationObject(24516, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject LEDState = new CommunicationObject(24517, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ActualHistoryRecord = new CommunicationObject(24518, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject HistoryWindow = new CommunicationObject(24519, 4);
        /// <summary>
        /// Number 24520 has no entry between 24519 and 24521, so converting 24520 to a
        /// CommunicationObject yields a fresh unnamed instance rather than a catalog entry.
        /// </summary>
        public static readonly CommunicationObject RemoteKeyboard = new CommunicationObject(24521, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject Uart1Communication = new CommunicationObject(24522, 1);
        public static readonly CommunicationObject LastModbusError = new CommunicationObject(24523, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject PasswordForWrite = new CommunicationObject(24524, 2);
        /// <summary>
        /// Entries do not follow numeric order; 24286 sits here between 24524 and 24525. Order in
        /// the source does not affect lookup, because both tables are keyed by number, but each
        /// number may appear only once or building the tables fails.
        /// </summary>
        public static readonly CommunicationObject PasswordForWriteHash = new CommunicationObject(24286, 0x20);
        public static readonly CommunicationObject Oscilloscope = new CommunicationObject(24525);
        public static readonly CommunicationObject CommunicationStateAndValueDataAndStatesAll = new CommunicationObject(24526, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CommunicationStateAndValueDataAndStatesCategoryI = new CommunicationObject(24527, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject InteliMains = new CommunicationObject(24528, 4, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject ValueStatesAndDataAll = new CommunicationObject(24529, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValueStatesAndDataCategoryIII = new CommunicationObject(24530, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValueStatesAndDataCategoryII = new CommunicationObject(24531, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValueStatesAndDataCategoryI = new CommunicationObject(24532, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject VersionIB = new CommunicationObject(24533, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject VerifyAccess = new CommunicationObject(24534, 0x10, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject VerifyAccessHash = new CommunicationObject(24324, 0x20);
        public static readonly CommunicationObject ChangeAccess = new CommunicationObject(24535, null, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject GsmPin = new CommunicationObject(24536, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject ControllerAddress = new CommunicationObject(24537, 1);
        public static readonly CommunicationObject HistoryLength = new CommunicationObject(24538, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CallIdentification = new CommunicationObject(24539, 1, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject EndCall = new CommunicationObject(24540, 1, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject CallRequestData = new CommunicationObject(24541, 1, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CallAddress = new CommunicationObject(24542, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ParametersR = new CommunicationObject(24543, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ParametersP = new CommunicationObject(24544, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject AlarmList = new CommunicationObject(24545, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ProgramBegin = new CommunicationObject(24546, 4, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject DisplayContrast = new CommunicationObject(24547, 1);
        public static readonly CommunicationObject SerialNumber = new CommunicationObject(24548, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject PasswordLevel3Change = new CommunicationObject(24549, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject CommandArgument = new CommunicationObject(24550, 4);
        public static readonly CommunicationObject Command = new CommunicationObject(24551, 2, CommunicationObject.AccessType.Write);
        public static readonly CommunicationObject SystemTime = new CommunicationObject(24552);
        public static readonly CommunicationObject Date = new CommunicationObject(24553, 3);
        public static readonly CommunicationObject Time = new CommunicationObject(24554, 3);
        public static readonly CommunicationObject ValueStatesAll = new CommunicationObject(24555, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValueStatesCategoryIII = new CommunicationObject(24556, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValueStatesCategoryII = new CommunicationObject(24557, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValueStatesCategoryI = new CommunicationObject(24558, null, CommunicationObject.AccessType.Read);
        /// <summary>
        /// ParametersAll passes only the number, so it has null size and ReadAndWrite, unlike the
        /// neighbouring Values entries, which are Read only.
        /// </summary>
        public static readonly CommunicationObject ParametersAll = new CommunicationObject(24559);
        public static readonly CommunicationObject ValuesAll = new CommunicationObject(24560, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValuesCategoryIII = new CommunicationObject(24561, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValuesCategoryII = new CommunicationObject(24562, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ValuesCategoryI = new CommunicationObject(24563, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject MaxHistoryRecords = new CommunicationObject(24564, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ReadIndexInHistory = new CommunicationObject(24565, 2);
        public static readonly CommunicationObject WriteIndexInHistory = new CommunicationObject(24566, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject OlderHistoryRecord = new CommunicationObject(24567, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject YoungerHistoryRecord = new CommunicationObject(24568, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject YoungestHistoryRecord = new CommunicationObject(24569, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject NewHistoryRecords = new CommunicationObject(24570, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CommunicationState = new CommunicationObject(24571, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject TerminalConfigurationTableCrc16 = new CommunicationObject(24572, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ConfigurationTableCrc16 = new CommunicationObject(24573, 2, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject TerminalConfigurationTable = new CommunicationObject(24574, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject ConfigurationTable = new CommunicationObject(24575, null, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject FirmwareVersionText = new CommunicationObject(24339, 0x10, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CloneData = new CommunicationObject(24410, 0x1c);
        public static readonly CommunicationObject CloneDataWithCheck = new CommunicationObject(24287, 30);
        public static readonly CommunicationObject CloneUserManagement = new CommunicationObject(24139);
        public static readonly CommunicationObject CloneUserManagementAliases = new CommunicationObject(24138);
        /// <summary>
        /// Numbers in the last group drop back into lower ranges, such as 9090 among values above
        /// 24000; this is fine for the same reason that source order does not matter.
        /// </summary>
        public static readonly CommunicationObject PasswordDecodeLegacy = new CommunicationObject(9090, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject PasswordDecode = new CommunicationObject(24202, 4, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject FenteVoStandardProduct = new CommunicationObject(24126, 1, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject EcdhPublicKey = new CommunicationObject(24119);
        public static readonly CommunicationObject ControllerFirmwareIdentificaton = new CommunicationObject(24115, 1, CommunicationObject.AccessType.Read);
        public static readonly CommunicationObject CompatibilityWithCommunicationServer = new CommunicationObject(24077, 4, CommunicationObject.AccessType.Read);
        #endregion

        /// <summary>
        /// Maps each catalog number to its shared instance. It is filled once in the static
        /// constructor and read by the int-to-object conversion. Nothing is added to it afterwards,
        /// so instances made for unknown numbers are not cached.
        /// </summary>
        static readonly Dictionary<int, CommunicationObject> _communicationObjects;
        /// <summary>
        /// Maps each catalog number to the name of the field that holds it; only ToString reads it.
        /// </summary>
        static readonly Dictionary<int, string> _names;

        /// <summary>
        /// The number that identifies the object; it alone decides equality, hashing, the
        /// dictionary keys and the ToString text. Catalog instances are shared by every caller, so
        /// assigning a new Number to one changes it everywhere, while both tables keep the number
        /// read at initialization.
        /// </summary>
        [DataMember]
        public int Number { get; set; }
        /// <summary>
        /// Null when the entry gives no size, otherwise the given value, which can be 0. It is not
        /// a data member, so it does not survive serialization.
        /// </summary>
        public int? Size { get; set; }
        /// <summary>
        /// Flags from AccessType. Catalog entries default to ReadAndWrite, while a deserialized
        /// instance holds the enum default None because this property is not serialized.
        /// </summary>
        public AccessType Access { get; set; }

        /// <summary>
        /// Runs once, after all the static field initializers above, so every catalog field already
        /// holds its instance when reflection reads it.
        /// </summary>
        static CommunicationObject()
        {
            // Reflection picks the public static fields whose declared type is exactly
            // CommunicationObject, reads each value with a null target because the fields are
            // static, and keys the results by Number. ToDictionary throws ArgumentException on a
            // repeated number. Any exception here surfaces as a TypeInitializationException on
            // first use of the class, and the type then stays unusable for the rest of the
            // process.
            _communicationObjects = typeof (CommunicationObject).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(f => f.FieldType == typeof (CommunicationObject)).Select(f => (CommunicationObject) f.GetValue(null)).ToDictionary(c => c.Number);
            // Repeats the same field scan to pair each number with its field name, e.g. 24552 with
            // SystemTime, under the same one-entry-per-number rule. A new public static field of
            // this type is picked up by both tables with no other change.
            _names = typeof (CommunicationObject).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Where(f => f.FieldType == typeof(CommunicationObject)).ToDictionary(f => ((CommunicationObject)f.GetValue(null)).Number, f => f.Name);
        }

        /// <summary>
        /// Private, so instances are made only here: the catalog entries and the instances the int
        /// conversion creates for unknown numbers. The parameter defaults give a null size and
        /// ReadAndWrite access.
        /// </summary>
        CommunicationObject(int number, int? size = null, AccessType access = AccessType.ReadAndWrite)
        {
            Number = number;
            Size = size;
            Access = access;
        }

        /// <summary>
        /// Lets an object be used where an int is expected; for example, SystemTime becomes 24552.
        /// A null reference throws NullReferenceException here, since Number is read without a
        /// check.
        /// </summary>
        public static implicit operator int(CommunicationObject communicationObject)
        {
            return communicationObject.Number;
        }

        /// <summary>
        /// Turns an int back into an object. For a known number, a round trip through both
        /// conversions returns the same catalog reference.
        /// </summary>
        public static implicit operator CommunicationObject(int number)
        {
            CommunicationObject communicationObject;

            // An unknown number gets a new instance on every call, with null size, ReadAndWrite
            // access and no name in ToString. Two such instances for the same number are different
            // references, but they compare equal through Equals and ==.
            if (!_communicationObjects.TryGetValue(number, out communicationObject))
                return new CommunicationObject(number);

            // A known number returns the shared instance, so converting 24552 gives the very same
            // reference as SystemTime.
            return communicationObject;
        }

        /// <summary>
        /// Value equality on Number only. Size and Access are ignored, so a deserialized instance
        /// with Access None still equals its catalog counterpart.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null for any argument that is not a CommunicationObject,
            // including a boxed int. So SystemTime.Equals(24552) is false even though the numbers
            // match.
            var other = obj as CommunicationObject;

            // The test other != null goes through the overloaded != operator, which ends in
            // Object.Equals. That method returns false once one side is null, before calling back
            // into this Equals, so no recursion occurs.
            if (other != null)
                return this.Number.Equals(other.Number);

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes only the number, matching Equals, so equal objects share a hash. This keeps
            // ad hoc instances and catalog entries consistent as dictionary or set keys.
            return this.Number.GetHashCode();
        }

        public static bool operator ==(CommunicationObject a, CommunicationObject b)
        {
            // Object.Equals deals with nulls first: two nulls are equal, and one null against a
            // non-null is not equal. Only when both are non-null does it call a.Equals(b), so
            // comparing with null never throws.
            return Object.Equals(a, b);
        }

        public static bool operator !=(CommunicationObject a, CommunicationObject b)
        {
            // Defined as the negation of == so the two operators always agree, including when
            // either operand is null.
            return !(a == b);
        }

        public override string ToString()
        {
            string name;
            // Catalog numbers print as the number followed by the field name, e.g.
            // "24552(SystemTime)". Numbers outside the catalog, such as 24520, print as the bare
            // number "24520".
            if (_names.TryGetValue(this.Number, out name))
                return $"{this.Number}({name})";

            return this.Number.ToString();
        }

        /// <summary>
        /// A flags enum, so values combine bitwise and callers test them with &amp; or HasFlag
        /// rather than with equality.
        /// </summary>
        [Flags]
        public enum AccessType
        {
            /// <summary>
            /// Zero is what a deserialized instance ends up with, since Access is not serialized;
            /// no catalog entry passes it.
            /// </summary>
            None = 0,

            /// <summary>
            /// The low bit; Write-only entries hold exactly this value, 1.
            /// </summary>
            Write = 0x01,
            /// <summary>
            /// The second bit; Read-only entries hold exactly this value, 2.
            /// </summary>
            Read = 0x02,

            /// <summary>
            /// Both bits, value 3, so HasFlag(Read) and HasFlag(Write) are both true; it is also
            /// the constructor default.
            /// </summary>
            ReadAndWrite = Write | Read,
        }
    }
}
