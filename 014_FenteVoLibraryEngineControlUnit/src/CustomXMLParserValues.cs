using System;
using FenteVo.Cooperation;
using FenteVo.Controller.Common;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Some special values.
    /// </summary>
    public class CustomXMLParserValues
    {
        /// <summary>
        /// All possibilities.
        /// </summary>
        public const string All = "all";
    }

    /// <summary>
    /// Exception that may happen during custom xml files parsing.
    /// </summary>
    public class CustomXMLParserException : ApplicationException
    {
        public CustomXMLParserException(string message) :  base(message)
        {
        }
    }

    /// <summary>
    /// Some constants.
    /// </summary>
    public class CustomXMLParserConsts
    {
        /// <summary>
        /// Stands for every value of an integer field, so -1 cannot also be a real value there.
        /// </summary>
        public const Int32 All = -1;
        /// <summary>
        /// A null version means the entry applies to all application versions.
        /// </summary>
        public const ApplicationVersion AllVersions = null;
        /// <summary>
        /// A null controller type means the entry applies to every controller type.
        /// </summary>
        public const object AllControllerTypes = null;
    }
}
