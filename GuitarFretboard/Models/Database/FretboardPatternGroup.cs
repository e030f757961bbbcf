/*
 * SQLite row for a group of fretboard patterns, ordered by Order and tied to a scale and a tuning
 * by their Ids.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class FretboardPatternGroup
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool IsSystem { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
        public int Order { get; set; }
        public int ScaleId { get; set; }
        public int TuningId { get; set; }
    }
}
