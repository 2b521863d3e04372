using System;

namespace FenteVo.Cooperation.Exceptions
{
    /// <summary>
    /// Data that breaks one of the rules it is checked against.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        { }
    }
}
