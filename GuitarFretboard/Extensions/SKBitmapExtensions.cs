/*
 * SkiaSharp bitmap helpers: one builds and caches a two-by-two grey and white checkerboard tile,
 * the other copies a rectangle of a bitmap into a new bitmap.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace GuitarFretboard.Extensions
{
    internal static class SKBitmapExtensions
    {
        /// <summary>
        /// Bitmaps are keyed by size and density, and the same cached instance is handed to every
        /// caller with that key, so callers must not dispose or draw on it.
        /// </summary>
        static Dictionary<string, SKBitmap> _alphaBackgroundBitmapCache = new Dictionary<string, SKBitmap>();

        public static SKBitmap CreateAlphaBackgroundBitmap(float size, float density)
        {
            var key = $"{size} {density}";
            if (_alphaBackgroundBitmapCache.ContainsKey(key))
                return _alphaBackgroundBitmapCache[key];

            // Example: size 8 at density 2 gives a 32-pixel square split into four 16-pixel tiles,
            // with the top-left and bottom-right tiles grey on a white background.
            var side = (int)(size * 2 * density);
            var sizeOfTransparencyTile = size * density;
            var backgroundBitmap = new SKBitmap(side, side, false);

            using (var cCanvas = new SKCanvas(backgroundBitmap))
            {
                using (var darkGrey = new SKPaint() { IsAntialias = true })
                {
                    darkGrey.Color = Color.FromArgb("#BFBFBF").ToSKColor();
                    cCanvas.Clear(Colors.White.ToSKColor());
                    cCanvas.DrawRect(0, 0, sizeOfTransparencyTile, sizeOfTransparencyTile, darkGrey);
                    cCanvas.DrawRect(sizeOfTransparencyTile, sizeOfTransparencyTile, sizeOfTransparencyTile, sizeOfTransparencyTile, darkGrey);
                }
            }

            _alphaBackgroundBitmapCache.Add(key, backgroundBitmap);

            return backgroundBitmap;
        }

        public static SKBitmap Subset(this SKBitmap source, SKRectI rect)
        {
            // The caller owns the new bitmap; the target has the rectangle's own width and height,
            // so the copy is one-to-one with no scaling.
            var subBitmap = new SKBitmap(rect.Width, rect.Height, false);
            using (var canvas = new SKCanvas(subBitmap))
            {
                canvas.DrawBitmap(
                    source,
                    rect,
                    new SKRect(0, 0, subBitmap.Width, subBitmap.Height)
                );
                return subBitmap;
            }
        }
    }
}
