using System;

namespace FenteVo.IPC
{
	/// <summary>
	/// Delegate is fired when an answer is sent by the server.
	/// </summary>
	/// <param name="sender">Message sender of the type object.</param>
	/// <param name="args">Arguments of the type IPCAnswerArgs.</param>
	public delegate void IPCAnswerDelegate(object sender, IPCAnswerArgs args);
}
