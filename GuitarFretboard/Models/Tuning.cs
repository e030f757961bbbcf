using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// Tuning as used by the app, with one note and octave per string. The database row keeps
    /// StringNotes as a single string instead.
    /// </summary>
    public class Tuning
    {
        public Tuning()
        {

        }

        public int Id { get; set; }
        public int Order { get; set; }
        public bool IsPro { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public string SystemName { get; set; }

        // We need this property because can't check by ID because system tunings can be
        // launched first time after creating custom ones and system IDs starts at 100
        public bool IsCustom { get; set; }
        public bool IsAddButton { get; set; }

        public IEnumerable<NoteWithEnharmonicAndOctave> StringNotes { get; set; }
        public Instrument Instrument { get; set; }
    }
}
