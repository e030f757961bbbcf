/*
 * Pairs a spelled note with the name text shown for it.
 */
namespace GuitarFretboard.Models
{
    class NoteWithName
    {
        public NoteWithEnharmonic NoteWithEnharmonic { get; set; }
        public string Name { get; set; }
    }
}
