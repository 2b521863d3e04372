namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Comparism result of an value compared to its limit.
	/// </summary>
	public enum LimitComparisonResult
	{
		/// <summary>
		/// Value is bellow its limit
		/// </summary>
		ValueIsBelowLimit = 0,

		/// <summary>
		/// Value is on limit
		/// </summary>
		ValueIsOnLimit = 1,

		/// <summary>
		/// Value is above its limit
		/// </summary>
		ValueIsAboveLimit = 2
	}
}
