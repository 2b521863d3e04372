using System;

namespace FenteVo.PersistentStorage.PSClient.Exceptions
{
    /// <summary>
    /// Base of the exceptions of the PS client.
    /// </summary>
    public class PSException : Exception
    {
        public PSException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
