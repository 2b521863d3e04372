using System;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Data or input that does not have the expected form.
    /// </summary>
    public class InvalidFormatException : Exception
    {
        public InvalidFormatException(string message)
            : base(message)
        { }
    }
}
