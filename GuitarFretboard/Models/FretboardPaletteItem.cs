using System.Collections.Generic;
using System.Linq;
using GuitarFretboard.Controls.Fretboard;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// A palette in the list, with the strings of its preview fretboard.
    /// </summary>
    class FretboardPaletteItem
    {
        public FretboardPalette FretboardPalette { get; set; }
        public List<FretboardString> FretboardStrings { get; set; }

        /// <summary>
        /// gauges and the palette's StringColors need at least numberOfStrings entries.
        /// </summary>
        public void UpdateFretboardStrings(int numberOfStrings, List<float> gauges)
        {
            FretboardStrings = Enumerable.Range(0, numberOfStrings)
                .Select(i => new FretboardString
                {
                    IsVisible = true,
                    Gauge = gauges[i],
                    Color = FretboardPalette.StringColors.ElementAt(i)
                })
                .ToList();
        }
    }
}
