using System;
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.Exceptions
{
    /// <summary>
    /// Collects the errors of a run that goes on after an error, and raises them together.
    /// </summary>
    public class ExceptionsBuffer
    {
        private readonly List<Exception> _exceptions = new List<Exception>();

        public void Add(Exception exception)
        {
            _exceptions.Add(exception);
        }

        public void AddRange(AggregatePSException exception)
        {
            _exceptions.AddRange(exception.InnerExceptions);
        }

        public void ThrowIfNotEmpty()
        {
            if (_exceptions.Count > 0)
            {
                throw new AggregatePSException(_exceptions.ToArray());
            }
        }
    }
}
