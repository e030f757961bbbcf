/*
 * In-memory scale color palette with the same fields as the database ScalePalette but with Color
 * values. Four switch-based methods get and set fill and text colors by IntervalOffset, so callers
 * can loop over intervals instead of naming properties. Each method covers the same twelve
 * intervals and throws for any other value.
 */
using Microsoft.Maui.Graphics;
using System;

namespace GuitarFretboard.Models
{
    public class ScalePalette
    {
        public int Id { get; set; }
        public int Order { get; set; }
        public bool IsSystem { get; set; }
        public bool IsPro { get; set; }
        public string SystemName { get; set; }

        /// <summary>
        /// Fill colors read and written by GetColor and SetColor.
        /// </summary>
        public Color UnisonColor { get; set; }
        public Color FlatSecondColor { get; set; }
        public Color SecondColor { get; set; }
        public Color FlatThirdColor { get; set; }
        public Color ThirdColor { get; set; }
        public Color PerfectFourthColor { get; set; }
        public Color TritoneColor { get; set; }
        public Color PerfectFifthColor { get; set; }
        public Color FlatSixthColor { get; set; }
        public Color SixthColor { get; set; }
        public Color FlatSeventhColor { get; set; }
        public Color SeventhColor { get; set; }

        /// <summary>
        /// Text colors read and written by GetTextColor and SetTextColor.
        /// </summary>
        public Color UnisonTextColor { get; set; }
        public Color FlatSecondTextColor { get; set; }
        public Color SecondTextColor { get; set; }
        public Color FlatThirdTextColor { get; set; }
        public Color ThirdTextColor { get; set; }
        public Color PerfectFourthTextColor { get; set; }
        public Color TritoneTextColor { get; set; }
        public Color PerfectFifthTextColor { get; set; }
        public Color FlatSixthTextColor { get; set; }
        public Color SixthTextColor { get; set; }
        public Color FlatSeventhTextColor { get; set; }
        public Color SeventhTextColor { get; set; }
        public bool IsTextColorLinked { get; set; }

        // False, use Standard colors, true, customize color per interval.
        // Note that we add that at the end to avoid updating database
        // so it stays here and not with the other variables.
        public bool IsColorLinked { get; set; }

        /// <summary>
        /// Maps each interval to its fill property; for example, PerfectFifth returns
        /// PerfectFifthColor.
        /// </summary>
        public Color GetColor(IntervalOffset interval)
        {
            switch (interval)
            {
                case IntervalOffset.Unison: return UnisonColor;
                case IntervalOffset.FlatSecond: return FlatSecondColor;
                case IntervalOffset.Second: return SecondColor;
                case IntervalOffset.FlatThird: return FlatThirdColor;
                case IntervalOffset.Third: return ThirdColor;
                case IntervalOffset.PerfectFourth: return PerfectFourthColor;
                case IntervalOffset.Tritone: return TritoneColor;
                case IntervalOffset.PerfectFifth: return PerfectFifthColor;
                case IntervalOffset.FlatSixth: return FlatSixthColor;
                case IntervalOffset.Sixth: return SixthColor;
                case IntervalOffset.FlatSeventh: return FlatSeventhColor;
                case IntervalOffset.Seventh: return SeventhColor;
                // Any IntervalOffset value outside these twelve cases, such as an out-of-range
                // cast integer, throws rather than returning a default color.
                default: throw new ArgumentException("No such interval");
            }
        }

        /// <summary>
        /// Must cover the same cases as GetColor, so a color that is set can always be read back
        /// for the same interval.
        /// </summary>
        public void SetColor(IntervalOffset interval, Color color)
        {
            switch (interval)
            {
                case IntervalOffset.Unison: UnisonColor = color; break;
                case IntervalOffset.FlatSecond: FlatSecondColor = color; break;
                case IntervalOffset.Second: SecondColor = color; break;
                case IntervalOffset.FlatThird: FlatThirdColor = color; break;
                case IntervalOffset.Third: ThirdColor = color; break;
                case IntervalOffset.PerfectFourth: PerfectFourthColor = color; break;
                case IntervalOffset.Tritone: TritoneColor = color; break;
                case IntervalOffset.PerfectFifth: PerfectFifthColor = color; break;
                case IntervalOffset.FlatSixth: FlatSixthColor = color; break;
                case IntervalOffset.Sixth: SixthColor = color; break;
                case IntervalOffset.FlatSeventh: FlatSeventhColor = color; break;
                case IntervalOffset.Seventh: SeventhColor = color; break;
                default: throw new ArgumentException("No such interval");
            }
        }

        /// <summary>
        /// Same mapping as GetColor, but over the text color properties.
        /// </summary>
        public Color GetTextColor(IntervalOffset interval)
        {
            switch (interval)
            {
                case IntervalOffset.Unison: return UnisonTextColor;
                case IntervalOffset.FlatSecond: return FlatSecondTextColor;
                case IntervalOffset.Second: return SecondTextColor;
                case IntervalOffset.FlatThird: return FlatThirdTextColor;
                case IntervalOffset.Third: return ThirdTextColor;
                case IntervalOffset.PerfectFourth: return PerfectFourthTextColor;
                case IntervalOffset.Tritone: return TritoneTextColor;
                case IntervalOffset.PerfectFifth: return PerfectFifthTextColor;
                case IntervalOffset.FlatSixth: return FlatSixthTextColor;
                case IntervalOffset.Sixth: return SixthTextColor;
                case IntervalOffset.FlatSeventh: return FlatSeventhTextColor;
                case IntervalOffset.Seventh: return SeventhTextColor;
                default: throw new ArgumentException("No such interval");
            }
        }

        /// <summary>
        /// Mirrors GetTextColor case for case; when an interval is added, all four switches need
        /// the new case.
        /// </summary>
        public void SetTextColor(IntervalOffset interval, Color color)
        {
            switch (interval)
            {
                case IntervalOffset.Unison: UnisonTextColor = color; break;
                case IntervalOffset.FlatSecond: FlatSecondTextColor = color; break;
                case IntervalOffset.Second: SecondTextColor = color; break;
                case IntervalOffset.FlatThird: FlatThirdTextColor = color; break;
                case IntervalOffset.Third: ThirdTextColor = color; break;
                case IntervalOffset.PerfectFourth: PerfectFourthTextColor = color; break;
                case IntervalOffset.Tritone: TritoneTextColor = color; break;
                case IntervalOffset.PerfectFifth: PerfectFifthTextColor = color; break;
                case IntervalOffset.FlatSixth: FlatSixthTextColor = color; break;
                case IntervalOffset.Sixth: SixthTextColor = color; break;
                case IntervalOffset.FlatSeventh: FlatSeventhTextColor = color; break;
                case IntervalOffset.Seventh: SeventhTextColor = color; break;
                default: throw new ArgumentException("No such interval");
            }
        }
    }
}
