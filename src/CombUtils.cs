/*
 * Lazily yields every ordering of a list by recursion: each element in turn goes first, followed
 * by every ordering of the remaining elements, so three items give six lists.
 */
using System.Collections.Generic;

public static class CombUtils
{
    public static IEnumerable<List<T>> Permutations<T>(List<T> source)
    {
        if (source.Count <= 1)
        {
            // The input list itself is yielded here, not a copy.
            yield return source;
        }
        else
        {
            foreach (var s in source)
            {
                var other = new List<T>(source);
                // Remove drops only the first equal item, so duplicate values produce repeated
                // orderings.
                other.Remove(s);

                foreach (var set in Permutations(other))
                {
                    var list = new List<T> { s };
                    list.AddRange(set);
                    yield return list;
                }
            }
        }
    }
}
