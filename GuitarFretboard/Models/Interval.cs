/*
 * The twelve intervals within one octave, each valued by its semitone distance from the root, with
 * a Description holding its scale-degree label.
 */
using System.ComponentModel;

namespace GuitarFretboard.Models
{
    public enum Interval
    {
        [Description("1")] Unison = 0,
        [Description("b2")] FlatSecond = 1,
        [Description("2")] Second = 2,
        [Description("b3")] FlatThird = 3,
        [Description("3")] Third = 4,
        [Description("4")] PerfectFourth = 5,
        [Description("b5")] Tritone = 6,
        [Description("5")] PerfectFifth = 7,
        [Description("b6")] FlatSixth = 8,
        [Description("6")] Sixth = 9,
        [Description("b7")] FlatSeventh = 10,
        /// <summary>
        /// Casting an Interval to int gives the number of semitones that the interval-stepping
        /// extension methods move.
        /// </summary>
        [Description("7")] Seventh = 11
    }
}
