using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// A system pattern group in the seed data. Scale and tuning are named by SystemName; their
    /// ids are filled in when seeding.
    /// </summary>
    class FretboardPatternGroupToSeed : FretboardPatternGroup
    {
        public FretboardPatternGroupToSeed(string tuningSystemName, string scaleSystemName, string name, string systemName)
        {
            TuningSystemName = tuningSystemName;
            ScaleSystemName = scaleSystemName;
            Name = name;
            SystemName = systemName;
            IsSystem = true;
        }

        public string TuningSystemName { get; }
        public string ScaleSystemName { get; }
        public IEnumerable<Database.FretboardPattern> PatternsToSeed { get; init; }
    }
}
