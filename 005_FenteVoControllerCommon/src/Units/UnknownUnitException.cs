/*
 * Thrown by ConversionSettings.DetectUnit when unit text matches none of its cases; it adds only
 * the standard constructors.
 */
using System;

namespace FenteVo.Controller.Common.Units
{
    public class UnknownUnitException : Exception
    {
        public UnknownUnitException()
        {
        }

        public UnknownUnitException(string message) : base(message)
        {
        }

        public UnknownUnitException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
