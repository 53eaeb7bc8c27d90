/*
 * Yield wraps one item in a lazily enumerated one-element sequence.
 */
using System.Collections.Generic;

namespace Belmera.Utils
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }
}
