namespace GuitarFretboard.Models
{
    /// <summary>
    /// A spelled note: the letter plus its accidental (0 natural, +1 sharp, -1 flat, +-2 double,
    /// +-3 triple).
    /// </summary>
    public class NoteWithEnharmonic
    {
        public PureNote Note { get; set; }
        public int Enharmonic { get; set; }
    }
}
