/*
 * Element names for the shared configuration XML, mostly given as collection and item pairs such
 * as nodes and node, or controllers and controller.
 */
using System;

namespace FenteVo.NanoEdit.Shared
{
	internal static class XmlTags
	{
		#region Public member constants

		public const String Nodes = "nodes";
		public const String Node = "node";
		public const String Tables = "tables";
		public const String Table = "table";
		public const String ConfigurationTree = "configurationtree";
		public const String Firmware = "firmware";
		public const String Header = "header";
		public const String Data = "data";
		public const String CfgFilledNodes = "cfgfillednodes";
		public const String CfgFilledNode = "cfgfillednode";
		public const String LocalIcons = "localicons";
		public const String LocalIcon = "localicon";


		public const String Controllers = "controllers";
		public const String Controller = "controller";

		/// <summary>
		/// This has the same value as Firmware, so both constants match one element name and the
		/// surrounding context decides which meaning applies.
		/// </summary>
		public const String CompatibleFirmware = "firmware";
		/// <summary>
		/// Unlike the other tags, this value is mixed case, and XML names are case sensitive.
		/// </summary>
		public const String CompatibleArchive = "compatibleArchive";


		#endregion
	}
}
