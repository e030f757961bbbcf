/*
 * SkiaSharp text and shape helpers sharing two Roboto typefaces loaded once from embedded
 * resources. WrapText breaks text into lines greedily by measured width, and both
 * MeasureWrappedText and DrawTextWrapped call it, so the measured height and the drawn layout use
 * the same breaks and the same line advance. DrawTextCentered centers one line on a point by its
 * tight glyph bounds, and DrawRoundedRectangleMask paints a frame around an inset rounded
 * rectangle.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace GuitarFretboard.Extensions
{
    internal static class SKCanvasExtensions
    {
        static SKTypeface _typeface;
        static SKTypeface _boldTypeface;

        /// <summary>
        /// The static constructor runs once before first use; the resource names must match the
        /// embedded font paths exactly.
        /// </summary>
        static SKCanvasExtensions()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            _typeface = SKTypeface.FromStream(
                    assembly.GetManifestResourceStream("GuitarFretboard.Resources.SKFonts.Roboto-Regular.ttf")
                );
            _boldTypeface = SKTypeface.FromStream(
                    assembly.GetManifestResourceStream("GuitarFretboard.Resources.SKFonts.Roboto-Bold.ttf")
                );
        }

        public static SKTypeface MainTypeface => _typeface;

        public static SKTypeface BoldTypeface => _boldTypeface;

        public static void DrawTextCentered(this SKCanvas canvas, string text, float x, float y, SKPaint paint)
        {
            SKRect bounds = new SKRect();
            paint.MeasureText(text, ref bounds);

            var w = bounds.Width;
            var h = bounds.Height;

            // Subtracting Left and Top puts the glyph box's corner at the point, and subtracting
            // half the size then centers it; e.g. bounds from Top -10 to Bottom 2 give height 12,
            // so the baseline lands 10 - 6 = 4 units below y.
            x -= bounds.Left;
            y -= bounds.Top;

            x -= w / 2;
            y -= h / 2;

            canvas.DrawText(text, x, y, paint);
        }

        public static SKRect MeasureWrappedText(this SKPaint paint, string text, float width)
		{
            var lines = paint.WrapText(text, width);

            paint.GetFontMetrics(out var metrix);

            // Height is each line's ascent-to-descent span plus leading between lines, the same
            // advance DrawTextWrapped uses; e.g. 3 lines with span 20 and leading 2 give 64.
            return new SKRect(
                0, 
                0,
                width,                 
                lines.Count * (metrix.Descent - metrix.Ascent)  + (lines.Count - 1) * metrix.Leading
            );
        }

        public static List<string> WrapText(this SKPaint paint, string text, float width)
		{
            // Starting with one empty line lets the first word go in without a leading space; a
            // word that does not fit starts a new line, and words are never split, so a single
            // word wider than width stays whole.
            List<string> lines = new List<string>() { string.Empty };
            var words = text.Split(' ');

            for (int i = 0; i < words.Length; i++)
            {
                var tryLine = string.IsNullOrEmpty(lines.Last()) ? words[i] : lines.Last() + " " + words[i];
                var wordWidth = paint.MeasureText(tryLine);
                if (wordWidth > width)
                    lines.Add(words[i]);
                else
                    lines[lines.Count - 1] = tryLine;
            }

            return lines;
        }

        public static void DrawTextWrapped(this SKCanvas canvas, string text, float x, float y, float width, SKPaint paint)
        {            
            var lines = paint.WrapText(text, width);

            paint.GetFontMetrics(out var metrix);
            // Ascent is negative, so subtracting it moves from y, the top of the text block, down
            // to the first baseline.
            var lineY = y - metrix.Ascent;
            var lineHeight = -metrix.Ascent + metrix.Leading + metrix.Descent;

            for (int i = 0; i < lines.Count; i++)
            {
                canvas.DrawText(lines[i], x, lineY, paint);
                lineY += lineHeight;
            }
        }

        /// <summary>
        /// The path runs around the outer rectangle, steps in by inset at mid-height of the left
        /// edge, circles an inset rounded rectangle in the opposite direction and returns the same
        /// way; under Skia's default winding fill the band between the outlines is painted and the
        /// inner rounded area is left unpainted.
        /// </summary>
        public static void DrawRoundedRectangleMask(this SKCanvas canvas, float x, float y, float width, float height, float cornerRadius, float inset, SKPaint paint)
        {
            var path = new SKPath();

            // Begin creating the rounded rectangle path
            path.MoveTo(x, y); // Start at the top-left corner of the rectangle
            path.LineTo(x + width, y); // Top-right corner
            path.LineTo(x + width, y + height); // Bottom-right corner
            path.LineTo(x, y + height); // Bottom-left corner
            path.LineTo(x, y + height / 2);

            // Inset from the left edge
            path.LineTo(x + inset, y + height / 2);
            path.LineTo(x + inset, y + height - inset - cornerRadius);

            // Each ArcTo turns a quarter circle of radius cornerRadius into the next inner edge,
            // so only the inner corners are rounded while the outer corners stay square.
            path.ArcTo(cornerRadius, cornerRadius, 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, x + inset + cornerRadius, y + height - inset);
            path.LineTo(x + width - inset - cornerRadius, y + height - inset);
            path.ArcTo(cornerRadius, cornerRadius, 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, x + width - inset, y + height - inset - cornerRadius);
            path.LineTo(x + width - inset, y + inset + cornerRadius);
            path.ArcTo(cornerRadius, cornerRadius, 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, x + width - inset - cornerRadius, y + inset);
            path.LineTo(x + inset + cornerRadius, y + inset);
            path.ArcTo(cornerRadius, cornerRadius, 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, x + inset, y + inset + cornerRadius);
            path.LineTo(x + inset, y + height / 2);
            path.LineTo(x, y + height / 2);
            path.LineTo(x, y); // Back to the start
            path.Close();
            canvas.DrawPath(path, paint);
        }
    }
}
