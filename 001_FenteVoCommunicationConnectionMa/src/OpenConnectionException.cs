/*
 * Exception for a refused connection open, whose Message is derived from its state rather than
 * passed in. It reports one of three cases: an illegitimate connection, an existing connection for
 * the same request, or an identifier already taken by a different connection.
 */
using System;

namespace FenteVo.Communication.ConnectionManager
{
    /// <summary>
    /// OpenConnection exception.
    /// </summary>
    public class OpenConnectionException : Exception
    {
        /// <summary>
        /// Only the bool constructor can set this to false; the other two constructors pass true.
        /// </summary>
        private bool _legitimateConnection;

        public OpenConnectionException()
            : this(true)
        {
        }

        public OpenConnectionException(bool legitimateConnection)
        {
            _legitimateConnection = legitimateConnection;
        }

        public OpenConnectionException(Guid existingConnectionIdentifier)
            : this(true)
        {
            ExistingConnectionIdentifier = existingConnectionIdentifier;
        }

        /// <summary>
        /// Gets existing connection identifier if any.
        /// </summary>
        public Guid ExistingConnectionIdentifier { get; }

        /// <summary>
        /// Gets message describing the reason of exception on OpenConnection.
        /// </summary>
        public override string Message
        {
            get
            {
                if (!_legitimateConnection)
                {
                    return "This connection isn't legitimate.";
                }
                else
                {
                    // Constructors without a Guid leave ExistingConnectionIdentifier at its
                    // default, which selects this message; the Guid constructor's value names the
                    // existing connection instead.
                    if (ExistingConnectionIdentifier == Guid.Empty)
                    {
                        return "Requested connection identifier is already used for different connection.";
                    }
                    else
                    {
                        return $"Requested connection already exists as {ExistingConnectionIdentifier}";
                    }
                }
            }
        }
    }
}
