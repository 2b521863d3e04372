using System;

namespace FenteVo.NanoEdit.Shared.IntroTextEdit
{
	/// <summary>
	/// Keys used to look up translated interface texts; each key must exist in the text source or
	/// the lookup finds nothing.
	/// </summary>
	internal static class ExternalTextCode
	{
		#region Public constants

		/// <summary>
		/// Key for external text introEditToolStripAlignLeft
		/// </summary>
		public const String IntroEditToolStripAlignLeft = "introEditToolStripAlignLeft";

		/// <summary>
		/// Key for external text introEditToolStripAlignCenter
		/// </summary>
		public const String IntroEditToolStripAlignCenter = "introEditToolStripAlignCenter";

		/// <summary>
		/// Key for external text introEditToolStripAlignRight
		/// </summary>
		public const String IntroEditToolStripAlignRight = "introEditToolStripAlignRight";

		/// <summary>
		/// Key for external text introEditToolStripAlignMethodAllLines
		/// </summary>
		public const String IntroEditToolStripAlignMethodAllLines = "introEditToolStripAlignMethodAllLines";

		/// <summary>
		/// Key for external text introEditToolStripAlignMethodSingleLine
		/// </summary>
		public const String IntroEditToolStripAlignMethodSingleLine = "introEditToolStripAlignMethodSingleLine";

		/// <summary>
		/// Key for external text introEditTypeHere
		/// </summary>
		public const String IntroEditTypeHere = "introEditTypeHere";


		#endregion
	}
}
