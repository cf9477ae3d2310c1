/*
 * Gives every non-generic ICollection an IsEmpty test that is true when Count is 0.
 */
using System.Collections;

namespace CYTATOR.Syverio.Extensions
{
    public static class CollectionExtension
    {
        public static bool IsEmpty(this ICollection collection)
        {
            return collection.Count == 0;
        }
    }
}
