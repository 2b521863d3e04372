/*
 * Exception describing a failed controller exchange through optional fields: a controller error,
 * an internal error, the communication object involved, programming and command result codes, the
 * command number and a free-text reason. Constructors fill different subsets of these, and the
 * widest one also passes "Communication error" as the base text. Message is overridden, so the
 * reported text is built only from the fields that are set. ThrowIfFails turns a non-success
 * programming result into an exception carrying ProgrammingFailed and that result code.
 */
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GlobalShared;

    public class ConnectionException : Exception
    {
        public ConnectionException()
        {
        }

        public ConnectionException(ControllerError? controllerError)
        {
            ControllerError = controllerError;
        }

        public ConnectionException(ControllerError? controllerError, CommunicationObject communicationObject)
        {
            ControllerError = controllerError;
            CommunicationObject = communicationObject;
        }

        public ConnectionException(InternalError? internalError)
        {
            InternalError = internalError;
        }

        public ConnectionException(InternalError? internalError, CommunicationObject communicationObject)
        {
            InternalError = internalError;
            CommunicationObject = communicationObject;
        }

        /// <summary>
        /// The empty base message does not reach callers, because the Message override ignores it.
        /// </summary>
        public ConnectionException(InternalError? internalError, Exception innerException) : base(string.Empty, innerException)
        {
            InternalError = internalError;
        }

        public ConnectionException(InternalError? internalError, CommunicationObject communicationObject, Exception innerException) : base(string.Empty, innerException)
        {
            InternalError = internalError;
            CommunicationObject = communicationObject;
        }

        public ConnectionException(ControllerError? controllerError, InternalError? internalError, CommunicationObject communicationObject, ProgrammingResultCode? programmingResultCode,
            CommandResultCode? commandResultCode, CommandNumber commandNumber, Exception innerException)
            : base("Communication error", innerException)
        {
            ControllerError = controllerError;
            InternalError = internalError;
            CommunicationObject = communicationObject;
            ProgrammingResultCode = programmingResultCode;
            CommandResultCode = commandResultCode;
            CommandNumber = commandNumber;
        }

        /// <summary>
        /// Success returns without effect; any other code throws with ControllerError set to
        /// ProgrammingFailed and the code kept in ProgrammingResultCode.
        /// </summary>
        public static void ThrowIfFails(ProgrammingResultCode programmingResultCode)
        {
            if (programmingResultCode != Core.ProgrammingResultCode.Success)
            {
                throw new ConnectionException
                {
                    ControllerError = FenteVo.GlobalShared.ControllerError.ProgrammingFailed,
                    ProgrammingResultCode = programmingResultCode 
                };
            }
        }

        /// <summary>
        /// Settable after construction; ThrowIfFails and callers can fill it through an object
        /// initializer.
        /// </summary>
        public ControllerError? ControllerError
        {
            get;
            set;
        }

        /// <summary>
        /// Get-only, so only the constructors can set it; the same holds for CommunicationObject.
        /// </summary>
        public InternalError? InternalError
        {
            get;
        }

        public CommunicationObject CommunicationObject
        {
            get;
        }

        public ProgrammingResultCode? ProgrammingResultCode
        {
            get;
            // The private setter lets ThrowIfFails, inside this class, set it in an object
            // initializer.
            private set;
        }

        public CommandResultCode? CommandResultCode
        {
            get;
            set;
        }

        public CommandNumber CommandNumber
        {
            get;
            set;
        }
        /// <summary>
        /// Reason is only included in Message when it holds non-whitespace text.
        /// </summary>
        public string Reason { get; set; }
        
        /// <summary>
        /// Each set field adds a "Name = value, " fragment and the fragments are joined with ", ";
        /// for example ControllerError X plus Reason R gives "ControllerError = X, , Reason = R, ".
        /// With no field set the result is an empty string.
        /// </summary>
        public override string Message
        {
            get
            {
                var message = new List<string>();
                if (ControllerError.HasValue) message.Add($"ControllerError = {ControllerError}, ");
                if (InternalError.HasValue) message.Add($"InternalError = {InternalError}, ");
                if (CommunicationObject != null) message.Add($"CommunicationObject = {CommunicationObject}, ");
                if (ProgrammingResultCode.HasValue) message.Add($"ProgrammingResultCode = {ProgrammingResultCode}, ");
                if (CommandResultCode.HasValue) message.Add($"CommandResultCode = {CommandResultCode}, ");
                // CommandNumber and CommunicationObject are references, so they are tested against
                // null rather than HasValue.
                if (CommandNumber != null) message.Add($"CommandNumber = {CommandNumber}, ");
                if (!string.IsNullOrWhiteSpace(Reason)) message.Add($"Reason = {Reason}, ");
               
                return string.Join(", ", message);
            }
        }
    }
}
