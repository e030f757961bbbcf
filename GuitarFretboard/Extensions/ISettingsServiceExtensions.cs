/*
 * Resets stored settings to empty defaults. One method zeroes the selected and last-selected
 * fretboard pattern ids, their location offsets and the scoped group id. The other clears the
 * scale search text and the search selections.
 */
using System;
using GuitarFretboard.Models;
using GuitarFretboard.Services;

namespace GuitarFretboard.Extensions
{
    internal static class ISettingsServiceExtensions
    {
        public static void CleanSelectedPatternIds(this ISettingsService settingsService)
        {
            settingsService.ScopedPatternGroupId = 0;
            settingsService.SelectedFretboardPatternId = 0;
            settingsService.SelectedFretboardPatternLocationOffsetIndex = 0;
            settingsService.LastSelectedFretboardPatternId = 0;
            settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
        }

        public static void CleanScaleSearchParameters(this ISettingsService settingsService)
        {
            settingsService.ScaleSearchByNameText = null;
            // Search by notes goes back to allowing extra notes, the one default here that is not
            // empty or false.
            settingsService.ScaleSearchByNotesCanHaveMoreNotes = true;
            settingsService.ScaleSearchByIntervalsSelectedIntervalOffsets = Array.Empty<IntervalOffset>();
            settingsService.ScaleSearchByExactIntervalsSelectedIntervals = Array.Empty<IntervalWithEnharmonic>();
            settingsService.ScaleSearchByNotesSelectedNoteOffsets = Array.Empty<NoteOffset>();
        }
    }
}
