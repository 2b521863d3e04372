namespace FenteVo.IPC
{
	/// <summary>
	/// Interface representing IPC server.
	/// </summary>
	public interface IIPCServer
	{
		#region Properties
		/// <summary>
		/// Get or set a named pipe name this server instance provides for clients.
		/// </summary>
		string PipeName { get; set; }
		/// <summary>
		/// Get or set the maximal number of clients connected at a time.
		/// E.g. only the specified number of threads at a time may query the server, all other clients are on wait.
		/// </summary>
		byte MaxNumClients { get; set; }
		/// <summary>
		/// Get or set the read operation timeout in milliseconds.
		/// </summary>
		int ReadTimeOut { get; set; }
		/// <summary>
		/// Get or set the write operation timeout in milliseconds.
		/// </summary>
		int WriteTimeOut { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Start the server.
		/// </summary>
		void Start();
		/// <summary>
		/// Stop the server.
		/// </summary>
		void Stop();
		#endregion

		#region Events
		/// <summary>
		/// Event is fired when a new request is received to create an answer.
		/// </summary>
		event IPCCreateAnswerDelegate CreateAnswerForClient;
		#endregion
	}
}
