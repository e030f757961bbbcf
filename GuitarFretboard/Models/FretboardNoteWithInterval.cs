namespace GuitarFretboard.Models
{
    /// <summary>
    /// A fretboard note plus its interval from the current root.
    /// </summary>
    class FretboardNoteWithInterval : FretboardNote
    {
        public IntervalOffset Interval { get; set; }
    }
}
