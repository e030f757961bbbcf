/*
 * Supplies the built-in seed data for tuning categories and scale color palettes, as two
 * expression-bodied properties of this partial class. Each read of either property runs the whole
 * initializer again, so every caller gets a new array and new objects, and changing one result
 * does not touch later reads. Tunings are built by calling the ToTuning extension on a note string
 * and are grouped into TuningCategory objects. Palettes are built with an object initializer
 * followed by chained With* calls, and the value the chain returns is what goes into the array.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal partial class SeedDataService : ISeedDataService
{
    /// <summary>
    /// Each tuning is a space-separated list of note names with an octave number, such as "E2" or
    /// "F#3". Strings are listed in the order they appear in the text. That order decides which
    /// string each note belongs to, so reordering tokens changes the instrument layout, not just
    /// the display. The number of tokens sets the string count: four for bass and ukulele, six for
    /// guitar, seven for 7-string, and nine to fourteen in the extended-range group. Sharps are
    /// always written with '#' and never as flats; "E Flat tuning", for example, is spelled D#2 G#2
    /// C#3 F#3 A#3 D#4. Entries with isPro: true are Pro tunings. The others within a group
    /// are the ones left unmarked. The group order here, and the tuning order within each group, is
    /// the order the entries are produced in.
    /// </summary>
    public IEnumerable<TuningCategory> TuningCategories =>
        new[]
        {
            new TuningCategory
            {
                // Every category is marked IsSystem and pairs a readable Name with an upper-case
                // SystemName. Initializer order inside a category has no effect, since each member
                // is assigned separately. Only the two bass groups pass Instrument.Bass; the other
                // groups omit the instrument and get whatever ToTuning uses by default. The bass
                // entries also pass a positional true after the instrument, while the other groups
                // set the flag with the named isPro argument. Reordering ToTuning's parameters
                // would therefore change the meaning of those bass lines but not the named calls.
                Name = "Bass 4 strings",
                SystemName = "BASS 4 STRINGS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "E1 A1 D2 G2"
                        .ToTuning("Standard","STANDARD BASS 4 STRINGS", Instrument.Bass),
                    "D1 A1 D2 G2"
                        .ToTuning("Drop D","BASS DROP D", Instrument.Bass, true),
                }
            },
            new TuningCategory
            {
                Name = "Bass 5 strings",
                SystemName = "BASS 5 STRINGS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "B0 E1 A1 D2 G2"
                        .ToTuning("Standard","STANDARD BASS 5 STRINGS", Instrument.Bass),
                    "E1 A1 D2 G2 C3"
                        .ToTuning("Standard alt","STANDARD ALT BASS 5 STRING", Instrument.Bass, true),
                }
            },
            new TuningCategory
            {
                Name = "Ukulele 4 strings",
                SystemName = "UKULELE 4 STRINGS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "G4 C4 E4 A4"
                        .ToTuning("Standard","STANDARD UKULELE 4 STRINGS"),
                    "A4 D4 F#4 B4"
                        .ToTuning("D Standard","UKULELE D STANDARD",
                            isPro: true),
                    "G3 C4 E4 A4"
                        .ToTuning("TENOR C","UKULELE Tenor C",
                            isPro: true),
                    "G3 C4 E4 G4"
                        .ToTuning("OPEN C","UKULELE Open C",
                            isPro: true),
                }
            },
            new TuningCategory
            {
                Name = "Open tunings",
                SystemName = "OPEN TUNINGS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "E2 A2 C#3 E3 A3 E4"
                        .ToTuning("Open A","OPEN A",
                            isPro: true),
                    "E2 A2 C#3 E3 A3 C#4"
                        .ToTuning("Open A Alt","OPEN A ALT",
                            isPro: true),
                    "E2 A2 E3 A3 C#4 E4"
                        .ToTuning("Open A Slide","OPEN A SLIDE",
                            isPro: true),
                    "B1 F#2 B2 F#3 B3 D#4"
                        .ToTuning("Open B","OPEN B",
                            isPro: true),
                    "F#2 B2 D#3 F#3 B3 D#4"
                        .ToTuning("Open B Alt","OPEN B Alt",
                            isPro: true),
                    "C2 G2 C3 G3 C4 E4"
                        .ToTuning("Open C","OPEN C",
                            isPro: true),
                    "D2 A2 D3 F#3 A3 D4"
                        .ToTuning("Open D","OPEN D",
                            isPro: true),
                    "E2 B2 E3 G#3 B3 E4"
                        .ToTuning("Open E","OPEN E",
                            isPro: true),
                    "F2 A2 C3 F3 C4 F4"
                        .ToTuning("Open F","OPEN F",
                            isPro: true),
                    "C2 F2 C3 F3 A3 F4"
                        .ToTuning("Open F Alt","OPEN F ALT",
                            isPro: true),
                    "D2 G2 D3 G3 B3 D4"
                        .ToTuning("Open G","OPEN G",
                            isPro: true),
                    "G2 B2 D3 G3 B3 D4"
                        .ToTuning("Open G","OPEN G Alt",
                            isPro: true),
                    "E2 A2 E3 A3 C4 E4"
                        .ToTuning("Cross-note A","CROSS-NOTE A",
                            isPro: true),
                    "E2 A2 C3 E3 A3 E4"
                        .ToTuning("Cross-note A Alt","CROSS-NOTE A Alt",
                            isPro: true),
                    "C2 G2 C3 G3 C4 D#4"
                        .ToTuning("Cross-note C","CROSS-NOTE C",
                            isPro: true),
                    "D2 A2 D3 F3 A3 D4"
                        .ToTuning("Cross-note D","CROSS-NOTE D",
                            isPro: true),
                    "E2 B2 E3 G3 B3 E4"
                        .ToTuning("Cross-note E","CROSS-NOTE E",
                            isPro: true),
                    "F2 C3 F3 G#3 C4 F4"
                        .ToTuning("Cross-note F","CROSS-NOTE F",
                            isPro: true),
                    "F2 G#2 C3 F3 C4 F4"
                        .ToTuning("Cross-note F Alt","CROSS-NOTE F Alt",
                            isPro: true),
                    "D2 G2 D3 G3 A#3 D4"
                        .ToTuning("Cross-note G","CROSS-NOTE G",
                            isPro: true),
                }
            },
            new TuningCategory
            {
                IsSystem = true,
                Name = "Guitar 6 strings",
                SystemName = "GUITAR 6 STRINGS",
                Tunings = new List<Tuning>
                {
                    "E2 A2 D3 G3 B3 E4"
                        .ToTuning("E Standard","E STANDARD"),
                    "D#2 G#2 C#3 F#3 A#3 D#4"
                        .ToTuning("E Flat tuning","E FLAT"),
                    "D2 G2 C3 F3 A3 D4"
                        .ToTuning("D Standard","D STANDARD"),
                    "C#2 F#2 B2 E3 G#3 C#4"
                        .ToTuning("1 1/2 down","1 1/2 DOWN"),
                    "C2 F2 A#2 D#3 G3 C4"
                        .ToTuning("C Standard","C STANDARD",
                            isPro: true),
                    "C2 A2 C3 G3 C4 E4"
                        .ToTuning("C6 modal","C6 MODAL",
                            isPro: true),
                    "D2 A2 D3 G3 A3 D4"
                        .ToTuning("DADGAD","DADGAD",
                            isPro: true),
                    "D2 A2 D3 D3 A3 D4"
                        .ToTuning("DADDAD","DADDAD",
                            isPro: true),
                }
            },
            new TuningCategory
            {
                Name = "Drop tunings",
                SystemName = "DROP TUNINGS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "D2 A2 D3 G3 B3 E4"
                        .ToTuning("Drop D","DROP D"),
                    "D2 A2 D3 G3 B3 D4"
                        .ToTuning("Double Drop D","DOUBLE DROP D"),
                    "C2 G2 C3 F3 A3 D4"
                        .ToTuning("Drop C","DROP C",
                            isPro: true),
                    "B1 F#2 B2 E3 G#3 C#4"
                        .ToTuning("Drop B","DROP B",
                            isPro: true),
                    "A1 E2 A2 D3 F#3 B3"
                        .ToTuning("Drop A","DROP A",
                            isPro: true),
                    "G1 D2 G2 C3 E3 A3"
                        .ToTuning("Drop G","DROP G",
                            isPro: true),
                    "F1 C2 F2 A#2 D3 G3"
                        .ToTuning("Drop F","DROP F",
                            isPro: true),
                    "E1 B1 E2 A2 C#3 F#3"
                        .ToTuning("Drop E","DROP E",
                            isPro: true),
                }
            },
            new TuningCategory
            {
                IsSystem = true,
                Name = "Guitar 7 strings",
                SystemName = "GUITAR 7 STRINGS",
                Tunings = new List<Tuning>
                {
                    "B1 E2 A2 D3 G3 B3 E4"
                        .ToTuning("B Standard","B STANDARD"),
                    "A#1 D#2 G#2 C#3 F#3 A#3 D#4"
                        .ToTuning("B Flat tuning","B FLAT 7 STRING"),
                    "A1 D2 G2 C3 F3 A3 D4"
                        .ToTuning("A Standard","A STANDARD 7 STRING",
                            isPro: true),
                    "A1 E2 A2 D3 G3 B3 E4"
                        .ToTuning("Drop A","DROP A 7 STRING",
                            isPro: true),
                    "G1 C2 F2 A#2 D#3 G3 C4"
                        .ToTuning("G Standard","G STANDARD 7 STRING",
                            isPro: true),
                    "G1 D2 G2 C3 F3 A3 D4"
                        .ToTuning("Drop G","DROP G 7 STRING",
                            isPro: true),
                    "C2 E2 A2 D3 G3 B3 E4"
                        .ToTuning("Standard Choro","STANDARD CHORO",
                            isPro: true),
                }
            },
            new TuningCategory
            {
                Name = "Regular tunings",
                SystemName = "REGULAR TUNINGS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "C2 D#2 F#2 A2 C3 D#3"
                        .ToTuning("Minor thirds","MINOR THIRDS",
                            isPro: true),
                    "E2 G#2 C3 E3 G#3 C4"
                        .ToTuning("Major thirds","MAJOR THIRDS",
                            isPro: true),
                    "E2 A2 D3 G3 C4 F4"
                        .ToTuning("Fourths","FOURTHS"),
                    "C2 F#2 C3 F#3 C4 F#4"
                        .ToTuning("Augmented fourths","AUGMENTED FOURTHS",
                            isPro: true),
                    "C2 G2 D3 A3 E4 B4"
                        .ToTuning("Fifths","FIFTHS",
                            isPro: true),
                }
            },
            new TuningCategory
            {
                Name = "X strings instruments",
                SystemName = "X STRINGS INSTRUMENTS",
                IsSystem = true,
                Tunings = new List<Tuning>
                {
                    "C#1 F#1 B1 E2 A2 D3 G3 B3 E4"
                        .ToTuning("9 strings standard","9 STRINGS STANDARD"),
                    "F#1 B1 E2 A2 D3 G3 B3 E4 A4"
                        .ToTuning("9 strings high A","9 STRINGS HIGH A"),
                    "F#2 G#2 A#2 C2 E2 A2 D3 G3 B3 E4"
                        .ToTuning("10 strings Yepes tuning", "10 STRINGS YEPES TUNING"),
                    "B2 D3 E3 F#3 G#3 B3 E4 G#4 D#4 F#4"
                        .ToTuning("10 strings E9 Tuning", "10 STRINGS E9 TUNIGS"),
                    "C2 F2 A2 C3 E3 G3 A3 C4 E4 D4"
                        .ToTuning("10 strings C6 Tuning", "10 STRINGS C6 TUNING"),
                    "A#1 C2 D2 D#2 F2 G2 C3 F3 A#3 D4 G4"
                        .ToTuning("11 strings Alto (G. Bolin)", "11 STRINGS ALTO (G. BOLIN)"),
                    "B0 E1 G#1 B1 E2 F#2 G#2 B2 E3 G#3 D#4 F#4"
                        .ToTuning("12 strings Universal E9/B6", "12 STRINGS UNIVERSAL E9/B6"),
                    "E2 G#2 B2 D3 E3 F#3 G#3 B3 E4 G#4 D#4 F#4"
                        .ToTuning("12 strings Extended E9", "12 STRINGS EXTENDED E9"),
                    "A1 B1 C2 D2 E2 F2 G2 A2 D3 F3 A3 D4 F4"
                        .ToTuning("13 strings Alto (G Bolin)", "13 STRINGS ALTO (G BOLIN)"),
                    "E0 B0 E1 G#1 B1 E2 F#2 G#2 B2 E3 G#3 D#4 F#4 G#4"
                        .ToTuning("14 strings Universal E9/E6", "14 STRINGS UNIVERSAL E9/B6"),
                }
            },
        };

    /// <summary>
    /// Palettes come in two shapes. RAINBOW sets every interval color one by one. Every other
    /// palette starts from one base color through WithColor, then sets its text color with
    /// WithTextColor. It may then add a root, major-triad or minor-triad override, and in every
    /// chain these overrides come after WithColor and WithTextColor. GREEN, RED, ORANGE and PURPLE
    /// WITH ROOT set only a root color. BLUE WITH ROOT, DARK WITH LIGHT ROOT and LIGHT WITH
    /// DARKROOT also set a root text color. Only the PURPLE palettes and the four triad palettes
    /// set IsPro. No palette here sets a Name, only SystemName.
    /// </summary>
    public IEnumerable<ScalePalette> ScalePalettes => new[]
    {
        new ScalePalette
            {
                // The twelve color properties run from unison through flat second, second, flat
                // third, third, perfect fourth, tritone, perfect fifth, flat sixth, sixth and flat
                // seventh to seventh. That gives one color for each semitone of the octave, each
                // taken from a six-digit hex string through Color.FromArgb. A single WithTextColor
                // call is applied to the finished object and sets its text color to black. The
                // call can follow the initializer's closing brace without parentheses, because
                // member access binds to the whole creation expression.
                SystemName = "RAINBOW",
                IsSystem = true,
                UnisonColor = Color.FromArgb("#F7E49A"),
                FlatSecondColor = Color.FromArgb("#FECE79"),
                SecondColor = Color.FromArgb("#F8A656"),
                FlatThirdColor = Color.FromArgb("#F48170"),
                ThirdColor = Color.FromArgb("#F38193"),
                PerfectFourthColor = Color.FromArgb("#F391BC"),
                TritoneColor = Color.FromArgb("#E4B7D5"),
                PerfectFifthColor = Color.FromArgb("#8B8BC3"),
                FlatSixthColor = Color.FromArgb("#94CAE3"),
                SixthColor = Color.FromArgb("#A0D9D9"),
                FlatSeventhColor = Color.FromArgb("#97D1A9"),
                SeventhColor = Color.FromArgb("#CAE089")
            }
            .WithTextColor(Colors.Black),
        new ScalePalette
                {
                    SystemName = "GREEN",
                    IsSystem = true
                }.WithColor(Color.FromArgb("#00A42F"))
                .WithTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "GREEN WITH ROOT",
                    IsSystem = true,
                }.WithColor(Color.FromArgb("#00A42F"))
                .WithTextColor(Colors.White)
                .WithRootColor(Color.FromArgb("#FE685B")),
        new ScalePalette
                {
                    SystemName = "RED",
                    IsSystem = true,
                }.WithColor(Color.FromArgb("#FE685B"))
                .WithTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "RED WITH ROOT",
                    IsSystem = true,
                }.WithColor(Color.FromArgb("#FE685B"))
                .WithTextColor(Colors.White)
                .WithRootColor(Color.FromArgb("#00A42F")),
        new ScalePalette
                {
                    SystemName = "BLUE",
                    IsSystem = true
                }.WithColor(Color.FromArgb("#94E4FC"))
                .WithTextColor(Colors.Black),
        new ScalePalette
                {
                    SystemName = "BLUE WITH ROOT",
                    IsSystem = true
                }.WithColor(Color.FromArgb("#94E4FC"))
                .WithTextColor(Colors.Black)
                .WithRootColor(Color.FromArgb("#00A42F"))
                .WithRootTextColor(Colors.White)
                ,
        new ScalePalette
                {
                    SystemName = "ORANGE",
                    IsSystem = true
                }.WithColor(Color.FromArgb("#FF9D00"))
                .WithTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "ORANGE WITH ROOT",
                    IsSystem = true
                }.WithColor(Color.FromArgb("#FF9D00"))
                .WithTextColor(Colors.White)
                .WithRootColor(Color.FromArgb("#F86B00")),
        new ScalePalette
                {
                    SystemName = "PURPLE",
                    IsSystem = true,
                    IsPro = true
                }.WithColor(Color.FromArgb("#9235FF"))
                .WithTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "PURPLE WITH ROOT",
                    IsSystem = true,
                    IsPro = true
                }.WithColor(Color.FromArgb("#9235FF"))
                .WithTextColor(Colors.White)
                .WithRootColor(Color.FromArgb("#00CC09")),
        new ScalePalette
                {
                    SystemName = "DARK",
                    IsSystem = true
                }.WithColor(Colors.Black)
                .WithTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "DARK WITH LIGHT ROOT",
                    IsSystem = true
                }.WithColor(Colors.Black)
                .WithTextColor(Colors.White)
                .WithRootColor(Colors.White)
                .WithRootTextColor(Colors.Black),
        new ScalePalette
                {
                    SystemName = "DARK WITH LIGHT MAJOR TRIAD",
                    IsSystem = true,
                    IsPro = true
                }.WithColor(Colors.Black)
                .WithTextColor(Colors.White)
                .WithMajorTriadColor(Colors.White)
                .WithMajorTriadTextColor(Colors.Black),
        new ScalePalette
                {
                    SystemName = "DARK WITH LIGHT MINOR TRIAD",
                    IsSystem = true,
                    IsPro = true
                }.WithColor(Colors.Black)
                .WithTextColor(Colors.White)
                .WithMinorTriadColor(Colors.White)
                .WithMinorTriadTextColor(Colors.Black),
        new ScalePalette
                {
                    SystemName = "LIGHT",
                    IsSystem = true,
                }.WithColor(Colors.White)
                .WithTextColor(Colors.Black),
        new ScalePalette
                {
                    SystemName = "LIGHT WITH DARKROOT",
                    IsSystem = true,
                }.WithColor(Colors.White)
                .WithTextColor(Colors.Black)
                .WithRootColor(Colors.Black)
                .WithRootTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "LIGHT WITH DARK MAJOR TRIAD",
                    IsSystem = true,
                    IsPro = true
                }.WithColor(Colors.White)
                .WithTextColor(Colors.Black)
                .WithMajorTriadColor(Colors.Black)
                .WithMajorTriadTextColor(Colors.White),
        new ScalePalette
                {
                    SystemName = "LIGHT WITH DARK MINOR TRIAD",
                    IsSystem = true,
                    IsPro = true
                }.WithColor(Colors.White)
                .WithTextColor(Colors.Black)
                .WithMinorTriadColor(Colors.Black)
                .WithMinorTriadTextColor(Colors.White),
    };
}
