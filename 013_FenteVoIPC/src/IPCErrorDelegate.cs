using System;

namespace FenteVo.IPC
{
	/// <summary>
	/// Delegate is fired when an error occured.
	/// </summary>
	/// <param name="sender">Message sender of the type object.</param>
	/// <param name="args">Arguments of the type IPCErrorArgs.</param>
	public delegate void IPCErrorDelegate(object sender, IPCErrorArgs args);
}
