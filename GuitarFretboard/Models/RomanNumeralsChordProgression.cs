/*
 * A named Roman numeral chord progression, with its type and its chords in sequence.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class RomanNumeralsChordProgression
    {
        public RomanNumeralsChordProgressionType Type { get; set; }
        public string Name { get; set; }
        public IEnumerable<RomanNumeralsChord> Chords { get; set; }
    }
}
