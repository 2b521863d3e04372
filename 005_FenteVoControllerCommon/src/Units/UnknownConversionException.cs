/*
 * Exception for a conversion that cannot be handled; it adds only the three standard constructors
 * to Exception.
 */
using System;

namespace FenteVo.Controller.Common.Units
{
    public class UnknownConversionException : Exception
    {
        public UnknownConversionException()
        {
        }

        public UnknownConversionException(string message) : base(message)
        {
        }

        public UnknownConversionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
