using GuitarFretboard.Constants;
using GuitarFretboard.Models;
using Database = GuitarFretboard.Models.Database;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Extensions;

static class Mappers
{
    /// <summary>
    /// Builds the model first and derives IntervalOffsets afterwards, because the offsets are
    /// computed from scaleInfo.Intervals, which exists only once the initializer has run. A null or
    /// empty Intervals string gives an empty list, so the offsets come out empty too. The record's
    /// own IntervalOffsets column is never read here.
    /// </summary>
    public static ScaleInfo ToDomain(this Database.Scale scale)
    {
        var scaleInfo = new ScaleInfo
        {
            Id = scale.Id,
            Name = scale.Name,
            Intervals = string.IsNullOrEmpty(scale.Intervals)
                ? new()
                : scale.Intervals.DeserializeIntervalsWithEnharmonics(),
            IsPro = scale.IsPro,
            Order = scale.Order,
            CategoryId = scale.CategoryId,
            SystemName = scale.SystemName
        };

        // Sorting puts the offsets in ascending order whatever order the intervals were stored in:
        // if ToOffset yields 7, 0 and 4, the list becomes 0, 4, 7.
        scaleInfo.IntervalOffsets = scaleInfo.Intervals
            .Select(x => x.ToOffset())
            .OrderBy(x => x)
            .ToList();

        return scaleInfo;
    }

    public static Database.Scale ToDB(this ScaleInfo scale)
        => new()
        {
            Id = scale.Id,
            Name = scale.Name,
            SystemName = scale.SystemName,
            IsPro = scale.IsPro,
            CategoryId = scale.CategoryId,
            Intervals = scale.Intervals.Serialize(),
            IntervalOffsets = scale.Intervals
                .Select(x => x.ToOffset())
                .OrderBy(x => x)
                .Serialize(),
            Order = scale.Order,
            IsIntervalsMigrated = true
        };

    /// <summary>
    /// The scales come from the caller because the database category has no scale list of its own.
    /// </summary>
    public static ScaleCategory ToDomain(this Database.ScaleCategory scaleCategory,
        List<ScaleInfo> scales)
        => new()
        {
            Id = scaleCategory.Id,
            Name = scaleCategory.Name,
            IsSystem = scaleCategory.IsSystem,
            SystemName = scaleCategory.SystemName,
            Scales = scales
        };

    /// <summary>
    /// The Scales list is not written; the record holds only the category's own fields.
    /// </summary>
    public static Database.ScaleCategory ToDB(this ScaleCategory scaleCategory)
        => new()
        {
            Id = scaleCategory.Id,
            Name = scaleCategory.Name,
            IsSystem = scaleCategory.IsSystem,
            SystemName = scaleCategory.SystemName
        };

    /// <summary>
    /// StringNotes goes straight to DeserializeNotesWithEnharmonicsAndOctave, with no empty-string
    /// check in this method.
    /// </summary>
    public static Tuning ToDomain(this Database.Tuning tuning)
        => new()
        {
            Id = tuning.Id,
            IsPro = tuning.IsPro,
            Order = tuning.Order,
            Name = tuning.Name,
            SystemName = tuning.SystemName,
            CategoryId = tuning.CategoryId,
            StringNotes = tuning.StringNotes.DeserializeNotesWithEnharmonicsAndOctave(),
            Instrument = tuning.Instrument
        };

    /// <summary>
    /// The tunings come from the caller, as the database category holds none.
    /// </summary>
    public static TuningCategory ToDomain(this Database.TuningCategory tuningCategory,
        IEnumerable<Models.Tuning> tunings)
        => new()
        {
            Id = tuningCategory.Id,
            Name = tuningCategory.Name,
            IsSystem = tuningCategory.IsSystem,
            SystemName = tuningCategory.SystemName,
            Tunings = tunings
        };

