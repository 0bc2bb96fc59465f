using System.Collections.Generic;
using System.Linq;
using System;


namespace Sortition.Extensions
{
    /// <summary>
    /// Extension methods used in sortitions
    /// </summary>
    public static class SortitionExtensions
    {
        /// <summary>
        /// Returns the collection's elements in random order
        /// </summary>
        public static IEnumerable<T> AsRandom<T>(this IList<T> list)
        {
            // Lazy partial Fisher–Yates shuffle: each step picks a random unused index from n to
            // the end. The list itself is not reordered.
            int[] indexes = Enumerable.Range(0, list.Count).ToArray();
            // A new generator is created on every call, so calls made in quick succession may give
            // the same order.
            Random generator = new Random();
            for (int n = 0; n < list.Count; ++n)
            {
                int k = generator.Next(n, list.Count);
                T value = list[indexes[k]];

                // Moves the index not yet used into slot k so it can still be picked. For example,
                // with 3 items and k=2 at n=0, item 2 is yielded and slot 2 then holds index 0.
                indexes[k] = indexes[n];
                yield return value;
            }
        }
    }
}
