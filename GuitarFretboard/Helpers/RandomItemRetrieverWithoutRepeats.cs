namespace GuitarFretboard.Helpers;

/// <summary>
/// Hands out every item once before any repeats, then starts a new pass. Built either from items
/// (in random order, or in the given order without shuffle) or from child retrievers: then each
/// round takes one item from every child that still has items in this pass, in random order, so
/// picks spread evenly over the children.
/// </summary>
public class RandomItemRetrieverWithoutRepeats<T>
{
    private readonly IList<T> _items;
    private readonly bool _shuffle;
    private readonly IList<RandomItemRetrieverWithoutRepeats<T>> _children;
    private readonly Queue<T> _pass = new();

    public RandomItemRetrieverWithoutRepeats(IList<T> items, bool shuffle)
    {
        _items = items;
        _shuffle = shuffle;
    }

    public RandomItemRetrieverWithoutRepeats(IList<RandomItemRetrieverWithoutRepeats<T>> children)
    {
        _children = children;
    }

    private int Count => _items?.Count ?? _children.Sum(x => x.Count);

    public T GetNextItem()
    {
        if (_pass.Count == 0)
            FillPass();

        return _pass.Dequeue();
    }

    private void FillPass()
    {
        if (_items != null)
        {
            var items = _items.ToArray();
            if (_shuffle)
                Random.Shared.Shuffle(items);

            foreach (var item in items)
                _pass.Enqueue(item);

            return;
        }

        var left = _children.Select(x => x.Count).ToArray();
        while (left.Any(x => x > 0))
        {
            var round = Enumerable.Range(0, left.Length).Where(i => left[i] > 0).ToArray();
            Random.Shared.Shuffle(round);

            foreach (var i in round)
            {
                _pass.Enqueue(_children[i].GetNextItem());
                left[i]--;
            }
        }
    }
}