    public static Database.TuningCategory ToDB(this TuningCategory tuningCategory)
        => new()
        {
            Id = tuningCategory.Id,
            Name = tuningCategory.Name,
            IsSystem = tuningCategory.IsSystem,
            SystemName = tuningCategory.SystemName
        };

    /// <summary>
    /// StringNotes is written with Serialize, and IsNotesMigrated is always set to true on the
    /// record built here.
    /// </summary>
    public static Database.Tuning ToDB(this Tuning tuning)
        => new()
        {
            Id = tuning.Id,
            Name = tuning.Name,
            SystemName = tuning.SystemName,
            IsPro = tuning.IsPro,
            CategoryId = tuning.CategoryId,
            StringNotes = tuning.StringNotes.Serialize(),
            Order = tuning.Order,
            Instrument = tuning.Instrument,
            IsNotesMigrated = true
        };

    /// <summary>
    /// Parses 24 stored hex strings: a fill color and a text color for each of the twelve interval
    /// slots from unison to seventh. The two link flags are copied as they are.
    /// </summary>
    public static ScalePalette ToDomain(this Database.ScalePalette scalePalette)
        => new()
        {
            Id = scalePalette.Id,
            Order = scalePalette.Order,
            IsSystem = scalePalette.IsSystem,
            IsPro = scalePalette.IsPro,
            SystemName = scalePalette.SystemName,
            UnisonColor = Color.FromArgb(scalePalette.UnisonColor),
            FlatSecondColor = Color.FromArgb(scalePalette.FlatSecondColor),
            SecondColor = Color.FromArgb(scalePalette.SecondColor),
            FlatThirdColor = Color.FromArgb(scalePalette.FlatThirdColor),
            ThirdColor = Color.FromArgb(scalePalette.ThirdColor),
            PerfectFourthColor = Color.FromArgb(scalePalette.PerfectFourthColor),
            TritoneColor = Color.FromArgb(scalePalette.TritoneColor),
            PerfectFifthColor = Color.FromArgb(scalePalette.PerfectFifthColor),
            FlatSixthColor = Color.FromArgb(scalePalette.FlatSixthColor),
            SixthColor = Color.FromArgb(scalePalette.SixthColor),
            FlatSeventhColor = Color.FromArgb(scalePalette.FlatSeventhColor),
            SeventhColor = Color.FromArgb(scalePalette.SeventhColor),
            UnisonTextColor = Color.FromArgb(scalePalette.UnisonTextColor),
            FlatSecondTextColor = Color.FromArgb(scalePalette.FlatSecondTextColor),
            SecondTextColor = Color.FromArgb(scalePalette.SecondTextColor),
            FlatThirdTextColor = Color.FromArgb(scalePalette.FlatThirdTextColor),
            ThirdTextColor = Color.FromArgb(scalePalette.ThirdTextColor),
            PerfectFourthTextColor = Color.FromArgb(scalePalette.PerfectFourthTextColor),
            TritoneTextColor = Color.FromArgb(scalePalette.TritoneTextColor),
            PerfectFifthTextColor = Color.FromArgb(scalePalette.PerfectFifthTextColor),
            FlatSixthTextColor = Color.FromArgb(scalePalette.FlatSixthTextColor),
            SixthTextColor = Color.FromArgb(scalePalette.SixthTextColor),
            FlatSeventhTextColor = Color.FromArgb(scalePalette.FlatSeventhTextColor),
            SeventhTextColor = Color.FromArgb(scalePalette.SeventhTextColor),
            IsTextColorLinked = scalePalette.IsTextColorLinked,
            IsColorLinked = scalePalette.IsColorLinked
        };

