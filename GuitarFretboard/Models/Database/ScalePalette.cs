/*
 * SQLite row for a scale color palette. Each of the twelve intervals gets a fill color and a text
 * color, both stored as strings. Two flags control whether colors are linked.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class ScalePalette
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Order { get; set; }
        public bool IsSystem { get; set; }
        public bool IsPro { get; set; }
        public string SystemName { get; set; }

        /// <summary>
        /// Fill colors, one per interval from unison to major seventh, in the same order as the
        /// text colors below.
        /// </summary>
        public string UnisonColor { get; set; }
        public string FlatSecondColor { get; set; }
        public string SecondColor { get; set; }
        public string FlatThirdColor { get; set; }
        public string ThirdColor { get; set; }
        public string PerfectFourthColor { get; set; }
        public string TritoneColor { get; set; }
        public string PerfectFifthColor { get; set; }
        public string FlatSixthColor { get; set; }
        public string SixthColor { get; set; }
        public string FlatSeventhColor { get; set; }
        public string SeventhColor { get; set; }

        /// <summary>
        /// Text colors for the same twelve intervals; IsTextColorLinked sits right after them.
        /// </summary>
        public string UnisonTextColor { get; set; }
        public string FlatSecondTextColor { get; set; }
        public string SecondTextColor { get; set; }
        public string FlatThirdTextColor { get; set; }
        public string ThirdTextColor { get; set; }
        public string PerfectFourthTextColor { get; set; }
        public string TritoneTextColor { get; set; }
        public string PerfectFifthTextColor { get; set; }
        public string FlatSixthTextColor { get; set; }
        public string SixthTextColor { get; set; }
        public string FlatSeventhTextColor { get; set; }
        public string SeventhTextColor { get; set; }
        /// <summary>
        /// A link flag for the text colors alone, stored apart from IsColorLinked.
        /// </summary>
        public bool IsTextColorLinked { get; set; }

        // False, use Standard colors, true, customize color per interval.
        public bool IsColorLinked { get; set; }
    }
}
