/*
 * Tuning category with its system flag, its system name and its tunings.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class TuningCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsSystem { get; set; }
        public string SystemName { get; set; }
        public IEnumerable<Tuning> Tunings { get; set; }
    }
}
