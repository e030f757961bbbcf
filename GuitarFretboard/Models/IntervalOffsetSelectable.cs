/*
 * Selectable interval offset with its display name and equivalent-names text.
 */
namespace GuitarFretboard.Models
{
    class IntervalOffsetSelectable : Selectable
    {
        public IntervalOffset Interval { get; set; }
        public string Name { get; set; }
        public string Equivalents { get; set; }
    }
}
