/*
 * Randomizing helpers for lists: an in-place shuffle that avoids opening with the previous last
 * item, and a random contiguous slice.
 */
namespace GuitarFretboard.Extensions;

internal static class ListExtensions
{
    public static void Shuffle<T>(this IList<T> list)
    {
        if (list.Count < 2)
        {
            return;
        }
        
        T last = list.Last();
        
        int n = list.Count;

        while (n > 1)
        {
            n--;

            int k = Random.Shared.Next(n + 1);

            T value = list[k];

            list[k] = list[n];
            list[n] = value;
        }

        // After the Fisher–Yates pass, if the element that ended the old order now starts the new
        // one, it is swapped with a random element from index 1 onward, so the new order opens
        // with a different element.
        if (list[0].Equals(last))
        {
            var index = Random.Shared.Next(list.Count - 1) + 1;

            T value = list[index];

            list[index] = list[0];
            list[0] = value;
        }
    }

    public static List<T> GetRandomSubRange<T>(this IList<T> list, int maxNumberOfItems)
    {
        // The start is clamped to Count minus max, so a long enough list yields exactly max items;
        // e.g. Count 10 and max 4 give a start from 0 to 6. If max is at least Count, the start is
        // 0 and the whole list is returned.
        var start = 
            Math.Max(
                0, 
                Math.Min(
                    Random.Shared.Next(list.Count), 
                    list.Count - maxNumberOfItems));

        return list
            .Skip(start)
            .Take(maxNumberOfItems)
            .ToList(); 
    }
}
