/*
 * Supplies the built-in fretboard colour schemes that the seed data service exposes through
 * ISeedDataService. Each of the nine palettes is marked as a system palette and fills the same set
 * of colour slots: the page background, the fretboard, fret numbers, side and fret dots, the nut,
 * per-string colours, frets, fret markers, text and its background, the bar and the muted-string
 * indicator. The first three entries leave IsPro unset, and the other six set it to true. String
 * colours are built by passing one colour and AppConstants.MaxNumberOfStrings to the Repeat
 * extension, so the string count comes from that constant and not from any palette.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

partial class SeedDataService : ISeedDataService
{
    /// <summary>
    /// Because the property is expression-bodied, every read builds a new array and new
    /// FretboardPalette objects. Changes made to palettes from one read are not seen in a later
    /// read, and two reads never return the same references. Entries keep the order they are
    /// declared in. Across all nine entries, TextBackgroundColor equals FretboardColor, BarColor is
    /// the same blue and MutedStringIndicatorColor is red. A palette added here that follows this
    /// pattern needs those three values set the same way.
    /// </summary>
    public IEnumerable<FretboardPalette> FretboardPalettes => new[]
    {
        new FretboardPalette
        {
            // An eight-digit hex string is read with alpha first. The "#4CFFFFFF" strings in
            // GREEN, PINK and GREY are therefore white with alpha 0x4C = 76, and 76 / 255 is about
            // 0.298, close to the WithAlpha(0.3f) white strings of the first three palettes.
            // Likewise "#A2D5D5D5" in WHITE gives light grey with alpha 162 / 255, about 0.64.
            // DARK WOOD and BROWN share the fretboard colour #613E10 but differ in their strings:
            // translucent white here, and solid #7A4E14 in BROWN. WHITE is the only palette whose
            // fret markers use half-transparent black instead of white.
            SystemName = "DARK WOOD",
            IsSystem = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#613E10"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Colors.White,
            NutColor = Color.FromArgb("#865616"),
            StringColors = Colors.White.WithAlpha(0.3f).Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#865616"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Color.FromArgb("#613E10"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "LIGHT WOOD",
            IsSystem = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#F0B900"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Colors.White,
            NutColor = Colors.White,
            StringColors = Colors.White.WithAlpha(0.3f).Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#E7E7E8"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.Black,
            TextBackgroundColor = Color.FromArgb("#F0B900"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "LIGHT BLUE",
            IsSystem = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#6ECAED"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Color.FromArgb("#9FDCF3"),
            NutColor = Color.FromArgb("#34B5E6"),
            StringColors = Colors.White.WithAlpha(0.3f).Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#34B5E6"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Color.FromArgb("#6ECAED"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "BLACK",
            IsSystem = true,
            IsPro = true,
            BackgroundColor = Colors.Black,
            FretboardColor = Colors.Black,
            FretNumberColor = Colors.White,
            SideDotColor = Colors.White,
            FretDotColor = Colors.White,
            NutColor = Color.FromArgb("#696969"),
            StringColors = Color.FromArgb("#303030").Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#414141"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Colors.Black,
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "GREEN",
            IsSystem = true,
            IsPro = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#00A956"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Color.FromArgb("#00C765"),
            NutColor = Color.FromArgb("#019643"),
            StringColors = Color.FromArgb("#4CFFFFFF").Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#019643"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Color.FromArgb("#00A956"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "PINK",
            IsSystem = true,
            IsPro = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#CF66AD"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Color.FromArgb("#FF7DD5"),
            NutColor = Color.FromArgb("#B55996"),
            StringColors = Color.FromArgb("#4CFFFFFF").Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#B55996"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Color.FromArgb("#CF66AD"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "GREY",
            IsSystem = true,
            IsPro = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#C2C2C2"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Color.FromArgb("#F4F4F4"),
            NutColor = Color.FromArgb("#A0A0A0"),
            StringColors = Color.FromArgb("#4CFFFFFF").Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#A0A0A0"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Color.FromArgb("#C2C2C2"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "BROWN",
            IsSystem = true,
            IsPro = true,
            BackgroundColor = Colors.White,
            FretboardColor = Color.FromArgb("#613E10"),
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Colors.White,
            NutColor = Color.FromArgb("#865615"),
            StringColors = Color.FromArgb("#7A4E14").Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#865616"),
            FretMarkerColor = Colors.White.WithAlpha(0.5f),
            TextColor = Colors.White,
            TextBackgroundColor = Color.FromArgb("#613E10"),
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
        new FretboardPalette
        {
            SystemName = "WHITE",
            IsSystem = true,
            IsPro = true,
            BackgroundColor = Colors.White,
            FretboardColor = Colors.White,
            FretNumberColor = Colors.Black,
            SideDotColor = Colors.Black,
            FretDotColor = Color.FromArgb("#C1C1C1"),
            NutColor = Color.FromArgb("#8D8D8D"),
             StringColors = Color.FromArgb("#A2D5D5D5").Repeat(AppConstants.MaxNumberOfStrings),
            FretColor = Color.FromArgb("#8D8D8D"),
            FretMarkerColor = Colors.Black.WithAlpha(0.5f),
            TextColor = Color.FromArgb("#8A8A8A"),
            TextBackgroundColor = Colors.White,
            BarColor = Color.FromArgb("#2058A3"), // BLUE
            MutedStringIndicatorColor = Colors.Red,
        },
    };
}
