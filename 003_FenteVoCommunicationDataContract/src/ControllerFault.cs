using FenteVo.Communication.Core;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a communication fault.
	/// </summary>
	[DataContract]
	public class ControllerFault
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerFault"/> class.
		/// </summary>
		public ControllerFault()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerFault"/> class based on the supplied communication exception.
		/// </summary>
		/// <param name="connectionException">The connection exception.</param>
		public ControllerFault(ConnectionException connectionException)
		{
			// Copies every detail of the connection exception into serializable members; the
			// exception must not be null.
			CommunicationError = connectionException.InternalError;

			// A controller error code outside the ControllerError enum is replaced by
			// ArgumentOutOfRange, so the fault only ever carries a defined value; null stays null.
			ControllerError = connectionException.ControllerError.HasValue && !Enum.IsDefined(typeof(ControllerError), connectionException.ControllerError)
				? (ControllerError?)ControllerErrorEnhanced.ArgumentOutOfRange
				: connectionException.ControllerError;

			CommunicationObject = connectionException.CommunicationObject;
			ProgrammingError = connectionException.ProgrammingResultCode;
			CommandError = connectionException.CommandResultCode;
			CommandNumber = connectionException.CommandNumber;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerFault"/> class based on the supplied archive exception.
		/// </summary>
		/// <param name="archiveException">The archive exception.</param>
		public ControllerFault(ArchiveException archiveException)
		{
			// Only the archive error is set; all communication-related members stay null.
			ArchiveError = archiveException.ArchiveError;
		}

		/// <summary>
		/// Communication error.
		/// </summary>
		[DataMember]
		public InternalError? CommunicationError { get; set; }

		/// <summary>
		/// Target (controller) communication error.
		/// </summary>
		[DataMember]
		public ControllerError? ControllerError { get; set; }

		/// <summary>
		/// Communication object, which caused the exception
		/// </summary>
		[DataMember]
		public CommunicationObject CommunicationObject { get; set; }

		/// <summary>
		/// Programming error.
		/// </summary>
		[DataMember]
		public ProgrammingResultCode? ProgrammingError { get; set; }

		/// <summary>
		/// Command execution error
		/// </summary>
		[DataMember]
		public CommandResultCode? CommandError { get; set; }

		/// <summary>
		/// The command number, which caused command execution error.
		/// </summary>
		[DataMember]
		public CommandNumber CommandNumber { get; set; }

		/// <summary>
		/// Gets or sets the archive parser error.
		/// </summary>
		[DataMember]
		public ArchiveError? ArchiveError { get; set; }

		/// <summary>
		/// String composition of the fault content.
		/// </summary>
		/// <returns>The string representation of the fault.</returns>
		public override string ToString()
		{
			// Only members that are set are listed, so a fault with nothing set yields an empty
			// string.
			var r = new List<string>();

			if (CommunicationError != null)
				r.Add($"InternalError = {CommunicationError}");

			if (ControllerError != null)
				r.Add($"{nameof(ControllerError)} = {ControllerError}");

			if (CommunicationObject != null)
				r.Add($"{nameof(CommunicationObject)} = {CommunicationObject}");

			if (ProgrammingError != null)
				r.Add($"{nameof(ProgrammingError)} = {ProgrammingError}");

			if (CommandError != null)
				r.Add($"{nameof(CommandError)} = {CommandError}");

			if (CommandNumber != null)
				r.Add($"{nameof(CommandNumber)} = {CommandNumber}");

			if (ArchiveError != null)
				r.Add($"{nameof(ArchiveError)} = {ArchiveError}");

			// Example: a controller error plus a command number gives "ControllerError = X,
			// CommandNumber = Y".
			return string.Join(", ", r);
		}
	}
}
