using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace FenteVo.Cooperation {
    /// <summary>
    /// Contains extension methods for the <see cref="String"/> type.
    /// </summary>
    public static class StringExtensions {
        /// <summary>
        /// Removes a rest of string after first occurrence of null terminator character ('\0' ).
        /// </summary>
        /// <param name="s">A string to trim.</param>
        /// <returns>A new trimmed string.</returns>
        public static string TrimNullTerminated(this string s) {
            // char.MinValue is '\0': "abc\0def" gives "abc". Without a '\0' the same string is
            // returned.
            int positionOfFirstNumeric = s.IndexOf(char.MinValue);

            if (positionOfFirstNumeric >= 0) {
                return s.Remove(positionOfFirstNumeric);
            }

            return s;
        }

        /// <summary>
        /// The ASCII bytes of the string in a field of exactly <paramref name="length"/> bytes,
        /// cut or padded with nulls.
        /// </summary>
        public static byte[] ToByteArray(this string s, int length) {
            // The field is always exactly length bytes. "ABCDE" with length 3 gives A, B, C;
            // shorter text is padded with zero bytes. Non-ASCII characters become '?'.
            byte[] field = new byte[length];
            byte[] bytes = Encoding.ASCII.GetBytes(s);
            Array.Copy(bytes, field, Math.Min(bytes.Length, length));
            return field;
        }

        /// <summary>
        /// Extension for string.Contains method with StringComparison.
        /// </summary>
        /// <param name="source">Source string.</param>
        /// <param name="toCheck">String to check.</param>
        /// <param name="comp">String comparison.</param>
        /// <returns>True when string matches.</returns>
        public static bool Contains(this string source, string toCheck, StringComparison comp) {
            // An empty toCheck gives index 0, so the result is true.
            return source.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// Removes diacritics from a given string.
        /// </summary>
        /// <param name="s">A string to remove diacritics.</param>
        /// <returns>A new string without diacritics.</returns>
        public static string RemoveDiacritics(this string s) {
            // FormD splits an accented letter into its base letter plus combining marks. The marks
            // are dropped and FormC recomposes the rest, so "č" becomes "c".
            string normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            foreach (var c in normalizedString) {
                var unicodeCategory = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != System.Globalization.UnicodeCategory.NonSpacingMark) {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Replace items with support of Linq expression
        /// </summary>
        /// <param name="source">Source string</param>
        /// <param name="replacements">Replacements as dictionary  Source and Destination replacement</param>
        /// <returns>Destination replacement</returns>
        public static string Replace(this string source, Dictionary<string, string> replacements) {
            // Keys are escaped so they match literally. Alternation tries keys in dictionary
            // order, so for keys "a" then "ab", the text "ab" matches "a". The dictionary must not
            // be empty.
            Regex r = new Regex(string.Join("|", replacements.Keys.Select(Regex.Escape)));
            // m.Value is the exact matched text, so it is always one of the keys.
            return r.Replace(source, m => replacements[m.Value]);
        }
    }
   
}
