/*
 * Collects, as string constants, the keys for user-visible texts, grouped by where they appear:
 * the about dialog, file filters, logical input warnings, package import, setpoint validation,
 * grids and the editor's dialogs and errors. Each value is a short key, not the text shown. The
 * four ContrSpec keys are the same strings that EcuConfigurator looks up in Cfg.UserTexts, so they
 * must stay identical.
 */
using System;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Every member except EcuDescription is const, so its value is copied into each referencing
    /// assembly at compile time; changing a key requires those assemblies to be rebuilt.
    /// </summary>
    public static class ExternalTextCode
    {
        #region Common about about dialog texts
        /// <summary>
        /// The about dialog keys carry no prefix, unlike most keys below, so a search by prefix
        /// will not find them.
        /// </summary>
        public const string AboutDialogTitle = "aboutTitle";
        public const string AboutDialogProductName = "aboutProductName";
        public const string AboutDialogVersion = "aboutVersion";
        public const string AboutDialogCopyright = "aboutCopyright";
        public const string AboutDialogCompanyName = "aboutCompanyName";
        public const string AboutDialogFenteVoLink = "aboutFenteVoLink";
        public const string AboutDialogOk = "aboutOK";
        #endregion

        #region file dialog filters
        public const string AllNanoFilesFilter = "netAllNanoFilesFilter";
        public const string ArchiveFilter = "netArchiveFilter";
        public const string FirmwareFilter = "netFirmwareFilter";
        public const string PackageFilter = "netPackageFilter";
        #endregion
        #region LogicalInput errors

        /// <summary>
        /// Title and message keys are kept in pairs here and in later groups; a dialog needs both
        /// keys of its pair to exist.
        /// </summary>
        public const string LogicalInputConfigureWrnDialogTitle = "netLogicalInputConfigureWrnDialogTitle";
        public const string LogicalInputConfigureWrnDialogMessage = "netLogicalInputConfigureWrnDialogMessage";
        #endregion

        #region Package
        /// <summary> Title for package import finished message </summary>
        public const string PackageImportTitle = "netPackageImportTitle";
        /// <summary> Message displayed when package import finished </summary>
        public const string PackageImportFinished = "netPackageImportFinished";
        /// <summary> Message displayed when package import fails because it is incompatible with NanoEdit </summary>
        public const string PackageImportNotSupported = "netPackageImportNotSupported";
        #endregion

        #region setpoint validation
        public const string SetpointLimit = "netSetpointLimit";
        public const string SetpointLimitName = "netSetpointLimitName";
        public const string SetpointIsOutOfRange = "netSetpointIsOutOfRange";
        public const string SetpointNameInCfg = "netSetpointNameInCfg";
        #endregion        

        #region GRIDS
        public const string Function = "netFunction";
        public const string InputFunction = "netInputFunction";
        public const string OutputFunction = "netOutputFunction";
        public const string FunctionDescription = "netFunctionDescription";
        public const string Curve = "netCurve";
        public const string Negation = "netNegation";
        public const string NormallyOpen = "netNormallyOpen";
        public const string NormallyClosed = "netNormallyClosed";
        #endregion

        #region NANO EDITOR
        public const string SaveArchiveDialog = "netDlgSaveArchive";
        public const string SaveArchiveDialogCaption = "netDlgSaveArchiveCaption";
        public const string FirmwareName = "netFirmwareName";
        public const string FirmwareVersion = "netFirmwareVersion";
        public const string FirmwareDate = "netFirmwareDate";
        /// <summary>
        /// Differs from WarningDialogCaption's key by a single letter, so the two are easy to swap
        /// by mistake.
        /// </summary>
        public const string ErrorDialogCaption = "neeDialogCaption";
        public const string ErrorDownloadArchive = "neeDownloadArchive";
        public const string ErrorIncompatibleArchive = "neeIncompatibleArchive";
        public const string ErrorOpenArchive = "neeOpenArchive";
        public const string ErrorProgrammingFirmware = "neeProgrammingFirmware";
        public const string ErrorUploadArchive = "neeUploadArchive";
        public const string ErrorFileNotFound = "neeFileNotFound";
        
        /// <summary>
        /// Each shared input or output question has a caption key and a message key; renaming one
        /// of them without the other leaves a dialog half untranslated.
        /// </summary>
        public const string UnconfigureSharedOutputCaption = "neqUnconfigureSharedOutputCaption";
        public const string UnconfigureSharedOutput = "neqUnconfigureSharedOutput";
        public const string UnconfigureSharedInputCaption = "neqUnconfigureSharedInputCaption";
        public const string UnconfigureSharedInput = "neqUnconfigureSharedInput";


        public const string UploadFinishedCaption = "nedUploadFinishedCaption";
        public const string UploadFinished = "nedUploadFinished";
        public const string EditCurve = "netEditCurve";
        public const string NotAllowedHereInput = "netNotAllowedHereInput";
        public const string NotAllowedHereOutput = "netNotAllowedHereOutput";
        public const string AlreadyConfigured = "netAlreadyConfigured";
        /// <summary>
        /// Uses the same prefix as the programming error keys further down rather than the prefix
        /// of its neighbours, so grouping by prefix places it with those.
        /// </summary>
        public const string ErrorProgrammingFirmwareTimeout = "prgerrTimeout";

        public const string ProgrammingFirmwareFinished = "nedProgrammingFinished";
        public const string ProgrammingFirmwareFinishedCaption = "nedProgrammingFinishedCaption";
        public const string ProgrammingFirmwareFinishedWarning = "nedProgrammingFinishedWarning";

        public const string ProgrammingErrorDuplicate = "prgerrDuplicate";
        public const string ProgrammingErrorUnexpected = "prgerrUnexpected";
        public const string ProgrammingErrorUnknown = "prgerrUnknown";
        public const string ProgrammingErrorFunction = "prgerrFunction";
        public const string ProgrammingErrorLibrary = "prgerrLibrary";
        public const string ProgrammingErrorFile = "prgerrFile";
        /// <summary>
        /// The key string is shorter than the constant name suggests, so search for the string
        /// value, not the name, when tracing it.
        /// </summary>
        public const string ProgrammingErrorFileSize = "prgerrSize";
        public const string ProgrammingErrorLmdfu = "prgerrLMDFU";

        /// <summary>
        /// The key spelling differs from the constant name; lookups depend on the string as
        /// written.
        /// </summary>
        public const string EcuListDoesNotExists = "neeEcuListDoesntExists";
        public const string EcuVersionErrorDialogTitle = "netEcuVersionErrorDialogTitle";
        public const string EcuVersionErrorDialogMessage = "netEcuVersionErrorDialogMessage";
        public const string EcuDescriptionTitle = "netEcuDescription";
        public const string EcuIsConfigured = "netEcuIsConfigured";
        public const string EcuType = "netEcuType";
        public const string CantConfigureEcu = "neeCantConfigureECU";
        public const string UnknownEcuVersion = "netUnknownEcuVersion";
        public const string UnknownEcuCode = "netUnknownEcuCode";

        public const string ErrorIncompatibleBranch = "neeIncompatibleBranch";

        public const string ConfigurationCompatibilityCaption = "neeConfigurationCompatibilityCaption";

        public const string ConfigurationCompatibility = "neeConfigurationCompatibility";

        public const string ErrorIncompatibleController = "neeIncompatibleController";

        public const string ClearHistoryCaption = "neqClearHistoryCaption";
        public const string ClearHistory = "neqClearHistory";
        public const string DeleteFileCaption = "neqDeleteFileCaption";
        public const string DeleteFile = "neqDeleteFile";

        /// <summary>
        /// A text key, unrelated to Extensions.Archive in the same namespace, which holds a file
        /// extension.
        /// </summary>
        public const string Archive = "netArchive";

        public const string FileName = "netFileName";

        public const string Yes = "netYes";

        public const string No = "netNo";

        public const string DeviceInitializationFails = "neeDeviceInitializationFails";

        public const string CustomFirmwares = "netCustomFirmwares";

        public const string NotConfiguredCurve = "netNotConfiguredCurve";

        /// <summary>
        /// Must match the literals in EcuConfigurator's CreateContrSpecFile; a mismatch silently
        /// falls back to the built-in English defaults there.
        /// </summary>
        public const string ContrSpecDoesNotExistTitle = "netContrSpecDoesNotExistTitle";
        public const string ContrSpecDoesNotExistMessage = "netContrSpecDoesNotExistMessage";

        public const string ContrSpecCorruptedTitle = "netContrSpecCorruptedTitle";
        public const string ContrSpecCorruptedMessage = "netContrSpecCorruptedMessage";
        #endregion

        public const string ArchiveInfoItemName = "netArchiveInfoItemName";
        public const string ArchiveInfoItemValue = "netArchiveInfoItemValue";

        /// <summary>
        /// Computed at runtime as "ecudescription", so it is static readonly rather than const. It
        /// cannot appear in case labels or attribute arguments and is not copied into other
        /// assemblies.
        /// </summary>
        public static readonly string EcuDescription = "ecuDescription".ToLower();

        public const string SaveFirmwareErrorDialogTitle = "netSaveFirmwareErrorDialogTitle";
        public const string SaveFirmwareErrorDialogMessage = "netSaveFirmwareErrorDialogMessage";

        /// <summary>
        /// Compare with ErrorDialogCaption above; only one letter of the prefix separates the two
        /// keys.
        /// </summary>
        public const string WarningDialogCaption = "newDialogCaption";
        public const string SaveToDefaultArchive = "neqSaveToDefaultArchive";

        /// <summary>
        /// The key wording starts differently from the constant name, so look it up by its string
        /// value.
        /// </summary>
        public const string ShowHiddenSetpointsInDfu = "cantShowHiddenSetPointsInDfu";

        public const string ErrorInvalidChar = "neeInvalidChar";

        /// <summary>
        /// Keys for rejecting archive files and firmware; they pair with ErrorDialogCaption as
        /// their caption.
        /// </summary>
        public const string ErrorInvalidArchiveFileFormat = "neeInvalidArchiveFileFormat";
        public const string ErrorIncompatibleFirmware = "neeIncompatibleFirmware";

    }
}
