namespace FenteVo.Controller.Configuration
{
	/// <summary>
	/// Mode of loading configuration CCL to terminal
	/// </summary>
    public enum TerminalLoadingMode
    {
		/// <summary>
		/// Loading the whole CCL file
		/// </summary>
        AllTerminalPart,

		/// <summary>
		/// Loading CCL files shared for both Master and Slave (monitoring)
		/// </summary>
        MonitoringOnly,

		/// <summary>
		/// Loading a CCL file kept in a file, with the names only the file holds
		/// </summary>
        ConfigurationInFile
    }
}
