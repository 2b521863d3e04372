/*
 * Element names for back panel XML, given in singular and plural pairs such as picture and
 * pictures.
 */
using System;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
	/// <summary>
	/// This shares the class name XmlTags with the one in FenteVo.NanoEdit.Shared, so the namespace
	/// decides which one a file uses.
	/// </summary>
	internal static class XmlTags
	{
		#region Public member constants

		public const String Terminal = "terminal";

		public const String Picture = "picture";
		public const String Pictures = "pictures";

		public const String BackPanel = "backpanel";
		public const String BackPanels = "backpanels";

		public const string TerminalGroup = "terminalgroup";

		#endregion
	}
}
