using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Extension methods for sequences and dictionaries.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> SkipAndTake<T>(this IEnumerable<T> source, int skip, int take)
        {
            return source.Skip(skip).Take(take);
        }

        /// <summary>
        /// The sequence followed by one more item.
        /// </summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, T item)
        {
            return source.Concat(new[] { item });
        }

        public static IEnumerable<KeyValuePair<TKey, TValue>> WhereValues<TKey, TValue>(this IDictionary<TKey, TValue> source, Func<TValue, bool> predicate)
        {
            return source.Where(pair => predicate(pair.Value));
        }

        /// <summary>
        /// Maps the bytes onto a structure by its marshalled layout; they must be at least as
        /// many as the structure's size.
        /// </summary>
        public static T ToStruct<T>(this IEnumerable<byte> source) where T : struct
        {
            byte[] bytes = source.ToArray();
            if (bytes.Length < Marshal.SizeOf(typeof(T)))
                throw new ArgumentException("Too few bytes for " + typeof(T).Name + ".", nameof(source));

            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
