using System.Linq;
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
	public static partial class ComObjectProviderExtensions
	{
		/// <summary>
		/// Reads the object; null when the controller answers with one of the suppressed errors.
		/// </summary>
		public static byte[] ReadObject(this IComObjectProvider comObjectProvider,
			CommunicationObject communicationObject, params ControllerError[] suppressedErrors)
		{
			try
			{
				return comObjectProvider.ReadObject(communicationObject);
			}
			catch (ConnectionException e) when (e.ControllerError.HasValue && suppressedErrors.Contains(e.ControllerError.Value))
			{
				return null;
			}
		}
	}
}
