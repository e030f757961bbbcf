/*
 * Builds a database pattern record from a serialized location string and its settings. The record
 * is always marked as a system pattern with its key already migrated, and only the Pro flag is
 * optional, defaulting off.
 */
using GuitarFretboard.Models;
using GuitarFretboard.Models.Database;
using FretboardPattern = GuitarFretboard.Models.Database.FretboardPattern;

namespace GuitarFretboard.Extensions;

static class FretboardPatternExtensions
{
	public static FretboardPattern ToFretboardPattern(this string locations, string name, string systemName, NoteOffset key, bool isKeySpecific, bool isMutedStringsIndicatorEnabled, bool isBarreIndicatorEnabled, bool isPro = false)
	{
		return new()
		{
			Name = name,
			SystemName = systemName,
			IsSystem = true,
			IsPro = isPro,
			Key = key,
			IsKeySpecific = isKeySpecific,
			IsMutedStringIndicatorEnabled = isMutedStringsIndicatorEnabled,
			IsBarreIndicatorEnabled = isBarreIndicatorEnabled,
			Locations = locations,
			IsKeyMigrated = true
		};
	}
}
