namespace FenteVo.Communication.ConnectionManager.Breakers
{
	/// <summary>
	/// Position state of breaker
	/// </summary>
	public enum BreakerPosition
	{
		/// <summary>
		/// Breaker is closed
		/// </summary>
		Closed,

		/// <summary>
		/// Breaker is opened
		/// </summary>
		Open,

		/// <summary>
		/// Breaker is in unknown state
		/// </summary>
		Unknown,

		/// <summary>
		/// Breaker position is invalid
		/// </summary>
		Invalid,
	}
}
