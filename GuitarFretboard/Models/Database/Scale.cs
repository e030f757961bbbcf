/*
 * SQLite row for a scale in a category, with its intervals stored as text.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class Scale
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public bool IsPro { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Intervals and IntervalOffsets are both kept as strings; IsIntervalsMigrated records
        /// whether this row's interval data has already been migrated.
        /// </summary>
        public string Intervals { get; set; }
        public string IntervalOffsets { get; set; }
        public bool IsIntervalsMigrated { get; set; }
    }
}
