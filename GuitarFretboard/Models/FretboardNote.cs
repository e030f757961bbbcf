namespace GuitarFretboard.Models
{
    /// <summary>
    /// The note sounding at one fret of one string.
    /// </summary>
    class FretboardNote
    {
        public NoteOffset Note { get; set; }
        public int Octave { get; set; }
        public int Fret { get; set; }
        public int String { get; set; }
    }
}
