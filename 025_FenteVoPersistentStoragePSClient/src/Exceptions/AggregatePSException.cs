using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.PersistentStorage.PSClient.Exceptions
{
    /// <summary>
    /// The errors collected during one import or export, raised together at its end.
    /// </summary>
    public class AggregatePSException : PSException
    {
        public AggregatePSException(IList<Exception> innerExceptions)
            : base(string.Join(Environment.NewLine, innerExceptions.Select(e => e.Message)), innerExceptions.FirstOrDefault())
        {
            InnerExceptions = innerExceptions;
        }

        public IList<Exception> InnerExceptions { get; }
    }
}
