/*
 * Data for one scale degree: its note and its interval, each in offset form, enharmonic form and
 * as a display name, plus the chords built on it and the matching mode.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class ScaleDegreeInfo
    {
        public NoteWithEnharmonic NoteWithEnharmonic { get; set; }
        public NoteOffset Note { get; set; }
        public string NoteName { get; set; }
        public IntervalWithEnharmonic IntervalWithEnharmonic { get; set; }
        public IntervalOffset Interval { get; set; }
        public string IntervalName { get; set; }
        public IEnumerable<ScaleStartingOnParentInterval> Chords { get; set; }
        public ScaleInfo Mode { get; set; }
    }
}
