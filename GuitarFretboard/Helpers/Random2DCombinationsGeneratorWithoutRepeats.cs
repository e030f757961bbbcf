namespace GuitarFretboard.Helpers;

/// <summary>
/// Hands out every index pair (a, b) with a &lt; countA and b &lt; countB once, in random order,
/// until Reset.
/// </summary>
public class Random2DCombinationsGeneratorWithoutRepeats
{
    private readonly (int, int)[] _combinations;
    private int _index;

    public Random2DCombinationsGeneratorWithoutRepeats(int countA, int countB)
    {
        _combinations = Enumerable.Range(0, countA)
            .SelectMany(a => Enumerable.Range(0, countB).Select(b => (a, b)))
            .ToArray();
        Reset();
    }

    public bool AllRetrieved => _index >= _combinations.Length;

    public (int, int) GetNext() => _combinations[_index++];

    public void Reset()
    {
        Random.Shared.Shuffle(_combinations);
        _index = 0;
    }
}
