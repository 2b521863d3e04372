/*
 * Reports a value out of range. Inside the Units namespace this name hides
 * System.OverflowException, and Direction stays Over unless it is set.
 */
using System;

namespace FenteVo.Controller.Common.Units
{
    public class OverflowException : Exception
    {
        public OverflowException()
        {
            
        }

        public OverflowException(string message) : base(message)
        {
            
        }

        public OverflowException(string message, Exception innerException) : base(message, innerException)
        {
            
        }

        public OverflowDirection Direction { get; set; }
    }
}
