using System;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// An enumeration value that the code has no case for.
    /// </summary>
    public class UnexpectedEnumValueException : Exception
    {
        public UnexpectedEnumValueException(Enum value)
            : base($"Unexpected value {value} of {value.GetType().Name}.")
        { }
    }
}
