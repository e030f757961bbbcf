namespace GuitarFretboard.Models
{
    /// <summary>
    /// A spelled note in a given octave.
    /// </summary>
    public class NoteWithEnharmonicAndOctave : NoteWithEnharmonic
    {
        public int Octave { get; set; }
    }
}
