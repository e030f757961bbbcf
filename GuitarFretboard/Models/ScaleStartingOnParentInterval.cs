/*
 * A scale paired with the interval of the parent scale it starts on.
 */
namespace GuitarFretboard.Models
{
    class ScaleStartingOnParentInterval
    {
        public IntervalOffset ParentInterval { get; set; }
        public ScaleInfo Scale { get; set; }
    }
}
