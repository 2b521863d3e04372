/*
 * Defines a serializable exception for a configuration CRC mismatch, carrying the CRC that was
 * read and the CRC that was computed in its message.
 */
namespace FenteVo.Controller.Configuration
{
    using System;
    using System.Runtime.Serialization;


    /// <summary>
    /// The WrongConfigurationCrcException class represents situation when configuration CRC is incorrect.
    /// </summary>
    [Serializable]
    public class WrongConfigurationCrcException : Exception
    {
        /// <summary>
        /// Both values print in decimal because the format items have no hex specifier, so 255
        /// shows as "255".
        /// </summary>
        public WrongConfigurationCrcException(uint readCrc, uint computedCrc) : base(string.Format("Wrong configuration CRC (Read CRC = {0}, Computed CRC = {1})!", readCrc, computedCrc))
        {
        }
        /// <summary>
        /// Serialization constructor that rebuilds the exception from serialized data.
        /// </summary>
        protected WrongConfigurationCrcException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
