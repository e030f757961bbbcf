/*
 * A scale paired with the root note it is played from.
 */
namespace GuitarFretboard.Models
{
    class ScaleInfoWithRoot
    {
        public NoteOffset Root { get; set; }
        public ScaleInfo Scale { get; set; }
    }
}
