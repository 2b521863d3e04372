namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Predstavuje jednoduchy pocitac BPC, ktoreho spravanie riadia aplicacie MINT, SPTM a MRS.
	/// </summary>
	public class BpcControllerApplicationMode : ControllerApplicationMode
	{
		/// <summary>
		/// Enumeration of the possible items not indicating an application mode..
		/// </summary>
		public enum BpcApplicationMode : byte
		{
			/// <summary>
			/// The item is not an application mode (it is probably a feature valid for any application mode).
			/// </summary>
			Unknown = 0xFF,

			/// <summary>
			/// The application mode is SPTM(Single Prime Power Transfer).
			/// </summary>
			Sptm = 0x00,

			/// <summary>
			/// The application mode is MiNT(Multiple Non-Prime).
			/// </summary>
			Mint = 0x01,

			/// <summary>
			/// The application mode is MRS(Multiple Running in Singleline grid).
			/// </summary>
			Mrs = 0x02,
		}

		/// <summary>
		/// Aktualny rezim aplikacie.
		/// </summary>
		public BpcApplicationMode Mode { get; set; }
	}
}
