using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Cooperation.Collections
{
    /// <summary>
    /// Extension methods for lists and sequences.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the item unless it is null.
        /// </summary>
        public static void AddIfNotNull<T>(this ICollection<T> collection, T item) where T : class
        {
            if (item != null)
                collection.Add(item);
        }

        /// <summary>
        /// Splits the sequence into arrays of <paramref name="size"/> items; the last may be shorter.
        /// </summary>
        public static IEnumerable<T[]> Chunk<T>(this IEnumerable<T> source, int size)
        {
            if (size < 1)
                throw new ArgumentOutOfRangeException(nameof(size));

            var chunk = new List<T>(size);
            foreach (T item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    yield return chunk.ToArray();
                    chunk.Clear();
                }
            }
            if (chunk.Count > 0)
                yield return chunk.ToArray();
        }
    }
}
