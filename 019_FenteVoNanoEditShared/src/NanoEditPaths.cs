using System;
using System.IO;
using FenteVo.Cooperation;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>
	/// Contains all paths used by NanoEdit application.
	/// </summary>
	public static class NanoEditPaths
	{
		// NanoEdit directories and file names

		// directory with user texts
		private const string UserTextsDir = "UserTexts";

		private const string TempDir = "Temp";

		// Name of file	with used user texts
		private static string UserTextsFileName
		{
			// Prefix is read on every call, so changing it renames all prefixed files. With "NE-"
			// this gives "NE-UserTexts.xml".
			get { return Prefix + "UserTexts.xml"; }
		}

		/// <summary>
		/// Gets or sets the application help.
		/// </summary>
		public static string ApplicationHelp { get; set; }

		// Application help name
		/// <summary>
		/// Gets or sets the help name of the controller
		/// </summary>
		public static string ControllerHelp { get; set; } = "InteliNano.chm";

		private static string LocalIconst
		{
			// Prefixed like the other database files, for example "NE-LocalIcons.xml".
			get { return Prefix + "LocalIcons.xml"; }
		}

		// File with names of back panels
		private static string BackPanel
		{
			get { return Prefix + "BackPanel.xml"; }
		}

		private static string PrimaryDimensions
		{
			get { return Prefix + "PrimaryDimensions.xml"; }
		}

		private static string Rules
		{
			// Resolves to "NE-Rules.xml" under the Database folder with the default prefix.
			get { return Prefix + "Rules.xml"; }
		}

		// File with configuration tree
		private const string ConfigurationTreeFileName = "ConfigurationTree.xml";

		// File with definition of USB peripherials
		private const string UsbDevices = "USBDevices.xml";

		// File with definition of Dimensions converter
		private const string DimensionsConvertFileName = "DimensionsConvert.xml";

		// File with compatible application firmwares
		private const string CompatibleFirmwares = "CompatibleFirmwares.xml";

		// File with valid contrspec files
		private const string ContrSpecFileName = "ContrSpec.xml";

		public static string GetDatabaseDir()
		{
			// Database is shared by the whole suite and is not separated per product.
			return Path.Combine(Paths.GetFenteVoPcSuiteDataDir(), "Database");
		}

		public static string GetProductDataDir()
		{
			return Paths.GetProductDataDir(Product, false);
		}

		// Directories

		// There is no product specific dir for Bitmaps and Curves
		public static string GetImagesDir()
		{
			return Path.Combine(Paths.GetFenteVoPcSuiteDataDir(), "Bitmaps");
		}

		public static string GetFenteVoPcSuiteDocumentsDir()
		{
			// CommonDocuments is the all-users Documents folder, so these files are shared by
			// every user of the machine.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), Paths.FenteVoPcSuite);
		}

		public static string GetProductDocumentsDir()
		{
			return Path.Combine(GetFenteVoPcSuiteDocumentsDir(), Paths.GetProductName(Product));
		}

		public static string GetAppDir()
		{
			return Path.Combine(GetProductDocumentsDir(), "App");
		}

		public static string GetCurvesDir()
		{
			return Path.Combine(GetFenteVoPcSuiteDocumentsDir(), "Curves");
		}

		public static string GetArchivesDir()
		{
			return Path.Combine(GetProductDocumentsDir(), "Archives");
		}

		public static string GetDefaultArchivesDir()
		{
			return Path.Combine(GetArchivesDir(),"Default");
		}
		
		public static string GetUserTextsFile()
		{
			return Path.Combine(Paths.GetProductDocumentsDir(Product, false), UserTextsDir, UserTextsFileName);
		}

		/// <summary>
		/// Same file name as the user texts file, placed in Temp instead of UserTexts.
		/// </summary>
		public static string GetUserTextsMergeFile()
		{
			return Path.Combine(Paths.GetProductDocumentsDir(Product, false), TempDir, UserTextsFileName);
		}

		public static string GetUsbDevicesFile()
		{
			return Path.Combine(GetProductDataDir(), UsbDevices);
		}

		public static string GetConfigurationTreeFile()
		{
			return Path.Combine(GetProductDataDir(), ConfigurationTreeFileName);
		}

		public static string GetDimensionsConvertFile()
		{
			return Path.Combine(GetProductDataDir(), DimensionsConvertFileName);
		}
		
		// File with ECU list
		public static string InteliNanoEsl { get; set; } = "ECU list - InteliNano.esl";

		public static string GetEcuListName()
		{
			return Path.Combine(GetDatabaseDir(), InteliNanoEsl);
		}

		public static string GetLocalIconsFile()
		{
			return Path.Combine(GetDatabaseDir(), LocalIconst);
		}

		public static string GetBackPanelFile()
		{
			return Path.Combine(GetDatabaseDir(), BackPanel);
		}

		public static string GetPrimaryDimensionsFile()
		{
			return Path.Combine(GetDatabaseDir(), PrimaryDimensions);
		}

		public static string GetRulesFile()
		{
			return Path.Combine(GetDatabaseDir(), Rules);
		}

		public static string GetCompatibleFirmwaresFile()
		{
			return Path.Combine(GetDatabaseDir(), CompatibleFirmwares);
		}

		public static string GetContrSpecFile()
		{
			return Path.Combine(GetDatabaseDir(), ContrSpecFileName);
		}

		// File with application setting
		const string SettingsFileName = "Settings.xml";

		/// <summary>
		/// Recomputed on each access, so it follows later changes to Product.
		/// </summary>
		public static string SettingsFile { get { return Path.Combine(GetProductDataDir(), SettingsFileName); } }

		// File with IoEdit configuration
		public static string IoEditSettingsFile { get; } = "IoEdit.xml";

		public static string GetIoEditSettingsFile()
		{
			return Path.Combine(GetProductDataDir(), IoEditSettingsFile);
		}

		/// <summary>
		/// All path getters build their result at call time from Prefix and Product. Set these
		/// before the first lookup, because returned paths are not updated afterwards.
		/// </summary>
		public static string Prefix { get; set; } = "NE-";

        /// <summary>
        /// Selects the product folders used by the data, documents, archive and user texts paths.
        /// </summary>
        public static ProgramCode Product { get; set; } = ProgramCode.InteliNano;
    }
}
