/*
 * Generates a melody as notes with octaves from intervals, chords, a bar count, a maximum note
 * count and options.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IMelodyGenerationService
{
    List<NoteOffsetWithOctave> Generate(IEnumerable<IntervalOffset> intervals, IEnumerable<ScaleInfoWithRoot> chords, int numberOfBars, int maxNumberOfNotes, MelodyGenerationService.Options options);
}
