/*
 * Fluent helpers on ScalePalette: one projects the palette into PaletteColor entries, one per
 * interval in IntervalEnumExtensions.Intervals, and the rest set the fill or text color of every
 * interval, of the root, or of the root, third and fifth of a major or minor triad. Each setter
 * changes the palette passed in and returns that same instance so calls can be chained.
 */
using GuitarFretboard.Controls.Palette;
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions
{
    public static class ScalePaletteExtensions
    {
        /// <summary>
        /// Each entry copies the interval's fill and text color and takes its label from
        /// intervalNameMap; ToList builds the list at once rather than lazily.
        /// </summary>
        public static IEnumerable<PaletteColor> ToPaletteColors(this ScalePalette scalePalette, List<string> intervalNameMap)
        {
            return IntervalEnumExtensions.Intervals.Select(x =>
            {
                return new PaletteColor() { 
                    Color = scalePalette.GetColor(x), 
                    TextColor = scalePalette.GetTextColor(x),
                    Text = x.MapToString(intervalNameMap)};
            }).ToList();
        }

        public static ScalePalette WithTextColor(this ScalePalette scalePalette, Color color)
        {
            IntervalEnumExtensions.Intervals.ForEach(x =>
            {
                scalePalette.SetTextColor(x, color);
            });

            // Every With method leaves IsTextColorLinked set to true, whatever it was before the
            // call.
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithColor(this ScalePalette scalePalette, Color color)
        {
            IntervalEnumExtensions.Intervals.ForEach(x =>
            {
                scalePalette.SetColor(x, color);
            });

            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithRootColor(this ScalePalette scalePalette, Color color)
        {
            // Only the unison slot changes; every other interval keeps its color.
            scalePalette.SetColor(IntervalOffset.Unison, color);
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithRootTextColor(this ScalePalette scalePalette, Color color)
        {
            scalePalette.SetTextColor(IntervalOffset.Unison, color);
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithMajorTriadColor(this ScalePalette scalePalette, Color color)
        {
            // The major triad is Unison, Third and PerfectFifth; the minor variants below use
            // FlatThird in place of Third.
            scalePalette.SetColor(IntervalOffset.Unison, color);
            scalePalette.SetColor(IntervalOffset.Third, color);
            scalePalette.SetColor(IntervalOffset.PerfectFifth, color);
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithMajorTriadTextColor(this ScalePalette scalePalette, Color color)
        {
            scalePalette.SetTextColor(IntervalOffset.Unison, color);
            scalePalette.SetTextColor(IntervalOffset.Third, color);
            scalePalette.SetTextColor(IntervalOffset.PerfectFifth, color);
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithMinorTriadColor(this ScalePalette scalePalette, Color color)
        {
            scalePalette.SetColor(IntervalOffset.Unison, color);
            scalePalette.SetColor(IntervalOffset.FlatThird, color);
            scalePalette.SetColor(IntervalOffset.PerfectFifth, color);
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }

        public static ScalePalette WithMinorTriadTextColor(this ScalePalette scalePalette, Color color)
        {
            scalePalette.SetTextColor(IntervalOffset.Unison, color);
            scalePalette.SetTextColor(IntervalOffset.FlatThird, color);
            scalePalette.SetTextColor(IntervalOffset.PerfectFifth, color);
            scalePalette.IsTextColorLinked = true;
            return scalePalette;
        }
    }
}
