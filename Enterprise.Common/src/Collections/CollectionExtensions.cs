/*
 * Collection helpers: AddRange adds items one by one, in enumeration order, through
 * ICollection.Add.
 */
using System.Collections.Generic;

namespace Enterprise.Common.Collections
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            AdvancedGuard.CheckValuesNotNull(new { collection, items });

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static string JoinToString<T>(this IEnumerable<T> items, string separator)
        {
            items.CheckNotNull("items");
            // string.Join writes null elements as empty strings.
            return string.Join(separator, items);
        }
    }
}
