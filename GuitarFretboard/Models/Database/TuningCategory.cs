/*
 * SQLite row for a tuning category, with a system flag and a system name.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class TuningCategory
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool IsSystem { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
    }
}
