namespace FenteVo.Communication.ConnectionManager.Breakers
{
	/// <summary>
	/// Enum of all types of breakers
	/// </summary>
	public enum BreakerMeaning
	{
		/// <summary>
		/// MCB
		/// </summary>
		MCB,
		/// <summary>
		/// GCB
		/// </summary>
		GCB
	}
}
