/*
 * Turns the pattern groups found among menu items into C# source text that rebuilds them as seed
 * declarations, and exposes the versions at which each kind of seed data last changed.
 * GenerateSeedCode walks each group header, then that group's patterns, and emits one
 * ToFretboardPattern call per pattern inside a FretboardPatternGroupToSeed initializer.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GuitarFretboard.Services;

partial class SeedDataService : ISeedDataService
{
    public string GenerateSeedCode(IEnumerable<PatternMenuItem> items, string tuningSystemName, string scaleSystemName)
    {
        // With no group headers in the input, the result stays empty.
        var seedCode = string.Empty;
        // Only group headers contribute; other menu items are skipped.
        var groups = items.Where(x => x is PatternGroupHeader).Select(x => ((PatternGroupHeader)x).Group).ToList();

        foreach(var group in groups)
        {
            seedCode += $"new FretboardPatternGroupToSeed(\"{tuningSystemName}\", \"{scaleSystemName}\", \"{group.Name}\", \"{group.Name.ToUpper()}\")\n" +
                        "{\n" +
                        "   PatternsToSeed =\n" +
                        "   [\n";

            foreach(var pattern in group.Patterns)
            {
                var name = pattern.Name.Contains(KeyTemplate) ? pattern.Name.Replace(KeyTemplate, pattern.Key.Serialize()).ToUpper() : pattern.Name.ToUpper();
                // A templated name becomes an interpolated literal that keeps the KeyTemplate
                // placeholder, so the generated code fills in the key when it runs.
                var resourceName = pattern.Name.Contains(KeyTemplate) ? $"$\"{pattern.Name.Replace(KeyTemplate, "{KeyTemplate}")}\"" : $"\"{pattern.Name}\"";

                // Booleans are lowercased because bool.ToString yields "True" or "False", which
                // are not valid C# literals.
                seedCode += $"      \"{pattern.Locations.Serialize()}\".ToFretboardPattern({resourceName}, \"{name}\", NoteOffset.{pattern.Key}, {pattern.IsKeySpecific.ToString().ToLower()}," +
                            $" {pattern.IsMutedStringIndicatorEnabled.ToString().ToLower()}, {pattern.IsBarreIndicatorEnabled.ToString().ToLower()}),\n";
            }

            // The trailing comma lets consecutive groups sit in one collection initializer.
            seedCode +=
                "   ]\n" +
                "},\n";
        }

        return seedCode;
    }

    public Version LastScalesSeedChangeVersion { get; } = new Version("1.0.3");

    public Version LastTuningsSeedChangeVersion { get; } = new Version("1.0.3");

    public Version LastScalePalettesSeedChangeVersion { get; } = new Version("0.6.5");

    public Version LastFretboardPalettesSeedChangeVersion { get; } = new Version("0.9.6");

    public Version LastFretboardPatternsSeedChangeVersion { get; } = new Version("1.0.4");
}
