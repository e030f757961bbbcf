using System.Linq;
using SQLite;

namespace GuitarFretboard.Models.Database
{
    /// <summary>
    /// Tuning row. StringNotes packs every string's note into one column, unlike the sequence in
    /// the domain Tuning. CategoryId holds a TuningCategory row Id.
    /// </summary>
    class Tuning
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public bool IsPro { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
        public int Order { get; set; }

        // Here we deviate a bit from our basic rule of hiding implementation details in repositories. The most robust
        // option would be to encapsulate this type change in the Tuning repository, but it would mean that a lot of
        // structures elsewhere would have to be adjusted as well. We thus trade a bit of purity for productiveness.
        public string StringNotes { get; set; }

        public Instrument Instrument { get; set; }

        /// <summary>
        /// Records whether this row's StringNotes have been migrated.
        /// </summary>
        public bool IsNotesMigrated { get; set; }
    }
}
