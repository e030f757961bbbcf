/*
 * Selectable entry carrying one IntervalsType value for a picker list.
 */
namespace GuitarFretboard.Models
{
    class IntervalTypeSelectable : Selectable
    {
        public IntervalsType Type { get; set; }
    }
}
