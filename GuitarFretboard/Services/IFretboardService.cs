/*
 * Builds a grid of fretboard notes from a tuning and a fret count, then marks each note's interval
 * against a root. ApplyInvervals is used exactly as spelled.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IFretboardService
{
    List<List<T>> GenerateFretboardNotes<T>(int numberOfFrets, IEnumerable<NoteWithEnharmonicAndOctave> tuning) where T : FretboardNote, new();
    void ApplyInvervals<T>(List<List<T>> fretboard, NoteOffset root) where T : FretboardNoteWithInterval;
}
