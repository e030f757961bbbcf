using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// Pattern group as used by the app, holding its patterns. ScaleId and TuningId point at the
    /// scale and tuning rows.
    /// </summary>
    class FretboardPatternGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
        public bool IsSystem { get; set; }
        public int Order { get; set; }
        public int ScaleId { get; set; }
        public int TuningId { get; set; }
        public List<FretboardPattern> Patterns { get; set; }
    }
}
