/*
 * Adds convenience wrappers to IComObjectProvider. One reads an object but tolerates its absence.
 * One tests whether an object exists by way of that tolerant read. One writes from any byte
 * sequence by first turning it into an array.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.Cooperation;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
	public static partial class ComObjectProviderExtensions
	{
		public static byte[] ReadObjectIfExists(this IComObjectProvider comObjectProvider,
			CommunicationObject communicationObject, params ControllerError[] suppressedErrors)
		{
			// Nonexistent object is suppressed here instead of argument in ReadObject
			// because it is common scenario that throw of exception is not requested.
			suppressedErrors = suppressedErrors.Concat(ControllerErrorGroup.ObjectNotFound).ToArray();
			return ReadObject(comObjectProvider, communicationObject, suppressedErrors);
		}

		public static bool DoesObjectExist(this IComObjectProvider comObjectProvider,
			CommunicationObject communicationObject)
		{
			// The tolerant read is handed over as a delegate, and ConnectionProxy.DoesObjectExist
			// decides from its outcome.
			return ConnectionProxy.DoesObjectExist(() => comObjectProvider.ReadObjectIfExists(communicationObject));
		}
		
		public static void WriteObject(this IComObjectProvider comObjectProvider,
			CommunicationObject communicationObject, IEnumerable<byte> data)
		{
			// ToArray enumerates the sequence once into a new array and then calls the array
			// overload.
			comObjectProvider.WriteObject(communicationObject, data.ToArray());
		}
	}
}
