using System;

namespace FenteVo.IPC
{
	/// <summary>
	/// Interface representing IPC client.
	/// </summary>
	public interface IIPCClient
	{
		#region Properties
		/// <summary>
		/// Get or set the connection timeout in milliseconds when connecting to the server.
		/// </summary>
		int ConnectionTimeOut { get; set; }
		/// <summary>
		/// Get or set the read operation timeout in milliseconds.
		/// </summary>
		int ReadTimeOut { get; set; }
		/// <summary>
		/// Get or set the write operation timeout in milliseconds.
		/// </summary>
		int WriteTimeOut { get; set; }
		/// <summary>
		/// Get or set a named pipe name this client instance uses to communicate with the server.
		/// </summary>
		string PipeName { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Send package to the server.
		/// </summary>
		/// <param name="package">Package to be send.</param>
		void SendPackageToServer(IIPCPackage package);
		#endregion

		#region Events
		/// <summary>
		/// Event is fired when connection on the server has been opened.
		/// </summary>
		event EventHandler Connected;
		/// <summary>
		/// Event is fired when client is started.
		/// </summary>
		event EventHandler Started;
		/// <summary>
		/// Event is fired when client is stopped.
		/// </summary>
		event EventHandler Stopped;
		/// <summary>
		/// Event is fired when an answer for the request is sent by the server.
		/// </summary>
		event IPCAnswerDelegate Answer;
		/// <summary>
		/// Event is fired when an error occured.
		/// </summary>
		event IPCErrorDelegate Error;
		/// <summary>
		/// Event is fired after all request in the package has been sent.
		/// </summary>
		event IPCStateDelegate RequestSent;
		/// <summary>
		/// Event delegate is fired for a new request.
		/// </summary>
		event IPCStateDelegate NewRequest;
		#endregion
	}
}
