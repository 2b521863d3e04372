using System;
using System.Runtime.Serialization;

namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Exception that can occure in external user texts handling
    /// </summary>
    [Serializable]
    public class ExternalUserTextsException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ExternalUserTextsException()
            : base()
        {
        }

        /// <summary>
        /// Constructor, similar to standard exception
        /// </summary>
        /// <param name="message">Exception message</param>
        public ExternalUserTextsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor, similar to standard exception
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="inner">Cause exception</param>
        public ExternalUserTextsException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Constructor, similar to standard exception
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context</param>
        protected ExternalUserTextsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
