/*
 * Pairs a pattern item with one of its location offsets and computes the fret at the center of
 * that location.
 */
namespace GuitarFretboard.Models
{
    class PatternLocation
    {
        public PatternItem PatternItem { get; set; }
        public int OffsetIndex { get; set; }
        /// <summary>
        /// 2.0 keeps a half fret: MinFret 3, MaxFret 8 and offset 12 give 5.5 + 12 = 17.5.
        /// OffsetIndex must be inside LocationOffsets.
        /// </summary>
        public double Center => ((PatternItem.MinFret + PatternItem.MaxFret) / 2.0) + PatternItem.LocationOffsets[OffsetIndex];
    }
}
