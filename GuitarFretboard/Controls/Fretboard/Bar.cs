/*
 * Plain data for one bar at a fret that spans a range of strings, with a color and a visibility
 * flag.
 */
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Controls.Fretboard
{
    internal class Bar
    {        
        public bool IsVisible { get; set; }
        public int Fret { get; set; }
        public int StartString { get; set; }  
        public int EndString { get; set; }
        public Color Color { get; set; }
    }
}
