using System;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;


namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Represents an exception thrown during a controller specification file parsing.
    /// </summary>
    public class ContrSpecFileParserException : ApplicationException
    {
        /// <summary>
        /// The message is left empty; the reason for the failure is carried only by the inner
        /// exception.
        /// </summary>
        public ContrSpecFileParserException(Exception innerException)
            : base(string.Empty, innerException) { }
    }
}