    public static Database.ScalePalette ToDB(this ScalePalette scalePalette)
        => new()
        {
            Id = scalePalette.Id,
            Order = scalePalette.Order,
            IsSystem = scalePalette.IsSystem,
            IsPro = scalePalette.IsPro,
            SystemName = scalePalette.SystemName,
            UnisonColor = scalePalette.UnisonColor.ToArgbHex(true),
            FlatSecondColor = scalePalette.FlatSecondColor.ToArgbHex(true),
            SecondColor = scalePalette.SecondColor.ToArgbHex(true),
            FlatThirdColor = scalePalette.FlatThirdColor.ToArgbHex(true),
            ThirdColor = scalePalette.ThirdColor.ToArgbHex(true),
            PerfectFourthColor = scalePalette.PerfectFourthColor.ToArgbHex(true),
            TritoneColor = scalePalette.TritoneColor.ToArgbHex(true),
            PerfectFifthColor = scalePalette.PerfectFifthColor.ToArgbHex(true),
            FlatSixthColor = scalePalette.FlatSixthColor.ToArgbHex(true),
            SixthColor = scalePalette.SixthColor.ToArgbHex(true),
            FlatSeventhColor = scalePalette.FlatSeventhColor.ToArgbHex(true),
            SeventhColor = scalePalette.SeventhColor.ToArgbHex(true),
            UnisonTextColor = scalePalette.UnisonTextColor.ToArgbHex(true),
            FlatSecondTextColor = scalePalette.FlatSecondTextColor.ToArgbHex(true),
            SecondTextColor = scalePalette.SecondTextColor.ToArgbHex(true),
            FlatThirdTextColor = scalePalette.FlatThirdTextColor.ToArgbHex(true),
            ThirdTextColor = scalePalette.ThirdTextColor.ToArgbHex(true),
            PerfectFourthTextColor = scalePalette.PerfectFourthTextColor.ToArgbHex(true),
            TritoneTextColor = scalePalette.TritoneTextColor.ToArgbHex(true),
            PerfectFifthTextColor = scalePalette.PerfectFifthTextColor.ToArgbHex(true),
            FlatSixthTextColor = scalePalette.FlatSixthTextColor.ToArgbHex(true),
            SixthTextColor = scalePalette.SixthTextColor.ToArgbHex(true),
            FlatSeventhTextColor = scalePalette.FlatSeventhTextColor.ToArgbHex(true),
            SeventhTextColor = scalePalette.SeventhTextColor.ToArgbHex(true),
            IsTextColorLinked = scalePalette.IsTextColorLinked,
            IsColorLinked = scalePalette.IsColorLinked
        };

    /// <summary>
    /// Three colors may be missing from older records and get fallbacks: BarColor becomes a fixed
    /// hex default, MutedStringIndicatorColor becomes Colors.Red, and TextBackgroundColor reuses
    /// the stored FretboardColor. The string colors are filled in after the initializer.
    /// </summary>
    public static FretboardPalette ToDomain(this Database.FretboardPalette fretboardPalette)
    {
        var palette = new FretboardPalette
        {
            Id = fretboardPalette.Id,
            Order = fretboardPalette.Order,
            IsSystem = fretboardPalette.IsSystem,
            IsPro = fretboardPalette.IsPro,
            SystemName = fretboardPalette.SystemName,
            BackgroundColor = Color.FromArgb(fretboardPalette.BackgroundColor),
            FretboardColor = Color.FromArgb(fretboardPalette.FretboardColor),
            FretNumberColor = Color.FromArgb(fretboardPalette.FretNumberColor),
            SideDotColor = Color.FromArgb(fretboardPalette.SideDotColor),
            FretDotColor = Color.FromArgb(fretboardPalette.FretDotColor),
            NutColor = Color.FromArgb(fretboardPalette.NutColor),
            FretColor = Color.FromArgb(fretboardPalette.FretColor),
            FretMarkerColor = Color.FromArgb(fretboardPalette.FretMarkerColor),
            TextColor = Color.FromArgb(fretboardPalette.TextColor),
            BarColor = string.IsNullOrEmpty(fretboardPalette.BarColor)
                ? Color.FromArgb("#2058A3")
                : Color.FromArgb(fretboardPalette.BarColor),
            MutedStringIndicatorColor = string.IsNullOrEmpty(fretboardPalette.MutedStringIndicatorColor)
                ? Microsoft.Maui.Graphics.Colors.Red
                : Color.FromArgb(fretboardPalette.MutedStringIndicatorColor),
            TextBackgroundColor = string.IsNullOrEmpty(fretboardPalette.TextBackgroundColor)
                ? Color.FromArgb(fretboardPalette.FretboardColor)
                : Color.FromArgb(fretboardPalette.TextBackgroundColor)
        };

        // Only a null StringColors column selects the single-color path; any other value is
        // treated as JSON.
        if (fretboardPalette.StringColors is null)
        {
            // The shared color is parsed once, and every string slot up to
            // AppConstants.MaxNumberOfStrings is filled with it.
            var stringColor = Color.FromArgb(fretboardPalette.StringColor);
            palette.StringColors = IEnumerableExtensions.CreateMany(_ => stringColor, AppConstants.MaxNumberOfStrings);
        }
        else
        {
            // Each element of the JSON array is one hex string, parsed into a Color in the same
            // order as the strings.
            palette.StringColors = fretboardPalette.StringColors.FromJson<IEnumerable<string>>()
                .Select(x => Color.FromArgb(x))
                .ToList();
        }

        // Returns the palette with StringColors set by one of the two branches.
        return palette;
    }

