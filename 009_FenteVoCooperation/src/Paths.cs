using System;
using System.IO;
using FenteVoProduct = FenteVo.Cooperation.ProgramCode;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Static class that contains fenteVoPc suite related directory names and constants between FenteVo applications.
    /// Constants its values must match junction table in FENTEVO database.
    /// </summary>
    public static class Paths
    {
        #region Constants

        /// <summary>
        /// These values are used directly as folder names and as the keys of GetProductFromName.
        /// Changing one moves the product's folders and breaks name lookup of stored values.
        /// </summary>
        public const string GenConfigProduct = "GenConfig";
        public const string DriveConfigProduct = "DriveConfig";
        public const string LiteEditProduct = "LiteEdit";
        public const string IvProgProduct = "IVProg";
        public const string InteliMonitorProduct = "InteliMonitor";
        public const string InteliDDEProduct = "InteliDDE";
        public const string DriveMonitorProduct = "DriveMonitor";
        public const string WinScopeProduct = "WinScope";
        public const string NanoEditProduct = "NanoEdit";
        public const string DriveEditProduct = "DriveEdit";
        public const string EsfDebugProduct = "EsfDebug";
        public const string USBDeviceManagerProduct = "USBDeviceManager";
        public const string MPNanoProduct = "MPNano";
        /// <summary>
        /// Contains a space, so the resulting folder name does too.
        /// </summary>
        public const string APM303Configurator = "APM303 Configurator";
        /// <summary>
        /// Returned by GetProductName for any product without a case. It is not a case in
        /// GetProductFromName, so it maps back to None only through the default branch.
        /// </summary>
        public const string NoneProduct = "Unknown/Not saved";
        
        public const string IGSNTConfigProduct = "IGSNTConfig";
        public const string SuperHyperVisorProduct = "SuperHyperVisor";
        public const string ArchiveEditProduct = "ArchiveEdit";
        public const string IDConfigProduct = "IDConfig";
        public const string ILNTConfigProduct = "ILNTConfig";
        public const string IGSNTAutGenerArchiveProduct = "IGSNTAutGenerArchive";
        public const string MPConfigProduct = "MPConfig";
        public const string ImportArchiveProduct = "ImportArchive";
        public const string IV8Product = "IV8";
        public const string GenConfigIS3Product = "GenConfig-IS3";
        public const string FenteVoPersistentStorageProduct = "Persistent Storage";
        public const string LiteEdit3Product = "LiteEdit3";
        public const string IS3ConfigProduct = "IS3Config";
        public const string IL3ConfigProduct = "IL3Config";
        public const string IBConfigProduct = "IBConfig";
        public const string IBNTConfigProduct = "IBNTConfig";
        public const string ICBEditProduct = "ICBEdit";
        public const string IGSLogProduct = "IGS-LOG";
        public const string ImageManagerProduct = "ImageManager";
        public const string InteliComServerProduct = "InteliCOMServer";
        public const string PLCMonitorProduct = "PLCMonitor";
        public const string FirmwareImportProduct = "FirmwareImport";
        public const string GmSetupProduct = "gm_setup";
        public const string UserManagementProduct = "UserManagement";
        public const string ScadaRuntimeProduct = "ScadaRuntime";
        public const string ScadaEditorProduct = "ScadaEditor";
        public const string ApplicationManagerProduct = "ApplicationManager";
        /// <summary>
        /// Has no case in either switch. GetProductName never returns it, and GetProductFromName
        /// maps it to None.
        /// </summary>
        public const string ConnectionManagerProduct = "ConnectionManager";
        public const string LicenceServiceProduct = "LicenceService";

        // Main directories
        public const string ToolsDir = "Tools";
        public const string HelpDir = "Help";
        public const string CurveDir = "Curves";
        public const string SitesDir = "Sites";
        public const string ConnectionsDir = "Connections";
        public const string RecoveryDir = "Recovery";
        public const string BitmapsDir = "Bitmaps";
        public const string DisplaysDir = "Displays";
        public const string DocumentationDir = "Documentation";

        //used for LiteEdit
        public const string AppDir = "App";
        public const string Archives = "Archives";

        public const string Database = "Database";
        public const string Default = "Default";
        public const string TempDir = "Temp";

        #endregion

        #region Fields
        /// <summary>
        /// The shown path methods take their own productIsTool argument and never read this field.
        /// </summary>
        private static bool productIsTool;
        #endregion

        #region Static properties

        /// <summary>
        /// Every path in this class is rebuilt from this name on each call. Setting it changes all
        /// later results. Paths computed earlier keep the old name.
        /// </summary>
        public static string FenteVoPcSuite
        {
            get { return fenteVoPcSuite; }
            set { fenteVoPcSuite = value; }
        }

        private static string fenteVoPcSuite = "FenteVo PC Suite";

        public static bool ProductIsTool
        {
            get { return productIsTool; }
            set { productIsTool = value; }
        }
        #endregion

        #region Methods: Common Pc Path

        /// <summary>
        /// Gets the common documents root directory for any user.
        /// </summary>
        /// <returns> Returns the common documents root directory.</returns>
        public static string GetCommonDocumentsFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        }

        /// <summary>
        /// Gets the FenteVo PC Suite directory under the Program Files directory.
        /// </summary>
        /// <returns> Returns the path to FenteVo PC Suite directory.</returns>
        /// <example> [drive]:\Program Files\FenteVo PC Suite\ </example>
        public static string GetFenteVoPcSuiteProductDir() 
        {
            // ProgramFiles follows the process bitness. A 32-bit process on 64-bit Windows gets
            // the x86 Program Files folder, so install paths differ by build target.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), FenteVoPcSuite);
        }

        public static string GetFenteVoPcSuiteDir() 
        {
            // Same suite name under Common Files rather than Program Files, so it is a different
            // folder from GetFenteVoPcSuiteProductDir.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), FenteVoPcSuite);
        }

        /// <summary>
        /// Gets the FenteVo PC Suite directory under the Common Programs Data directory.
        /// </summary>
        /// <returns> Returns the path to FenteVo PC Suite directory.</returns>
        /// <remarks>
        /// Windows XP: [drive]:\Documents and Settings\All users\Application Data\FenteVo PC Suite\.
        /// Windows 7: [drive]:\ProgramData\FenteVo PC Suite\.
        /// </remarks>
        public static string GetFenteVoPcSuiteDataDir()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FenteVoPcSuite);
        }

        /// <summary>
        /// Gets the bitmaps directory under the Common Programs Data.
        /// </summary>
        /// <returns> Returns the path to bitmaps directory.</returns>
        /// <example> [drive]:\ProgramData\FenteVo PC Suite\Bitmaps </example>
        public static string GetBitmapsDir()
        {
            // Built from GetFenteVoPcSuiteDataDir, so it follows any change to FenteVoPcSuite.
            return Path.Combine(GetFenteVoPcSuiteDataDir(), BitmapsDir);
        }

        /// <summary>
        /// Gets the FenteVo PC Suite directory under the Common Documents directory.
        /// </summary>
        /// <returns> Returns the path to FenteVo PC Suite directory.</returns>
        /// <example> [drive]:\Documents and Settings\All users\Documents\FenteVo PC Suite\ </example>
        public static string GetFenteVoPcSuiteDocumentsDir()
        {
            return Path.Combine(GetCommonDocumentsFolder(), FenteVoPcSuite);
        }

        #endregion

        #region Methods: Product PC Path

        /// <summary>
        /// Gets product data directory under the FenteVo PC Suite root level.
        /// </summary>
        /// <param name="product"> Defines for which product will be returned the related folder.</param>
        /// <param name="productIsTool"> Defines the product as a tool.</param>
        /// <returns> Returns the path to the product root directory.</returns>
        /// <example> [drive]:\ProgramData\FenteVo PC Suite\Tools\GenConfig\ </example>
        public static string GetProductDataDir(FenteVoProduct product, bool productIsTool)
        {
            // A tool gets an extra Tools level, e.g. ...\FenteVo PC Suite\Tools\GenConfig, while a
            // non-tool gets ...\FenteVo PC Suite\GenConfig. Callers must pass the same flag
            // everywhere for one product, or they will address two different folders.
            string productPath = GetFenteVoPcSuiteDataDir();
            if (productIsTool)
                productPath = Path.Combine(productPath, ToolsDir);

            // An unmapped product ends in a folder literally named "Unknown/Not saved". The slash
            // makes Path.Combine produce two nested levels.
            productPath = Path.Combine(productPath, GetProductName(product));

            return productPath;
        }

        /// <summary>
        /// Gets product directory under the FenteVo PC Suite root level.
        /// </summary>
        /// <param name="product"> Defines for which product will be returned the related folder.</param>
        /// <param name="productIsTool"> Defines the product as a tool.</param>
        /// <returns> Returns the path to the product root directory.</returns>
        /// <example> [drive]:\Program Files\FenteVo PC Suite\Tools\GenConfig\ </example>
        public static string GetProductDir(FenteVoProduct product, bool productIsTool)
        {
            // Same layout as GetProductDataDir, but under Program Files instead of the common
            // application data folder.
            string productPath = GetFenteVoPcSuiteProductDir();
            if (productIsTool)
                productPath = Path.Combine(productPath, ToolsDir);

            productPath = Path.Combine(productPath, GetProductName(product));

            return productPath;
        }


        /// <summary>
        /// Gets product application directory under the product document directory.
        /// </summary>
        /// <param name="product"> Defines for which product will be returned the related folder.</param>
        /// <param name="productIsTool"> Not used; the product is never treated as a tool here.</param>
        /// <remarks> This directory is used for LiteEdit 2.x.</remarks>
        /// <returns> Returns the path to the app directory.</returns>
        /// <example> [drive]:\Documents and Settings\All users\Documents\FenteVo PC Suite\LiteEdit\App\ </example>
        public static string GetProductAppDir(FenteVoProduct product, bool productIsTool)
        {
            // Always builds from the non-tool documents folder, whatever productIsTool is. So a
            // tool's App folder is never under Tools.
            return Path.Combine(GetProductDocumentsDir(product, false), AppDir);
        }

        /// <summary>
        /// Gets product displays directory under the product application directory.
        /// </summary>
        /// <param name="product"> Defines for which product will be returned the related folder.</param>
        /// <param name="productIsTool"> Defines the product as a tool.</param>
        /// <remarks> This directory is used for LiteEdit 2.x.</remarks>
        /// <returns> Returns the path to Displays directory.</returns>
        /// <example> [drive]:\Documents and Settings\All users\Documents\FenteVo PC Suite\LiteEdit\App\Displays\ </example>
        public static string GetProductDisplaysDir(FenteVoProduct product, bool productIsTool)
        {
            // productIsTool is forwarded, but GetProductAppDir does not use it. The Displays
            // folder is therefore always under the non-tool App folder.
            return Path.Combine(GetProductAppDir(product, productIsTool), DisplaysDir);
        }

        /// <summary>
        /// Gets product document directory under the FenteVo PC Suite documents root directory.
        /// </summary>
        /// <param name="product">Defines for which product will be returned the related folder.</param>
        /// <param name="productIsTool">Defines the product as a tool.</param>
        /// <returns> Returns the path to the product document directory.</returns>
        /// <example> [drive]:\Documents and Settings\All users\Documents\FenteVo PC Suite\Tools\GenConfig\ </example>
        public static string GetProductDocumentsDir(FenteVoProduct product, bool productIsTool)
        {
            // Same Tools rule as the data and install folders, rooted at the common documents
            // folder.
            string documentPath = GetFenteVoPcSuiteDocumentsDir();
            if (productIsTool)
                documentPath = Path.Combine(documentPath, ToolsDir);

            documentPath = Path.Combine(documentPath, GetProductName(product));
            
            return documentPath;
        }

        /// <summary>
        /// Gets the path to database directory under the FenteVo PC Suite data directory.
        /// </summary>
        /// <returns> Returns the path to database directory.</returns>
        /// <example> [drive]:\ProgramData\FenteVo PC Suite\Database\ </example>
        public static string GetDatabaseDir()
        {
            // Shared by all products. It has no product or Tools level.
            return Path.Combine(GetFenteVoPcSuiteDataDir(), Database);
        }

        #endregion

        #region Methods: Product To String

        /// <summary>
        /// Maps each product to its folder and display name. A product added to FenteVoProduct
        /// without a case here falls back to NoneProduct. It then needs a matching case in
        /// GetProductFromName to round-trip.
        /// </summary>
        public static string GetProductName(FenteVoProduct product)
        {
            switch (product)
            {
                case FenteVoProduct.IGSNTConfig:
                    return Paths.IGSNTConfigProduct;
                case FenteVoProduct.GenConfig:
                    return Paths.GenConfigProduct;
                case FenteVoProduct.InteliMonitor:
                    return Paths.InteliMonitorProduct;
                case FenteVoProduct.SuperHyperVisor:
                    return Paths.SuperHyperVisorProduct;
                case FenteVoProduct.ArchiveEdit:
                    return Paths.ArchiveEditProduct;
                case FenteVoProduct.IDConfig:
                    return Paths.IDConfigProduct;
                case FenteVoProduct.DriveConfig:
                    return Paths.DriveConfigProduct;
                case FenteVoProduct.LiteEdit:
                    return Paths.LiteEditProduct;
                case FenteVoProduct.ILNTConfig:
                    return Paths.ILNTConfigProduct;
                case FenteVoProduct.IGSNTAutGenerArchive:
                    return Paths.IGSNTAutGenerArchiveProduct;
                case FenteVoProduct.MPConfig:
                    return Paths.MPConfigProduct;
                case FenteVoProduct.ImportArchive:
                    return Paths.ImportArchiveProduct;
                case FenteVoProduct.DriveMonitor:
                    return Paths.DriveMonitorProduct;
                case FenteVoProduct.IV8:
                    return Paths.IV8Product;
                case FenteVoProduct.GenConfigIS3:
                    return Paths.GenConfigIS3Product;
                case FenteVoProduct.NanoEdit:
                    return Paths.NanoEditProduct;
                case FenteVoProduct.DriveEdit:
                    return Paths.DriveEditProduct;
                case FenteVoProduct.MPNano:
                    return Paths.MPNanoProduct;
                case FenteVoProduct.APM303Configurator:
                    return Paths.APM303Configurator;
                case FenteVoProduct.IS3Config:
                    return Paths.IS3ConfigProduct;
                case FenteVoProduct.LiteEdit3:
                    return Paths.LiteEdit3Product;
                case FenteVoProduct.IL3Config:
                    return Paths.IL3ConfigProduct;
                case FenteVoProduct.IvProg:
                    return Paths.IvProgProduct;
                case FenteVoProduct.InteliDDE:
                    return Paths.InteliDDEProduct;
                case FenteVoProduct.WinScope:
                    return Paths.WinScopeProduct;
                case FenteVoProduct.EsfDebug:
                    return Paths.EsfDebugProduct;
                case FenteVoProduct.USBDeviceManager:
                    return Paths.USBDeviceManagerProduct;
                case FenteVoProduct.FenteVoPersistentStorage:
                    return Paths.FenteVoPersistentStorageProduct;
                case FenteVoProduct.IBConfig:
                    return Paths.IBConfigProduct;
                case FenteVoProduct.IBNTConfig:
                    return Paths.IBNTConfigProduct;
                case FenteVoProduct.ICBEdit:
                    return Paths.ICBEditProduct;
                case FenteVoProduct.IGSLog:
                    return Paths.IGSLogProduct;
                case FenteVoProduct.ImageManager:
                    return Paths.ImageManagerProduct;
                case FenteVoProduct.InteliComServer:
                    return Paths.InteliComServerProduct;
                case FenteVoProduct.PLCMonitor:
                    return Paths.PLCMonitorProduct;
                case FenteVoProduct.FirmwareImport:
                    return Paths.FirmwareImportProduct;
                case FenteVoProduct.GmSetup:
                    return Paths.GmSetupProduct;
                case FenteVoProduct.UserManagement:
                    return Paths.UserManagementProduct;
                case FenteVoProduct.ScadaRuntime:
                    return ScadaRuntimeProduct;
                case FenteVoProduct.ScadaEditor:
                    return Paths.ScadaEditorProduct;
                case FenteVoProduct.ApplicationManager:
                    return Paths.ApplicationManagerProduct;
                case FenteVoProduct.LicenceService:
                    return Paths.LicenceServiceProduct;

                default:
                    return Paths.NoneProduct;
            }
        }

        /// <summary>
        /// The switch is an exact, case-sensitive match, so "genconfig" or a name with surrounding
        /// spaces gives None. A null string also reaches the default branch and gives None.
        /// </summary>
        public static FenteVoProduct GetProductFromName(string productNameText)
        {
            switch (productNameText)
            {
                case Paths.IGSNTConfigProduct:
                    return FenteVoProduct.IGSNTConfig;
                case Paths.GenConfigProduct:
                    return FenteVoProduct.GenConfig;
                case Paths.InteliMonitorProduct:
                    return FenteVoProduct.InteliMonitor;
                case Paths.SuperHyperVisorProduct:
                    return FenteVoProduct.SuperHyperVisor;
                case Paths.ArchiveEditProduct:
                    return FenteVoProduct.ArchiveEdit;
                case Paths.IDConfigProduct:
                    return FenteVoProduct.IDConfig;
                case Paths.DriveConfigProduct:
                    return FenteVoProduct.DriveConfig;
                case Paths.LiteEditProduct:
                    return FenteVoProduct.LiteEdit;
                case Paths.ILNTConfigProduct:
                    return FenteVoProduct.ILNTConfig;
                case Paths.IGSNTAutGenerArchiveProduct:
                    return FenteVoProduct.IGSNTAutGenerArchive;
                case Paths.MPConfigProduct:
                    return FenteVoProduct.MPConfig;
                case Paths.ImportArchiveProduct:
                    return FenteVoProduct.ImportArchive;
                case Paths.DriveMonitorProduct:
                    return FenteVoProduct.DriveMonitor;
                case Paths.IV8Product:
                    return FenteVoProduct.IV8;
                case Paths.GenConfigIS3Product:
                    return FenteVoProduct.GenConfigIS3;
                case Paths.NanoEditProduct:
                    return FenteVoProduct.NanoEdit;
                case Paths.DriveEditProduct:
                    return FenteVoProduct.DriveEdit;
                case Paths.MPNanoProduct:
                    return FenteVoProduct.MPNano;
                case Paths.APM303Configurator:
                    return FenteVoProduct.APM303Configurator;
                case Paths.IS3ConfigProduct:
                    return FenteVoProduct.IS3Config;
                case Paths.LiteEdit3Product:
                    return FenteVoProduct.LiteEdit3;
                case Paths.IL3ConfigProduct:
                    return FenteVoProduct.IL3Config;
                case Paths.IvProgProduct:
                    return FenteVoProduct.IvProg;
                case Paths.InteliDDEProduct:
                    return FenteVoProduct.InteliDDE;
                case Paths.WinScopeProduct:
                    return FenteVoProduct.WinScope;
                case Paths.EsfDebugProduct:
                    return FenteVoProduct.EsfDebug;
                case Paths.USBDeviceManagerProduct:
                    return FenteVoProduct.USBDeviceManager;
                case Paths.FenteVoPersistentStorageProduct:
                    return FenteVoProduct.FenteVoPersistentStorage;
                case Paths.IBConfigProduct:
                    return FenteVoProduct.IBConfig;
                case Paths.IBNTConfigProduct:
                    return FenteVoProduct.IBNTConfig;
                case Paths.ICBEditProduct:
                    return FenteVoProduct.ICBEdit;
                case Paths.IGSLogProduct:
                    return FenteVoProduct.IGSLog;
                case Paths.ImageManagerProduct:
                    return FenteVoProduct.ImageManager;
                case Paths.InteliComServerProduct:
                    return FenteVoProduct.InteliComServer;
                case Paths.PLCMonitorProduct:
                    return FenteVoProduct.PLCMonitor;
                case Paths.FirmwareImportProduct:
                    return FenteVoProduct.FirmwareImport;
                case Paths.GmSetupProduct:
                    return FenteVoProduct.GmSetup;
                case Paths.UserManagementProduct:
                    return FenteVoProduct.UserManagement;
                case Paths.ScadaRuntimeProduct:
                    return FenteVoProduct.ScadaRuntime;
                case Paths.ScadaEditorProduct:
                    return FenteVoProduct.ScadaEditor;
                case Paths.ApplicationManagerProduct:
                    return FenteVoProduct.ApplicationManager;
                case Paths.LicenceServiceProduct:
                    return FenteVoProduct.LicenceService;

                // None is also the result for NoneProduct text, for ConnectionManager, and for any
                // name not listed above.
                default:
                    return FenteVoProduct.None;
            }
        }

        #endregion
    }
}
