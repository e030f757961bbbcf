/*
 * Pairs the display name of an interval with a note name.
 */
namespace GuitarFretboard.Models
{
    class IntervalAndNoteName
    {
        public string IntervalName { get; set; }
        public string NoteName { get; set; }
    }
}
