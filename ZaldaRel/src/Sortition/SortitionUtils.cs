/*
 * Static helpers for drawing: a shuffled copy of a list, an in-place rotation for round-robin
 * pairing, and reshuffling of some mapping values.
 */
using System.Collections.Generic;
using Sortition.Extensions;

namespace Sortition
{
    public class SortitionUtils
    {
        public static IList<T> GetShuffeldList<T>(IList<T> list)
        {
            var shuffeldList = new List<T>(list.AsRandom());
            return shuffeldList;
        }

        /// <summary>
        /// Keeps index 0 fixed, moves the last item to index 1 and shifts the rest one place right,
        /// so [A,B,C,D] becomes [A,D,B,C]. The list needs at least two items, because list[1] is
        /// read first.
        /// </summary>
        public static void RotateForRoundRobinSortition<T>(IList<T> list)
        {
            int count = list.Count;
            T lastItem = list[count - 1];
            T third = list[1];
            T borrow = list[1];

            for (int i = 1; i < count - 1; i++)
            {
                borrow = third;
                third = list[i + 1];
                list[i + 1] = borrow;
            }
            list[1] = lastItem;
        }

        internal static void ShuffleMapping(Dictionary<int, IList<int>> mapping)
        {
            // Only keys 1 through Count-2 are reshuffled. For example, a Count of 5 touches keys
            // 1, 2 and 3, and each of those keys must exist.
            for (int i = 1; i < mapping.Count - 1; i++)
            {
                mapping[i] = new List<int>(mapping[i].AsRandom());
            }
        }
    }
}
