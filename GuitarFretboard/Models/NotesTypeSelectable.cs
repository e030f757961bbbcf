/*
 * Selectable entry carrying one NotesType value for a picker list.
 */
namespace GuitarFretboard.Models
{
    class NotesTypeSelectable : Selectable
    {
        public NotesType Type { get; set; }
    }
}