    public static Database.FretboardPalette ToDB(this FretboardPalette fretboardPalette)
        => new()
        {
            Id = fretboardPalette.Id,
            Order = fretboardPalette.Order,
            IsSystem = fretboardPalette.IsSystem,
            IsPro = fretboardPalette.IsPro,
            SystemName = fretboardPalette.SystemName,
            BackgroundColor = fretboardPalette.BackgroundColor.ToArgbHex(true),
            FretboardColor = fretboardPalette.FretboardColor.ToArgbHex(true),
            FretNumberColor = fretboardPalette.FretNumberColor.ToArgbHex(true),
            SideDotColor = fretboardPalette.SideDotColor.ToArgbHex(true),
            FretDotColor = fretboardPalette.FretDotColor.ToArgbHex(true),
            NutColor = fretboardPalette.NutColor.ToArgbHex(true),
            FretColor = fretboardPalette.FretColor.ToArgbHex(true),
            FretMarkerColor = fretboardPalette.FretMarkerColor.ToArgbHex(true),
            TextColor = fretboardPalette.TextColor.ToArgbHex(true),
            BarColor = fretboardPalette.BarColor.ToArgbHex(true),
            MutedStringIndicatorColor = fretboardPalette.MutedStringIndicatorColor.ToArgbHex(true),
            TextBackgroundColor = fretboardPalette.TextBackgroundColor.ToArgbHex(true),
            StringColors = fretboardPalette.StringColors
                .Select(x => x.ToArgbHex(true))
                .ToList()
                .ToJson()
        };

    /// <summary>
    /// SelectedNotes is read from JSON as a sequence of FretboardLocation values, and the other
    /// fields are copied as they are.
    /// </summary>
    public static FocusSelection ToDomain(this Database.FocusSelection focusSelection)
        => new()
        {
            Id = focusSelection.Id,
            Name = focusSelection.Name,
            SelectedNotes = focusSelection.SelectedNotes.FromJson<IEnumerable<GuitarFretboard.Controls.Fretboard.FretboardLocation>>(),
            NumberOfStrings = focusSelection.NumberOfStrings,
            Key = focusSelection.Key
        };

    /// <summary>
    /// SelectedNotes is stored as JSON, and IsKeyMigrated is always set to true.
    /// </summary>
    public static Database.FocusSelection ToDB(this FocusSelection focusSelection)
        => new()
        {
            Id = focusSelection.Id,
            Name = focusSelection.Name,
            SelectedNotes = focusSelection.SelectedNotes.ToJson(),
            NumberOfStrings = focusSelection.NumberOfStrings,
            Key = focusSelection.Key,
            IsKeyMigrated = true
        };

