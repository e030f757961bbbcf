using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// Fretboard palette as used by the app, with Color values. The database row keeps every
    /// colour as a string instead.
    /// </summary>
    class FretboardPalette
    {
        public int Id { get; set; }
        public int Order { get; set; }
        public bool IsSystem { get; set; }
        public bool IsPro { get; set; }
        public string SystemName { get; set; }

        public Color BackgroundColor { get; set; }
        public Color FretboardColor { get; set; }
        public Color FretNumberColor { get; set; }
        public Color SideDotColor { get; set; }
        public Color FretDotColor { get; set; }
        public Color NutColor { get; set; }
        public Color FretColor { get; set; }
        public Color FretMarkerColor { get; set; }
        public Color TextColor { get; set; }
        public Color TextBackgroundColor { get; set; }
        public Color BarColor { get; set; }
        public Color MutedStringIndicatorColor { get; set; }

        /// <summary>
        /// One colour per string, first string first.
        /// </summary>
        public IEnumerable<Color> StringColors { get; set; }
    }
}
