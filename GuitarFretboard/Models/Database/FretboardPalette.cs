/*
 * SQLite row for a fretboard color palette. Order, IsSystem, IsPro and SystemName describe how the
 * palette is listed, and each fretboard part has its own color column stored as a string.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class FretboardPalette
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Order { get; set; }
        public bool IsSystem { get; set; }
        public bool IsPro { get; set; }
        public string SystemName { get; set; }

        public string BackgroundColor { get; set; }
        public string FretboardColor { get; set; }
        public string FretNumberColor { get; set; }
        public string SideDotColor { get; set; }
        public string FretDotColor { get; set; }
        public string NutColor { get; set; }
        public string StringColor { get; set; }
        public string FretColor { get; set; }
        public string FretMarkerColor { get; set; }
        public string TextColor { get; set; }
        public string TextBackgroundColor { get; set; }
        public string BarColor { get; set; }
        public string MutedStringIndicatorColor { get; set; }

        /// <summary>
        /// A single column that holds the colors of several strings at once, unlike the one-color
        /// columns above; its encoding is up to the code that reads and writes it.
        /// </summary>
        public string StringColors { get; set; }
    }
}
