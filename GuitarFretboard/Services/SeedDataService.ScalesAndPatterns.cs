/*
 * Supplies the built-in scale categories and fretboard pattern groups as properties of
 * SeedDataService. Each scale comes from ToScale, which parses the interval text into intervals
 * with enharmonics and keeps a display name, an upper-case SystemName and a pro flag. The pattern
 * group refers to a tuning and a scale by their system names, not by database ids, so those system
 * names have to match across the seed data.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

/// <summary>
/// Built-in scale categories and pattern groups. Each scale is its intervals, space-separated, in
/// the form IntervalWithEnharmonicExtensions reads ("1 2 b3 4 5 b6 b7"). Pattern locations are
/// "fret,string" pairs, string 0 being the highest.
/// </summary>
partial class SeedDataService
{
    /// <summary>
    /// An expression-bodied property: every read builds new arrays, lists and ScaleInfo objects and
    /// parses every interval string again, so a caller that changes what it receives does not
    /// affect later reads.
    /// </summary>
    public IEnumerable<ScaleCategory> ScaleCategories =>
        new[]
        {
            new ScaleCategory
            {
                // SystemName is the fixed lookup text; SelectDefaultsIfNeeded in the fretboard
                // view model fetches the scale whose system name is "IONIAN", so changing a
                // SystemName here breaks any lookup that uses the old text.
                Name = "Major modes",
                SystemName = "MAJOR MODES",
                IsSystem = true,
                Scales = new List<ScaleInfo>
                {
                    ToScale("1 2 3 4 5 6 7", "Ionian (Major)", "IONIAN"),
                    ToScale("1 2 b3 4 5 6 b7", "Dorian", "DORIAN"),
                    ToScale("1 b2 b3 4 5 b6 b7", "Phrygian", "PHRYGIAN MODE"),
                    ToScale("1 2 3 #4 5 6 7", "Lydian", "LYDIAN MODE"),
                    ToScale("1 2 3 4 5 6 b7", "Mixolydian", "MIXOLYDIAN"),
                    ToScale("1 2 b3 4 5 b6 b7", "Aeolian (Natural Minor)", "AEOLIAN"),
                    ToScale("1 b2 b3 4 b5 b6 b7", "Locrian", "LOCRIAN"),
                }
            },
            new ScaleCategory
            {
                Name = "Miscellaneous",
                SystemName = "MISCELLANEOUS",
                IsSystem = true,
                Scales = new List<ScaleInfo>
                {
                    ToScale("1 2 3 5 6", "Major Pentatonic", "MAJOR PENTATONIC"),
                    ToScale("1 b3 4 5 b7", "Minor Pentatonic", "MINOR PENTATONIC"),
                    ToScale("1 b3 4 b5 5 b7", "Blues", "BLUES"),
                    ToScale("1 2 b3 4 5 b6 7", "Harmonic Minor", "HARMONIC MINOR", isPro: true),
                    ToScale("1 2 b3 4 5 6 7", "Melodic Minor", "MELODIC MINOR", isPro: true),
                }
            },
            new ScaleCategory
            {
                Name = "Triads",
                SystemName = "TRIADS",
                IsSystem = true,
                Scales = new List<ScaleInfo>
                {
                    ToScale("1 3 5", "Major", "MAJOR"),
                    ToScale("1 b3 5", "Minor", "MINOR"),
                    ToScale("1 b3 b5", "Diminished", "DIMINISHED"),
                    ToScale("1 3 #5", "Augmented", "AUGMENTED"),
                    ToScale("1 2 5", "Sus2", "SUS2"),
                    ToScale("1 4 5", "Sus4", "SUS4"),
                }
            },
            new ScaleCategory
            {
                Name = "7th chords",
                SystemName = "7TH CHORDS",
                IsSystem = true,
                Scales = new List<ScaleInfo>
                {
                    ToScale("1 3 5 7", "Major 7th", "MAJOR 7TH"),
                    ToScale("1 3 5 b7", "Dominant 7th", "DOMINANT 7TH"),
                    ToScale("1 b3 5 b7", "Minor 7th", "MINOR 7TH"),
                    ToScale("1 b3 b5 b7", "Half Diminished", "HALF DIMINISHED", isPro: true),
                }
            },
        };

    /// <summary>
    /// The first two arguments are "E STANDARD" and "IONIAN", the same system names
    /// SelectDefaultsIfNeeded looks up for the default tuning and scale; the last two are the
    /// group's display and system names.
    /// </summary>
    public IEnumerable<FretboardPatternGroupToSeed> FretboardPatternGroups =>
        new[]
        {
            new FretboardPatternGroupToSeed("E STANDARD", "IONIAN", "Positions", "POSITIONS")
            {
                // Semicolons separate the pairs: 17 locations on frets 7 to 10, three on each
                // string except string 1, which has two (frets 8 and 10).
                PatternsToSeed =
                [
                    "7,5;8,5;10,5;7,4;8,4;10,4;7,3;9,3;10,3;7,2;9,2;10,2;8,1;10,1;7,0;8,0;10,0".ToFretboardPattern("Position 7", "POSITION 7", NoteOffset.C, false, false, false),
                ]
            },
        };

    /// <summary>
    /// Only Harmonic Minor, Melodic Minor and Half Diminished pass isPro: true; every other scale
    /// gets the default false. The interval text is parsed here, while the category arrays are
    /// being built.
    /// </summary>
    private static ScaleInfo ToScale(string intervals, string name, string systemName, bool isPro = false)
        => new()
        {
            Name = name,
            SystemName = systemName,
            Intervals = intervals.DeserializeIntervalsWithEnharmonics(),
            IsPro = isPro
        };
}
