/*
 * Turns an interval with an enharmonic offset into display text in one of six naming styles chosen
 * by an IntervalsType value. GetNameForInterval is the public entry point and dispatches to one
 * private formatter per style. The English, Symbols and two solfege formatters are nested switches
 * over the pure interval and then its enharmonic, and throw NotSupportedException for any pair not
 * listed. The Numbers and Semitones formatters build their text from helper extensions without
 * checking the enharmonic range. No state is kept between calls.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions;

internal static class IntervalsTypeExtensions
{
    /// <summary>
    /// Picks the formatter for the requested style; an IntervalsType value outside the six handled
    /// ones throws NotSupportedException rather than falling back to a default. Exceptions from the
    /// chosen formatter, such as one for an unsupported enharmonic, reach the caller unchanged.
    /// </summary>
    public static string GetNameForInterval(this IntervalsType notesType, IntervalWithEnharmonic interval)
    {
        return notesType switch
        {
            IntervalsType.Numbers => GetNumbersIntervalName(interval),
            IntervalsType.English => GetEnglishIntervalName(interval),
            IntervalsType.SolfegeMovableDo => GetSolfegeMovableDoIntervalName(interval),
            IntervalsType.SolfegeMovableLa => GetSolfegeMovableLaIntervalName(interval),
            IntervalsType.Symbols => GetSymbolsIntervalName(interval),
            IntervalsType.Semitones => GetSemitonesIntervalName(interval),
            _ => throw new NotSupportedException("No such note type"),
        };
    }

    /// <summary>
    /// Builds a quality letter followed by the interval number: M for major, m for minor, P for
    /// perfect, d for diminished, A for augmented. Accepted enharmonics differ per interval: Unison
    /// takes 0 and +1, Seventh takes 0, -1 and -2 but not +1, Third takes -2 through +1, and every
    /// other listed interval takes -1, 0 and +1. For example, Third with -1 yields "m" and Forth
    /// with 0 yields "P", each followed by the number text.
    /// </summary>
    private static string GetEnglishIntervalName(IntervalWithEnharmonic interval)
    {
        var enharmonic = interval.Enharmonic;

        // Unison with 0 gets an empty prefix, so the plain unison prints as its number alone.
        // Second, Third, Sixth, Seventh, Ninth and Thirteenth treat 0 as major, while Forth, Fifth
        // and Eleventh treat 0 as perfect, so the same -1 means minor in the first group and
        // diminished in the second.
        var intervalPrefix = interval.Interval switch
        {
            PureInterval.Unison => enharmonic switch
            {
                0 => string.Empty,
                1 => "A",
                _ => throw new NotSupportedException("Only aug is supported for unison interval"),
            },
            PureInterval.Second => enharmonic switch
            {
                0 => "M",
                -1 => "m",
                1 => "A",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 2nd interval"),
            },
            PureInterval.Third => enharmonic switch
            {
                0 => "M",
                -1 => "m",
                -2 => "d",
                1 => "A",
                _ => throw new NotSupportedException("Only min maj dim and aug is supported for 3rd interval"),
            },
            PureInterval.Forth => enharmonic switch
            {
                0 => "P",
                -1 => "d",
                1 => "A",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 4th interval"),
            },
            PureInterval.Fifth => enharmonic switch
            {
                0 => "P",
                -1 => "d",
                1 => "A",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 5th interval"),
            },
            PureInterval.Sixth => enharmonic switch
            {
                0 => "M",
                -1 => "m",
                1 => "A",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 6th interval"),
            },
            PureInterval.Seventh => enharmonic switch
            {
                0 => "M",
                -1 => "m",
                -2 => "d",
                _ => throw new NotSupportedException("Only min maj and dim is supported for 7th interval"),
            },
            PureInterval.Ninth => enharmonic switch
            {
                0 => "M",
                -1 => "m",
                1 => "A",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 9th interval"),
            },
            PureInterval.Eleventh => enharmonic switch
            {
                0 => "P",
                -1 => "d",
                1 => "A",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 11th interval"),
            },
            PureInterval.Thirteenth => enharmonic switch
            {
                0 => "M",
                -1 => "m",
                1 => "A",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 13th interval"),
            },
            _ => throw new NotSupportedException("This interval is not supported"),
        };

        // The prefix is computed first, so an unsupported pair throws before any number text is
        // built; the result is prefix then number with no separator.
        var intervalNumber = interval.Interval.GetNumber().ToString();

        return intervalPrefix + intervalNumber;
    }

    /// <summary>
    /// Accepts the same pairs and throws in the same cases as the English style, but writes
    /// symbols: Δ for major, - for minor, ° for diminished, + for augmented and an empty string for
    /// perfect. Perfect Forth, Fifth and Eleventh and the plain Unison therefore show only their
    /// number, while a major third shows Δ before its number.
    /// </summary>
    private static string GetSymbolsIntervalName(IntervalWithEnharmonic interval)
    {
        var enharmonic = interval.Enharmonic;

        // Each arm accepts exactly the enharmonic values of the matching arm in
        // GetEnglishIntervalName, so both styles throw for the same intervals.
        var intervalPrefix = interval.Interval switch
        {
            PureInterval.Unison => enharmonic switch
            {
                0 => string.Empty,
                1 => "+",
                _ => throw new NotSupportedException("Only aug is supported for unison interval"),
            },
            PureInterval.Second => enharmonic switch
            {
                0 => "Δ",
                -1 => "-",
                1 => "+",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 2nd interval"),
            },
            PureInterval.Third => enharmonic switch
            {
                0 => "Δ",
                -1 => "-",
                -2 => "°",
                1 => "+",
                _ => throw new NotSupportedException("Only min maj dim and aug is supported for 3rd interval"),
            },
            PureInterval.Forth => enharmonic switch
            {
                0 => "",
                -1 => "°",
                1 => "+",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 4th interval"),
            },
            PureInterval.Fifth => enharmonic switch
            {
                0 => "",
                -1 => "°",
                1 => "+",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 5th interval"),
            },
            PureInterval.Sixth => enharmonic switch
            {
                0 => "Δ",
                -1 => "-",
                1 => "+",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 6th interval"),
            },
            PureInterval.Seventh => enharmonic switch
            {
                0 => "Δ",
                -1 => "-",
                -2 => "°",
                _ => throw new NotSupportedException("Only min maj and dim is supported for 7th interval"),
            },
            PureInterval.Ninth => enharmonic switch
            {
                0 => "Δ",
                -1 => "-",
                1 => "+",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 9th interval"),
            },
            PureInterval.Eleventh => enharmonic switch
            {
                0 => "",
                -1 => "°",
                1 => "+",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 11th interval"),
            },
            PureInterval.Thirteenth => enharmonic switch
            {
                0 => "Δ", 
                -1 => "-",
                1 => "+",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 13th interval"),
            },
            _ => throw new NotSupportedException("This interval is not supported"),
        };
        
        var intervalNumber = interval.Interval.GetNumber().ToString();

        return intervalPrefix + intervalNumber;
    }

    /// <summary>
    /// Writes the enharmonic as sharp or flat text from EnharmonicToSharpFlat, then the interval
    /// number. Unlike the named styles there is no per-interval check here, so which enharmonics
    /// work depends entirely on EnharmonicToSharpFlat.
    /// </summary>
    private static string GetNumbersIntervalName(IntervalWithEnharmonic intervalWithEnharmonic)
    {
        var enharmonic = intervalWithEnharmonic.Enharmonic.EnharmonicToSharpFlat();
        var intervalNumber = intervalWithEnharmonic.Interval.GetNumber().ToString();
        return enharmonic + intervalNumber;
    }

    /// <summary>
    /// Gives chromatic solfege syllables with the root sung as Do: raised forms end in i (Di, Ri,
    /// Fi, Si, Li) and lowered forms in e or a (Ra, Me, Fe, Se, Le, Te). The compound Ninth,
    /// Eleventh and Thirteenth reuse the syllables of the Second, Forth and Sixth exactly, so the
    /// octave is not shown in this style.
    /// </summary>
    private static string GetSolfegeMovableDoIntervalName(IntervalWithEnharmonic intervalWithEnharmonic)
    {
        var enharmonic = intervalWithEnharmonic.Enharmonic;

        // The doubly lowered Third and Seventh return Re and La, the same syllables as the major
        // Second and major Sixth, so two different intervals can share one name here. The accepted
        // enharmonics per interval match the English style, and any other pair throws
        // NotSupportedException.
        return intervalWithEnharmonic.Interval switch
        {
            PureInterval.Unison => enharmonic switch
            {
                0 => "Do",
                1 => "Di",
                _ => throw new NotSupportedException("Only aug is supported for unison interval"),
            },
            PureInterval.Second => enharmonic switch
            {
                0 => "Re",
                -1 => "Ra",
                1 => "Ri",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 2nd interval"),
            },
            PureInterval.Third => enharmonic switch
            {
                0 => "Mi",
                -1 => "Me",
                -2 => "Re",
                1 => "Ma",
                _ => throw new NotSupportedException("Only min maj dim and aug is supported for 3rd interval"),
            },
            PureInterval.Forth => enharmonic switch
            {
                0 => "Fa",
                -1 => "Fe",
                1 => "Fi",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 4th interval"),
            },
            PureInterval.Fifth => enharmonic switch
            {
                0 => "Sol",
                -1 => "Se",
                1 => "Si",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 5th interval"),
            },
            PureInterval.Sixth => enharmonic switch
            {
                0 => "La",
                -1 => "Le",
                1 => "Li",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 6th interval"),
            },
            PureInterval.Seventh => enharmonic switch
            {
                0 => "Ti",
                -1 => "Te",
                -2 => "La",
                _ => throw new NotSupportedException("Only min maj and dim is supported for 7th interval"),
            },
            PureInterval.Ninth => enharmonic switch
            {
                0 => "Re",
                -1 => "Ra",
                1 => "Ri",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 9th interval"),
            },
            PureInterval.Eleventh => enharmonic switch
            {
                0 => "Fa",
                -1 => "Fe",
                1 => "Fi",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 11th interval"),
            },
            PureInterval.Thirteenth => enharmonic switch
            {
                0 => "La",
                -1 => "Le",
                1 => "Li",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 13th interval"),
            },
            _ => throw new NotSupportedException("This interval is not supported"),
        };
    }

    /// <summary>
    /// Gives solfege syllables with the root sung as La, so the unison is La and the perfect fifth
    /// is Mi. As in the Do style, each pair is a fixed lookup, and the Ninth, Eleventh and
    /// Thirteenth reuse the Second, Forth and Sixth syllables. The accepted enharmonics match the
    /// other named styles.
    /// </summary>
    private static string GetSolfegeMovableLaIntervalName(IntervalWithEnharmonic intervalWithEnharmonic)
    {
        var enharmonic = intervalWithEnharmonic.Enharmonic;

        // Some syllables serve more than one pair: Ti names both the major Second and the
        // diminished Third, and Re both the augmented Third and the perfect Forth. A name alone
        // therefore does not identify the interval.
        return intervalWithEnharmonic.Interval switch
        {
            PureInterval.Unison => enharmonic switch
            {
                0 => "La",
                1 => "Li",
                _ => throw new NotSupportedException("Only aug is supported for unison interval"),
            },
            PureInterval.Second => enharmonic switch
            {
                0 => "Ti",
                -1 => "Te",
                1 => "To",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 2nd interval"),
            },
            PureInterval.Third => enharmonic switch
            {
                0 => "Ra",
                -1 => "Do",
                -2 => "Ti",
                1 => "Re",
                _ => throw new NotSupportedException("Only min maj dim and aug is supported for 3rd interval"),
            },
            PureInterval.Forth => enharmonic switch
            {
                0 => "Re",
                -1 => "Ra",
                1 => "Ri",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 4th interval"),
            },
            PureInterval.Fifth => enharmonic switch
            {
                0 => "Mi",
                -1 => "Me",
                1 => "Ma",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 5th interval"),
            },
            PureInterval.Sixth => enharmonic switch
            {
                0 => "Fi",
                -1 => "Fa",
                1 => "Fo",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 6th interval"),
            },
            PureInterval.Seventh => enharmonic switch
            {
                0 => "Si",
                -1 => "Sol",
                -2 => "Se",
                _ => throw new NotSupportedException("Only min maj and dim is supported for 7th interval"),
            },
            PureInterval.Ninth => enharmonic switch
            {
                0 => "Ti",
                -1 => "Te",
                1 => "To",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 9th interval"),
            },
            PureInterval.Eleventh => enharmonic switch
            {
                0 => "Re",
                -1 => "Ra",
                1 => "Ri",
                _ => throw new NotSupportedException("Only perf dim and aug is supported for 11th interval"),
            },
            PureInterval.Thirteenth => enharmonic switch
            {
                0 => "Fi",
                -1 => "Fa",
                1 => "Fo",
                _ => throw new NotSupportedException("Only min maj and aug is supported for 13th interval"),
            },
            _ => throw new NotSupportedException("This interval is not supported"),
        };
    }

    /// <summary>
    /// Returns the interval's size in semitones as a decimal string: GetSemitonesFromRoot of the
    /// pure interval plus the enharmonic. Unlike ToOffset in IntervalWithEnharmonicExtensions,
    /// which starts from the inside-octave count and wraps modulo 12, nothing here is reduced or
    /// wrapped, and no enharmonic range is checked.
    /// </summary>
    private static string GetSemitonesIntervalName(IntervalWithEnharmonic interval)
    {
        return (interval.Interval.GetSemitonesFromRoot() + interval.Enharmonic).ToString();
    }
}
