namespace GuitarFretboard.Models
{
    /// <summary>
    /// A spelled interval: the degree plus its alteration (for example b3 or #11).
    /// </summary>
    public class IntervalWithEnharmonic
    {
        public PureInterval Interval { get; set; }
        public int Enharmonic { get; set; }
    }
}
