namespace FenteVo.Communication.ConnectionManager
{
	/// <summary>
	/// Describes archive content type that should be downloaded for specified terminal.
	/// </summary>
	public enum ArchiveContentType
	{
		/// <summary>
		/// Default archive download depends on GUI settings that define whether Archive With Logs should be downloaded or not  
		/// </summary>
		DefaultArchive,

		/// <summary>
		/// Archive simple without logs should be downloaded
		/// </summary>
		ArchiveWithoutLogs,

		/// <summary>
		/// Archive with logs should be downloaded if terminal support this. Otherwise simple archive without logs should be downloaded
		/// </summary>
		ArchiveWithLogs,

		/// <summary>
		/// Archive with only the values that visibility evaluation and the firmware version need, and no clone data
		/// </summary>
		NativeArchive
	}
}
