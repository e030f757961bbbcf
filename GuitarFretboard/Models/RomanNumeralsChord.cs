/*
 * A chord in a Roman numeral progression: its interval offset and the intervals that make it up.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class RomanNumeralsChord
    {
        public IntervalOffset IntervalOffset { get; set; }
        public IEnumerable<IntervalWithEnharmonic> Intervals { get; set; }
    }
}
