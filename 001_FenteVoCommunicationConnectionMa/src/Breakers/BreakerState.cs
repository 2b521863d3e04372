namespace FenteVo.Communication.ConnectionManager.Breakers
{
	/// <summary>
	/// States of breaker
	/// </summary>
	public enum BreakerState
	{
		/// <summary>
		/// Operation is OK
		/// </summary>
		Operation,

		/// <summary>
		/// Unsafe state
		/// </summary>
		Unsafe,

		/// <summary>
		/// Synchronization
		/// </summary>
		Synchronization,

		/// <summary>
		/// Init
		/// </summary>
		Init,

		/// <summary>
		/// Breaker is opening
		/// </summary>
		Opening,

		/// <summary>
		/// Breaker has slipped
		/// </summary>
		Slipped,
	}
}
