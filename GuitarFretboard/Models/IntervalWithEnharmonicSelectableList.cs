using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// The spellings of one pitch (one semitone step).
    /// </summary>
    class IntervalWithEnharmonicSelectableList : List<IntervalWithEnharmonicSelectable>
    {
        public IntervalWithEnharmonicSelectableList(IEnumerable<IntervalWithEnharmonicSelectable> collection) : base(collection)
        {
        }
    }
}
