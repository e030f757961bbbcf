namespace GuitarFretboard.Helpers;

/// <summary>
/// Picks objects at random, each with a chance proportional to its weight. The weights need not
/// add up to 1.
/// </summary>
public class RandomObjectGeneratorBasedOnProbability<T>
{
    private IList<T> _objects;
    private IList<double> _probabilities;
    private double _total;

    public void Initialize(IList<T> objects, IList<double> probabilities)
    {
        _objects = objects;
        _probabilities = probabilities;
        _total = probabilities.Sum();
    }

    public T GetRandom()
    {
        var value = Random.Shared.NextDouble() * _total;

        for (var i = 0; i < _objects.Count; i++)
        {
            value -= _probabilities[i];
            if (value < 0)
                return _objects[i];
        }

        // Only reached through rounding at the top end.
        return _objects[^1];
    }
}
