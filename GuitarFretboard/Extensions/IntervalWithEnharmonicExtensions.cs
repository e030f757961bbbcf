/*
 * Converts intervals between accidental-plus-number text (such as b3 or #11), a space-separated
 * list of that text, and a semitone offset within the octave. It also finds the other spellings of
 * the same pitch. Serialize writes the same shape the parser reads, and a table built at load time
 * groups spellings by offset for GetEnharmonicEquivalents.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions;

internal static class IntervalWithEnharmonicExtensions
{
    /// <summary>
    /// Twelve space-separated groups, one per offset 0 to 11, each holding the spellings that share
    /// that offset; a group's position must match ToOffset's result because
    /// GetEnharmonicEquivalents indexes the list with it.
    /// </summary>
    private static List<List<IntervalWithEnharmonic>> _intervalOptions = "1 b2|#1|b9 2|bb3|9 b3|#2|#9 3|b4|b11 4|#3|11 b5|#4|#11 5 b6|#5|b13 6|bb7|13 b7|#6|#13 7"
        .Split(' ')
        .Select(x => x.Split('|').Select(a => a.ToIntervalWithEnharmonic()).ToList())
        .ToList();

    public static IntervalWithEnharmonic ToIntervalWithEnharmonic(this string str)
    {
        // A leading digit means there is no accidental, so the whole string is the number and
        // Enharmonic keeps its default; the string must be non-empty or indexing it throws.
        if (char.IsDigit(str[0]))
        {
            var degree = int.Parse(str);

            return new IntervalWithEnharmonic { Interval = degree.ToPureInterval() };
        }

        // '0' is left out so the split lands on the first nonzero digit, e.g. b13 splits into b
        // and 13.
        var indexOfNumber = str.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9' });

        var enharmonicStr = str[..indexOfNumber];

        var number = int.Parse(str[indexOfNumber..]);

        return new IntervalWithEnharmonic
        {
            Interval = number.ToPureInterval(),
            Enharmonic = enharmonicStr.StrToEnharmonic()
        };
    }

    public static string Serialize(this IntervalWithEnharmonic intervalWithEnharmonic)
    {
        return $"{intervalWithEnharmonic.Enharmonic.EnharmonicToStr()}{intervalWithEnharmonic.Interval.GetNumber()}";
    }

    public static string Serialize(this IEnumerable<IntervalWithEnharmonic> intervalsWithEnharmonic)
    {
        return string.Join(" ", intervalsWithEnharmonic.Select(x => x.Serialize()));
    }

    public static List<IntervalWithEnharmonic> DeserializeIntervalsWithEnharmonics(this string str)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            return new();
        }

        return str.Split(" ").Select(x => x.ToIntervalWithEnharmonic()).ToList();
    }

    public static IntervalOffset ToOffset(this IntervalWithEnharmonic interval)
    {
        return (IntervalOffset)(interval.Interval.GetSemitonesFromRootInsideOctave() + interval.Enharmonic).MathModulo(12);
    }

    public static IntervalWithEnharmonic ToIntervalWithEnharmonic(this IntervalOffset interval)
    {
        return new IntervalWithEnharmonic
        {
            Interval = interval.ToPureInterval(),
            Enharmonic = interval.ToEnharmonic(),
        };
    }

    public static IEnumerable<IntervalWithEnharmonic> GetEnharmonicEquivalents(this IntervalWithEnharmonic interval)
    {
        // Returns the other spellings in the group at this interval's offset, leaving out the one
        // equal in both Interval and Enharmonic; an interval whose group has a single entry gets
        // an empty list.
        return _intervalOptions[(int)interval.ToOffset()]
            .Where(x => x.Interval != interval.Interval || x.Enharmonic != interval.Enharmonic)
            .ToList(); 
    }
}
