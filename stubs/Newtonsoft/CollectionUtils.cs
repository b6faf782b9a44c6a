// Stand-in for the Json.NET-for-Unity port's public Newtonsoft.Json.Utilities.CollectionUtils (internal in the NuGet package).
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    /// <summary>
    /// IndexOf gives the first item's position that the predicate accepts, or -1; AddRange appends
    /// items in order.
    /// </summary>
    public static class CollectionUtils
    {
        public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in collection)
            {
                if (predicate(item)) return index;
                index++;
            }
            return -1;
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items) list.Add(item);
        }
    }
}
