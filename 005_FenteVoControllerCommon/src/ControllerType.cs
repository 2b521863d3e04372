namespace FenteVo.Controller.Common
{
	/// <summary>
	/// Supported controller types
	/// </summary>
	public enum ControllerType : byte
	{
		/// <summary>
		/// Numeric codes are fixed per model; changing one changes what existing byte values mean.
		/// </summary>
		Unknown = 255, //If type is not known
		IG = 1,
		IS = 2,
		IL = 3,
		ID = 4,
		IGSNT = 5,
		ILNT = 6,
		ICNT = 7,
		IDMobile = 8,

		MainsPro = 9,
		InteliPro = 10,
		InteliNano = 11,
		IDOnyx = 12,

		IS3 = 13,
		IL3 = 14
	}
}
