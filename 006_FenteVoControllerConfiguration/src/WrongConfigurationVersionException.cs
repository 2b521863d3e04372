/*
 * Defines a serializable exception for a rejected controller configuration version, naming the
 * controller type and terminal configuration format from the given ConfigurationVersion.
 */
namespace FenteVo.Controller.Configuration
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The WrongConfigurationVersionException class represents situation when controller configuration version is wrong.
    /// </summary>
    [Serializable]
    public class WrongConfigurationVersionException : Exception
    {
        /// <summary>
        /// Only ControllerType and ConfigFormatTerminal go into the message, each formatted through
        /// its own ToString.
        /// </summary>
        public WrongConfigurationVersionException(ConfigurationVersion configVersion) : base(string.Format("Wrong configuration version (ControllerType = {0}, ConfigFormatTerminal = {1})!", configVersion.ControllerType, configVersion.ConfigFormatTerminal))
        {
        }
        /// <summary>
        /// Serialization constructor that restores the exception from serialized data.
        /// </summary>
        protected WrongConfigurationVersionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
