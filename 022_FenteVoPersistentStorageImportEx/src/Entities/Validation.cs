/*
 * Parses text values from import files into typed values and checks import paths. Each
 * SetValue-style method parses its input and, only on success, passes the result to the caller's
 * setter delegate and returns true. On failure the setter is not called and false comes back, so
 * the target keeps its prior value. The SetList overloads reuse these parsers to append one
 * element to a list obtained from a getter. CheckFilePath and CheckDirectoryPath accept a path
 * only when it resolves inside ImportFile.TempImportDir and exists.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal static class Validation
    {
        /// <summary>
        /// Latin-1 maps each byte to the character of the same code, so binary values written as
        /// text with it read back byte for byte, and ASCII text reads as its ASCII bytes.
        /// </summary>
        internal static readonly Encoding BinaryEncoding = Encoding.GetEncoding(28591);

        /// <summary>
        /// The checks short-circuit left to right, so an empty path is rejected before any path
        /// resolution or disk access.
        /// </summary>
        internal static bool CheckFilePath(string path)
        {
            return string.IsNullOrEmpty(path) == false && IsInsideTempImportDir(path) && FileExist(path) == true;
        }

        /// <summary>
        /// Both paths are made absolute, which resolves ".." segments, and trailing separators are
        /// trimmed so "X\" and "X" compare equal. The prefix must be followed by a separator: with
        /// TempImportDir "C:\Imp", the path "C:\Imp\a.xml" passes but "C:\Import\a.xml" does not.
        /// Any exception from GetFullPath, such as one caused by invalid characters, yields false.
        /// </summary>
        private static bool IsInsideTempImportDir(string path)
        {
            try
            {
                char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                string fullPath = Path.GetFullPath(path).TrimEnd(separators);
                string baseDir = Path.GetFullPath(ImportFile.TempImportDir).TrimEnd(separators);
                return string.Equals(fullPath, baseDir, StringComparison.OrdinalIgnoreCase)
                    || fullPath.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        internal static bool FileExist(string path)
        {
            return System.IO.File.Exists(path);
        }

        internal static bool CheckDirectoryPath(string pathToDir)
        {
            return string.IsNullOrEmpty(pathToDir) == false && IsInsideTempImportDir(pathToDir) && Directory.Exists(pathToDir) == true;
        }

        /// <summary>
        /// max and min are inclusive bounds, checked after parsing: with max 255 and min 0, "255"
        /// is set and "256" returns false. Int32.TryParse uses the current culture and rejects
        /// values outside the Int32 range.
        /// </summary>
        internal static bool SetValue(Action<int> setParameter, string inputValue, int max = Int32.MaxValue, int min = Int32.MinValue)
        {
            if (Int32.TryParse(inputValue, out int val))
            {
                if (val <= max && val >= min)
                {
                    setParameter(val);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Negative text such as "-1" fails uint parsing rather than wrapping, so the setter is not
        /// called.
        /// </summary>
        internal static bool SetValue(Action<uint> setParameter, string inputValue, uint max = uint.MaxValue, uint min = uint.MinValue)
        {
            if (uint.TryParse(inputValue, out uint val))
            {
                if (val <= max && val >= min)
                {
                    setParameter(val);
                    return true;
                }
            }
            return false;
        }

        internal static bool SetValueByte(Action<byte> setParameter, string inputValue, byte max = Byte.MaxValue, byte min = Byte.MinValue)
        {
            if (Byte.TryParse(inputValue, out byte val))
            {
                if (val <= max && val >= min)
                {
                    setParameter(val);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every input, including null and empty, is passed through unchanged and reported as
        /// success.
        /// </summary>
        internal static bool SetValue(Action<string> setParameter, string inputValue)
        {
            setParameter(inputValue);
            return true;
        }

        internal static bool SetValue(Action<Guid> setParameter, string inputValue)
        {
            if (Guid.TryParse(inputValue, out Guid guidValue))
            {
                setParameter(guidValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// DateTime.TryParse reads the text with the current culture, so the same day/month string
        /// can parse differently on differently configured machines.
        /// </summary>
        internal static bool SetValue(Action<DateTime> setParameter, string inputValue)
        {
            if (DateTime.TryParse(inputValue, out DateTime parsedValue) == true)
            {
                setParameter(parsedValue);
                return true;
            }
            return false;
        }

        internal static bool SetValue(Action<bool> setParameter, string inputValue)
        {
            if (Boolean.TryParse(inputValue, out bool parsedValue) == true)
            {
                setParameter(parsedValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Version.TryParse needs two to four numeric parts, so "1" fails while "1.0" succeeds.
        /// </summary>
        internal static bool SetValue(Action<Version> setParameter, string inputValue)
        {
            if (Version.TryParse(inputValue, out Version parsedValue) == true)
            {
                setParameter(parsedValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the Latin-1 bytes of the text, not a decoded payload; a null input throws inside
        /// GetBytes and returns false.
        /// </summary>
        internal static bool SetValue(Action<byte[]> setParameter, string inputValue)
        {
            try
            {
                byte[] parsedValue = BinaryEncoding.GetBytes(inputValue);
                setParameter(parsedValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static bool SetValue(Action<IPAddress> setParameter, string inputValue)
        {
            if (IPAddress.TryParse(inputValue, out IPAddress outIPAddress) == true)
            {
                setParameter(outIPAddress);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text is not checked; it is wrapped in a new Password, and the call always returns
        /// true.
        /// </summary>
        internal static bool SetValue(Action<Password> setParameter, string inputValue)
        {
            Password password = new Password(inputValue);
            setParameter(password);
            return true;
        }

        /// <summary>
        /// Numeric strings parse to any value of T, so IsDefined filters out numbers that have no
        /// matching member. A result whose invariant text contains a comma, as a flags combination
        /// such as "A, B" prints, is also accepted. Names match ignoring case. A non-enum T returns
        /// false before any parsing.
        /// </summary>
        internal static bool SetEnum<T>(Action<T> setParameter, string inputValue) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                return false;
            }

            if (Enum.TryParse(inputValue, true, out T typeOfEnum))
            {
                if (Enum.IsDefined(typeof(T), typeOfEnum) || typeOfEnum.ToString(CultureInfo.InvariantCulture).Contains(","))
                {
                    setParameter(typeOfEnum);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The parsed element is appended to the list from getParameter, or to a new list when
        /// getParameter returns null. That list goes to setParameter only when parsing succeeds.
        /// With a getter that returns the list last set, calling this for "x" and then "y" builds a
        /// two-element list.
        /// </summary>
        internal static bool SetList(Action<List<Guid>> setParameter, string inputValue, Func<List<Guid>> getParameter)
        {
            List<Guid> listOfGuid = getParameter() ?? new List<Guid>();
            if (SetValue(delegate (Guid x)
            {
                listOfGuid.Add(x);
            }, inputValue))
            {
                setParameter(listOfGuid);
                return true;
            }
            return false;
        }

        internal static bool SetList(Action<List<int>> setParameter, string inputValue, Func<List<int>> getParameter)
        {
            List<int> listOfInt = getParameter() ?? new List<int>();
            if (SetValue(delegate (int x)
            {
                listOfInt.Add(x);
            }, inputValue, Int32.MaxValue, Int32.MinValue))
            {
                setParameter(listOfInt);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty string also counts as success without adding an element, so "" turns a null
        /// list into an empty one. "256" and "-1" fail byte parsing and return false.
        /// </summary>
        internal static bool SetList(Action<List<byte>> setParameter, string inputValue, Func<List<byte>> getParameter)
        {
            List<byte> listOfByte = getParameter() ?? new List<byte>();
            if (SetValueByte(delegate (byte x)
            {
                listOfByte.Add(x);
            }, inputValue, Byte.MaxValue, Byte.MinValue) || inputValue == string.Empty)
            {
                setParameter(listOfByte);
                return true;
            }
            return false;
        }

        internal static bool SetList(Action<List<Version>> setParameter, string inputValue, Func<List<Version>> getParameter)
        {
            List<Version> listOfVersion = getParameter() ?? new List<Version>();
            if (SetValue(delegate (Version x)
            {
                listOfVersion.Add(x);
            }, inputValue))
            {
                setParameter(listOfVersion);
                return true;
            }
            return false;
        }
    }
}
