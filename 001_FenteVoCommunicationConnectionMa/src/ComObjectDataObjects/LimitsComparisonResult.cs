namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Comparism result of an value that has limits.
	/// </summary>
	public enum LimitsComparisonResult
	{
		/// <summary>
		/// Value is outside limits
		/// </summary>
		ValueIsOutsideLimits = 0,

		/// <summary>
		/// Value is on or near low limit
		/// </summary>
		ValueIsOnLowLimit = 1,

		/// <summary>
		/// Value is inside limits
		/// </summary>
		ValueIsInsideLimits = 2,

		/// <summary>
		/// Value is on or near high limit
		/// </summary>
		ValueIsOnHighLimit = 3
	}
}
