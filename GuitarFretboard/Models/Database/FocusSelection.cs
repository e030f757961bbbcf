/*
 * SQLite row storing a named note selection with its string count, its key and a flag telling
 * whether Key has been migrated.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    public class FocusSelection
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string SelectedNotes { get; set; }
        public int NumberOfStrings { get; set; }
        public NoteOffset Key { get; set; }
        public bool IsKeyMigrated { get; set; }
    }
}
