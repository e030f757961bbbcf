namespace GuitarFretboard.Extensions;

static class IEnumerableExtensions
{
    /// <summary>
    /// Calls factory with 0 to count - 1 and returns the results in that order.
    /// </summary>
    public static List<T> CreateMany<T>(Func<int, T> factory, int count)
    {
        var list = new List<T>(count);
        for (var i = 0; i < count; i++)
            list.Add(factory(i));

        return list;
    }

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
            action(item);
    }

    public static List<T> Repeat<T>(this T item, int count) => CreateMany(_ => item, count);
}
