using System;

namespace FenteVo.NanoEdit.Shared.IntroTextEdit
{
	/// <summary>
	/// Character set codes given as the byte value a font expects.
	/// </summary>
	internal static class FontCharSets
	{
		#region Public constants

		/// <summary>
		/// The characters are from the Latin script.
		/// This set is the default character set for the Roman alphabet versions of the operating
		/// systems.
		/// </summary>
		public const Byte AnsiCharset = 0x00;

		#endregion
	}
}
