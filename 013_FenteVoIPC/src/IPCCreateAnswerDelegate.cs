using System;

namespace FenteVo.IPC
{
	/// <summary>
	/// Delegate is fired when a new request is received.
	/// </summary>
	/// <param name="sender">Message sender of the type object.</param>
	/// <param name="args">Arguments of the type IPCCreateAnswerArgs.</param>
	public delegate void IPCCreateAnswerDelegate(object sender, IPCCreateAnswerArgs args);
}
