/*
 * Settings for a fretboard snapshot: its title, its type, its height resolution and the fret range
 * to include.
 */
using GuitarFretboard.Pages;

namespace GuitarFretboard.Models
{
    class SnapshotOptions
    {
        public string Title { get; set; }
        public FretboardSnapshotType Type { get; set; }
        public int HeightResolution { get; set; }
        public int FromFret { get; set; }
        public int ToFret { get; set; }
    }
}
