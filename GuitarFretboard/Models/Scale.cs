/*
 * A scale as the app uses it: a name plus intervals in enharmonic form and as offsets.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    public class Scale
    {
        public string Name { get; set; }

        public IEnumerable<IntervalWithEnharmonic> Intervals { get; set; }
        public IEnumerable<IntervalOffset> IntervalOffsets { get; set; }
    }
}
