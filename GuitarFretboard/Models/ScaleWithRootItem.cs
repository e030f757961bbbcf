/*
 * Scale menu entry for a scale at a given root, with the root's display name stored alongside.
 */
namespace GuitarFretboard.Models
{
    class ScaleWithRootItem : SelectScaleMenuItem
    {
        public ScaleInfo Scale { get; set; }
        public NoteWithEnharmonic Root { get; set; }
        public string RootNoteName { get; set; }
    }
}
