/*
 * Returns every declared value of an enumeration type as a typed array.
 */
using System;
using System.Linq;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Helpers for enumerations.
    /// </summary>
    public static class EnumUtils
    {
        public static T[] GetValues<T>() where T : struct
        {
            // A struct that is not an enum passes the constraint, but Enum.GetValues then throws
            // ArgumentException.
            return Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        }
    }
}
