/*
 * Declares the seed data set: for each of scales, tunings, scale palettes, fretboard palettes and
 * fretboard patterns, a Version property beside the items of that kind, plus a generator building
 * seed code text from pattern menu items and system names.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    internal interface ISeedDataService
    {
        Version LastScalesSeedChangeVersion { get; }

        IEnumerable<ScaleCategory> ScaleCategories { get; }

        Version LastTuningsSeedChangeVersion { get; }

        IEnumerable<TuningCategory> TuningCategories { get; }

        Version LastScalePalettesSeedChangeVersion { get; }

        IEnumerable<ScalePalette> ScalePalettes { get; }

        Version LastFretboardPalettesSeedChangeVersion { get; }

        IEnumerable<FretboardPalette> FretboardPalettes { get; }

        Version LastFretboardPatternsSeedChangeVersion { get; }

        IEnumerable<FretboardPatternGroupToSeed> FretboardPatternGroups { get; }

        string GenerateSeedCode(IEnumerable<PatternMenuItem> items, string tuningSystemName, string scaleSystemName);
    }
}
