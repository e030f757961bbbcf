/*
 * Pairs a color with a text label and that label's own text color.
 */
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Controls.Palette
{
    public class PaletteColor
    {
        public Color Color { get; set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }
    }
}
