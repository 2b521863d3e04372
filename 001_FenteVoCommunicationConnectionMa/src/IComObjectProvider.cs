using FenteVo.Controller.Common;

namespace FenteVo.Communication.ConnectionManager
{
	/// <summary>
	/// This object provides values of communication objects.
	/// </summary>
	public interface IComObjectProvider
	{
		/// <summary>
		/// Gets value of communication object memory via connection.
		/// </summary>
		/// <param name="communicationObject">communication object identifier</param>
		/// <returns>value of communication object</returns>
		byte[] ReadObject(CommunicationObject communicationObject);

		/// <summary>
		/// Writes value of communication object memory via connection.
		/// </summary>
		/// <param name="communicationObject">communication object identifier</param>
		/// <param name="data">data to be written</param>
		void WriteObject(CommunicationObject communicationObject, byte[] data);
	}
}
