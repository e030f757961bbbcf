/*
 * Pairs a base interval with an interval measured relative to it.
 */
namespace GuitarFretboard.Models
{
    class RelativeIntervals
    {
        public IntervalOffset BaseInterval { get; set; }
        public IntervalOffset RelativeInterval { get; set; }
    }
}
