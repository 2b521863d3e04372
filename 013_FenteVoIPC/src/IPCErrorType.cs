/*
 * Lists the kinds of IPC failure: connecting, pipe creation, sending, reading, writing and answer
 * handling.
 */
namespace FenteVo.IPC
{
	/// <summary>
	/// Possible values for an error.
	/// </summary>
	public enum IPCErrorType
	{
		/// <summary>
		/// Numbered from zero in declaration order, so inserting a member renumbers all later ones.
		/// </summary>
		ConnectionTimeOut,
		CreatingNamedPipeFailed,
		SendingRequestFailed,
		AsyncReadDataDoneFailed,
		AsyncWriteDataDoneFailed,
		ReadingAnswerDataLenTimeOut,
		ReadingAnswerDataTimeOut,
		SendingRequestTimeOut,
		DeSerializationFailed,
		AnswerProcessingFailed,
		UnknownAnswerObject
	}
}
