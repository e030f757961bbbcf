/*
 * SQLite row for a scale category; IsSystem separates built-in categories from user-made ones.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class ScaleCategory
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool IsSystem { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
    }
}
