using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// The spellings of one pitch class.
    /// </summary>
    class NoteWithEnharmonicSelectableList : List<NoteWithEnharmonicSelectable>
    {
        public NoteWithEnharmonicSelectableList(IEnumerable<NoteWithEnharmonicSelectable> collection) : base(collection)
        {
        }
    }
}
