/*
 * Small helpers for collections and strings, all drawing on UnityEngine.Random, so they share its
 * global random state.
 */
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace DeadlyRun.Tools
{
    public static class CollectionExtensions
    {
        public static T RandomElement<T>(this IList<T> list)
        {
            // The int overload of Random.Range excludes the upper bound, so the index is
            // 0..Count-1; an empty list throws.
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Up to count distinct elements in random order; fewer when the list is shorter.
        /// </summary>
        public static List<T> RandomElementsOrDefault<T>(this IList<T> list, int count)
        {
            // Shuffles by sorting on a random key for each element, then takes the first count.
            return list.OrderBy(_ => Random.value).Take(count).ToList();
        }

        public static string AsString<T>(this IEnumerable<T> items)
        {
            // Null gives "null", and a list of 1 and 2 gives "[1, 2]".
            return items == null ? "null" : "[" + string.Join(", ", items) + "]";
        }
    }

    public static class Tools
    {
        private const string Chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public static string RandomString(int length)
        {
            var chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                // Each character is drawn independently from the 62 in Chars.
                chars[i] = Chars[Random.Range(0, Chars.Length)];
            }
            return new string(chars);
        }
    }
}
