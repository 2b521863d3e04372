namespace FenteVo.Communication.ConnectionManager
{
	/// <summary>
	/// This enum is used to specify which category of data it is needed to download from a controller using ConnectionDirect or to a ConnectionArchive
	/// </summary>
	public enum CommunicationObjectCategory
	{
		/// <summary>
		/// Get all communication objects
		/// </summary>
		ValuesAndParameters,
		/// <summary>
		/// Get all values
		/// </summary>
		Values,
		/// <summary>
		/// Get category I values
		/// </summary>
		ValuesCategoryI,
		/// <summary>
		/// Get category II values
		/// </summary>
		ValuesCategoryII,
		/// <summary>
		/// Get category III values
		/// </summary>
		ValuesCategoryIII,
		/// <summary>
		/// Get parameters
		/// </summary>
		Parameters,
		/// <summary>
		/// Get parameters P
		/// </summary>
		ParametersP,
		/// <summary>
		/// Get parameters R
		/// </summary>
		ParametersR,
		/// <summary>
		/// Get only the states of values
		/// </summary>
		ValueStates,
		/// <summary>
		/// Get only the states of category I values
		/// </summary>
		ValueStatesCategoryI,
		/// <summary>
		/// Get only the states of category II values
		/// </summary>
		ValueStatesCategoryII,
		/// <summary>
		/// Get only the states of category III values
		/// </summary>
		ValueStatesCategoryIII
	}
}
