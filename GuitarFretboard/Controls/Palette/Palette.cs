/*
 * Draws a horizontal row of equal-width color strips from a bindable list of palette entries, each
 * optionally labelled with centered text. Two paints are created once and reused, with their color
 * changed per strip. Changes to the colors, border visibility or text size trigger a redraw, and a
 * new text size is first copied into the text paint.
 */
using GuitarFretboard.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GuitarFretboard.Controls.Palette;

class Palette : SKCanvasViewWithBorder
{
    public static readonly BindableProperty ColorsProperty =
       BindableProperty.Create(nameof(Colors), typeof(IEnumerable<PaletteColor>), typeof(Palette), default(IEnumerable<PaletteColor>), BindingMode.OneWay);

    public static readonly BindableProperty TextSizeProperty =
      BindableProperty.Create(nameof(TextSize), typeof(float), typeof(Palette), 16f, BindingMode.OneWay);

    /// <summary>
    /// Reused for every strip; only its Color changes between draws.
    /// </summary>
    private SKPaint _colorPaint;
    private SKPaint _textPaint;

    public Palette() => InitializePaints();

    public float TextSize
    {
        get => (float)GetValue(TextSizeProperty);
        set => SetValue(TextSizeProperty, value);
    }

    public IEnumerable<PaletteColor> Colors
    {
        get => (IEnumerable<PaletteColor>)GetValue(ColorsProperty);
        set => SetValue(ColorsProperty, value);
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == ColorsProperty.PropertyName || propertyName == IsBorderVisibleProperty.PropertyName)
        {
            InvalidateSurface();
        }
        else if (propertyName == TextSizeProperty.PropertyName)
        {
            // The text paint keeps its own size, so it is updated before the redraw or labels
            // would keep the old size.
            _textPaint.TextSize = TextSize;
            InvalidateSurface();
        }
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        var canvas = e.Surface.Canvas;
        EnsureScaledToDp(canvas);

        // With no entries, painting returns before the base paint call too.
        if (Colors is null || !Colors.Any())
        {
            return;
        }

        var width = (float)Width;
        var height = (float)Height;

        var count = Colors.Count();
        // Example: a 300-wide view with 4 entries gives 75 per strip, so strips start at 0, 75,
        // 150 and 225, and labels center at 37.5, 112.5 and so on.
        var widthPerColor = width / count;

        var left = 0f;
        foreach (var color in Colors)
        {
            // Draw color
            _colorPaint.Color = color.Color.ToSKColor();
            canvas.DrawRect(left, 0, widthPerColor, height, _colorPaint);

            // Draw text
            if (!string.IsNullOrEmpty(color.Text))
            {
                _textPaint.Color = color.TextColor.ToSKColor();
                canvas.DrawTextCentered(color.Text, left + widthPerColor / 2, height / 2, _textPaint);
            }

            // Advance
            left += widthPerColor;
        }

        // Runs after the strips, so anything the base class draws lands on top of them.
        base.OnPaintSurface(e);
    }

    private void InitializePaints()
    {
        _colorPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        // Takes the TextSize default of 16, since the constructor calls this before any value is
        // set.
        _textPaint = new SKPaint
        {
            TextSize = TextSize,
            Typeface = SKCanvasExtensions.MainTypeface,
            IsAntialias = true
        };
    }
}
