using System;

namespace FenteVo.IPC
{
	/// <summary>
	/// Delegate is fired when an information about request state will change.
	/// </summary>
	/// <param name="sender">Message sender of the type object.</param>
	/// <param name="packageState">Arguments of the type IPCStateArgs.</param>
	public delegate void IPCStateDelegate(object sender, IPCStateArgs packageState);
}
