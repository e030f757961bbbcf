/*
 * The twelve pitch classes, numbered from A = 0 to G# = 11, each with a Description holding its
 * sharp-spelled name.
 */
using System.ComponentModel;

namespace GuitarFretboard.Models
{
    public enum Note
    {
        [Description("A")] A = 0,

        [Description("A#")] ASharp = 1,

        [Description("B")] B = 2,

        /// <summary>
        /// The octave changes at C (value 3), not at 0. Stepping forward onto C raises the octave,
        /// and stepping back onto B lowers it.
        /// </summary>
        [Description("C")] C = 3,

        [Description("C#")] CSharp = 4,

        [Description("D")] D = 5,

        [Description("D#")] DSharp = 6,

        [Description("E")] E = 7,

        [Description("F")] F = 8,

        [Description("F#")] FSharp = 9,

        [Description("G")] G = 10,

        [Description("G#")] GSharp = 11,
    }
}
