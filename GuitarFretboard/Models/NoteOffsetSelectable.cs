/*
 * Selectable note offset with its display name and equivalent-names text.
 */
namespace GuitarFretboard.Models
{
    class NoteOffsetSelectable : Selectable
    {
        public NoteOffset Note { get; set; }
        public string Name { get; set; }
        public string Equivalents { get; set; }
    }
}
