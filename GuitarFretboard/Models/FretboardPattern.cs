using System.Collections.Generic;
using System.Linq;
using GuitarFretboard.Controls.Fretboard;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// Saved pattern as used by the app, with its locations as a list. Name may hold the "{key}"
    /// placeholder.
    /// </summary>
    class FretboardPattern
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
        public bool IsSystem { get; set; }
        public bool IsPro { get; set; }
        public int Order { get; set; }
        public int GroupId { get; set; }
        public NoteOffset Key { get; set; }
        public bool IsKeySpecific { get; set; }
        public bool IsMutedStringIndicatorEnabled { get; set; }
        public bool IsBarreIndicatorEnabled { get; set; }
        public IEnumerable<FretboardLocation> Locations { get; set; }

        /// <summary>
        /// Lowest and highest fret among Locations, read fresh each time.
        /// </summary>
        public int MinFret => Locations.Min(x => x.Fret);
        public int MaxFret => Locations.Max(x => x.Fret);
    }
}
