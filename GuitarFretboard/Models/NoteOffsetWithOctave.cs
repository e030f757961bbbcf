namespace GuitarFretboard.Models
{
    /// <summary>
    /// A sounding pitch: semitone offset plus octave. Legacy tuning JSON is read into this type,
    /// so the property names Note and Octave must stay as they are.
    /// </summary>
    public class NoteOffsetWithOctave
    {
        public NoteOffset Note { get; set; }
        public int Octave { get; set; }
    }
}
