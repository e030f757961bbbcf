/*
 * Fills the whole canvas with a linear gradient taken from a bindable Gradient, redrawing whenever
 * that property changes. Start and end points are fractions of the surface, scaled to its pixel
 * size, and a null Gradient skips drawing.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GuitarFretboard.Controls.RectangleGradient;

public class RectangleGradient : SKCanvasView
{
    public static readonly BindableProperty GradientProperty
        = BindableProperty.Create(nameof(Gradient), typeof(Gradient), typeof(RectangleGradient), null, BindingMode.OneWay);

    public Gradient Gradient
    {
        get => (Gradient)GetValue(GradientProperty);
        set => SetValue(GradientProperty, value);
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == GradientProperty.PropertyName)
        {
            InvalidateSurface();
        }
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);

        if (Gradient is null)
        {
            return;
        }

        var canvas = e.Surface.Canvas;
        canvas.Clear();

        using var paint = new SKPaint
        {
            IsAntialias = true
        };

        // Pixel size of the surface; e.g. a 200x100 surface with StartPoint (0,0) and EndPoint
        // (1,1) runs from (0,0) to (200,100).
        var width = e.Info.Width;
        var height = e.Info.Height;

        var start = new SKPoint(width * (float)Gradient.StartPoint.X, height * (float)Gradient.StartPoint.Y);
        var end = new SKPoint(width * (float)Gradient.EndPoint.X, height * (float)Gradient.EndPoint.Y);
        var rect = new SKRect(0, 0, width, height);

        // Colors and offsets come from the same Stops in the same order, so each color matches its
        // offset; Repeat tiling repeats the gradient past the end points.
        paint.Shader = SKShader.CreateLinearGradient(
            start,
            end,
            Gradient.Stops.Select(x => x.Color.ToSKColor()).ToArray(),
            Gradient.Stops.Select(x => (float)x.Offset).ToArray(),
            SKShaderTileMode.Repeat);

        canvas.DrawRect(rect, paint);
    }
}
