/*
 * SQLite row for a fretboard pattern: its Locations string, its key settings, its display flags
 * and its place in a group.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class FretboardPattern
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Locations { get; set; }
        public NoteOffset Key { get; set; }
        public bool IsKeySpecific { get; set; }
        public bool IsSystem { get; set; }
        public string SystemName { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Links to a FretboardPatternGroup Id by value only; no attribute here ties the two tables
        /// together.
        /// </summary>
        public int GroupId { get; set; }
        public bool IsPro { get; set; }
        public bool IsMutedStringIndicatorEnabled { get; set; }
        public bool IsBarreIndicatorEnabled { get; set; }
        public bool IsKeyMigrated { get; set; }
    }
}
