/*
 * Forwards a note's name lookup to the given notes type.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions;

static class NoteWithEnharmonicNameExtensions
{
    public static string GetNameForNote(this NoteWithEnharmonic key, NotesType notesType) => notesType.GetNameForNote(key);
}
