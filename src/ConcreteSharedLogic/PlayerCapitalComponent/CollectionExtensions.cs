/*
 * Treats a null collection and an empty one alike; being an extension method, it can be called on
 * a null reference without throwing.
 */
using System.Collections.Generic;

namespace ConcreteSharedLogic.PlayerCapitalComponent
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
