using GuitarFretboard.Controls.Fretboard;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One inlay style to pick: the shape and its size.
    /// </summary>
    class InlaysTypeSelectable : Selectable
    {
        public string Icon { get; set; }
        public InlaysType InlaysType { get; set; }
        public float FretInlayRadius { get; set; }
    }
}