    /// <summary>
    /// Copies the three fields directly; the referenced scale is not loaded here.
    /// </summary>
    public static FavoriteScale ToDomain(this Database.FavoriteScale favoriteScale)
        => new()
        {
            Id = favoriteScale.Id,
            ScaleId = favoriteScale.ScaleId,
            Order = favoriteScale.Order
        };

    public static Database.FavoriteScale ToDB(this FavoriteScale favoriteScale)
        => new()
        {
            Id = favoriteScale.Id,
            ScaleId = favoriteScale.ScaleId,
            Order = favoriteScale.Order
        };

    /// <summary>
    /// Copies all seven fields one to one; ScaleId and TuningId stay plain ids.
    /// </summary>
    public static FretboardPatternGroup ToDomain(this Database.FretboardPatternGroup fretboardPatternGroup)
        => new()
        {
            Id = fretboardPatternGroup.Id,
            Name = fretboardPatternGroup.Name,
            IsSystem = fretboardPatternGroup.IsSystem,
            SystemName = fretboardPatternGroup.SystemName,
            Order = fretboardPatternGroup.Order,
            ScaleId = fretboardPatternGroup.ScaleId,
            TuningId = fretboardPatternGroup.TuningId
        };

    public static Database.FretboardPatternGroup ToDB(this FretboardPatternGroup fretboardPatternGroup)
        => new()
        {
            Id = fretboardPatternGroup.Id,
            Name = fretboardPatternGroup.Name,
            IsSystem = fretboardPatternGroup.IsSystem,
            SystemName = fretboardPatternGroup.SystemName,
            Order = fretboardPatternGroup.Order,
            ScaleId = fretboardPatternGroup.ScaleId,
            TuningId = fretboardPatternGroup.TuningId
        };

    /// <summary>
    /// Locations is rebuilt from its stored string by DeserializeLocations; every other field is
    /// copied directly.
    /// </summary>
    public static FretboardPattern ToDomain(this Database.FretboardPattern fretboardPattern)
        => new()
        {
            Id = fretboardPattern.Id,
            Name = fretboardPattern.Name,
            IsSystem = fretboardPattern.IsSystem,
            SystemName = fretboardPattern.SystemName,
            Order = fretboardPattern.Order,
            GroupId = fretboardPattern.GroupId,
            IsPro = fretboardPattern.IsPro,
            Key = fretboardPattern.Key,
            IsKeySpecific = fretboardPattern.IsKeySpecific,
            IsMutedStringIndicatorEnabled = fretboardPattern.IsMutedStringIndicatorEnabled,
            IsBarreIndicatorEnabled = fretboardPattern.IsBarreIndicatorEnabled,
            Locations = fretboardPattern.Locations.DeserializeLocations()
        };

    /// <summary>
    /// Locations is written with Serialize, and IsKeyMigrated is always set to true.
    /// </summary>
    public static Database.FretboardPattern ToDB(this FretboardPattern fretboardPattern)
        => new()
        {
            Id = fretboardPattern.Id,
            Name = fretboardPattern.Name,
            IsSystem = fretboardPattern.IsSystem,
            SystemName = fretboardPattern.SystemName,
            Order = fretboardPattern.Order,
            GroupId = fretboardPattern.GroupId,
            IsPro = fretboardPattern.IsPro,
            Key = fretboardPattern.Key,
            IsKeySpecific = fretboardPattern.IsKeySpecific,
            IsMutedStringIndicatorEnabled = fretboardPattern.IsMutedStringIndicatorEnabled,
            IsBarreIndicatorEnabled = fretboardPattern.IsBarreIndicatorEnabled,
            Locations = fretboardPattern.Locations.Serialize(),
            IsKeyMigrated = true
        };
}
