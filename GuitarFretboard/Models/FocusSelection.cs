using System.Collections.Generic;
using GuitarFretboard.Controls.Fretboard;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// A saved focus selection as used by the app. IsDisabled is for the list only and is not
    /// stored.
    /// </summary>
    class FocusSelection
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<FretboardLocation> SelectedNotes { get; set; }
        public int NumberOfStrings { get; set; }
        public NoteOffset Key { get; set; }
        public bool IsDisabled { get; set; }
    }
}
