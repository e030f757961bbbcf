/*
 * Paints a colour swatch on a Skia canvas in view units: an optional checkerboard first, then the
 * colour over the whole bounds, then the corner mask and border from SKCanvasViewWithBorder.
 * Changes to the colour, to the alpha flag or to any border property invalidate the surface,
 * because the base class never repaints by itself.
 */
using GuitarFretboard.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace GuitarFretboard.Controls;

/// <summary>
/// A colour swatch. With IsAlpha a checkerboard is drawn under the colour, so its transparency
/// shows.
/// </summary>
public class ColorView : SKCanvasViewWithBorder
{
	public static readonly BindableProperty ColorProperty =
		BindableProperty.Create(nameof(Color), typeof(Color), typeof(ColorView), Colors.Transparent);

	public static readonly BindableProperty IsAlphaProperty =
		BindableProperty.Create(nameof(IsAlpha), typeof(bool), typeof(ColorView), false);

	public Color Color
	{
		get => (Color)GetValue(ColorProperty);
		set => SetValue(ColorProperty, value);
	}

	public bool IsAlpha
	{
		get => (bool)GetValue(IsAlphaProperty);
		set => SetValue(IsAlphaProperty, value);
	}

	protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		// The base class's border properties are listed too, because SKCanvasViewWithBorder leaves
		// repainting to subclasses; a property left out here would only show after some other
		// repaint.
		if (propertyName == ColorProperty.PropertyName
		|| propertyName == IsAlphaProperty.PropertyName
		|| propertyName == BorderColorProperty.PropertyName
		|| propertyName == BorderWidthProperty.PropertyName
		|| propertyName == CornerRadiusProperty.PropertyName
		|| propertyName == IsBorderVisibleProperty.PropertyName
		|| propertyName == OutsideBorderMaskColorProperty.PropertyName)
		{
			InvalidateSurface();
		}
	}

	protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		var canvas = e.Surface.Canvas;
		// Scaling first lets bounds be built from Width and Height in view units rather than
		// pixels.
		EnsureScaledToDp(canvas);
		canvas.Clear();

		var bounds = new SKRect(0, 0, (float)Width, (float)Height);

		if (IsAlpha)
		{
			// The checkerboard bitmap is made again on each paint, sized by the display density,
			// and tiled in both directions to fill the bounds.
			using var alphaTilePaint = new SKPaint
			{
				Style = SKPaintStyle.Fill,
				Shader = SKShader.CreateBitmap(SKBitmapExtensions.CreateAlphaBackgroundBitmap(5, Density), SKShaderTileMode.Repeat, SKShaderTileMode.Repeat),
			};
			canvas.DrawRect(bounds, alphaTilePaint);
		}

		// A null Color falls back to transparent, so with IsAlpha only the checkerboard shows, and
		// a half-transparent colour lets it show through.
		using var colorPaint = new SKPaint
		{
			Style = SKPaintStyle.Fill,
			Color = (Color ?? Colors.Transparent).ToSKColor(),
		};
		canvas.DrawRect(bounds, colorPaint);

		// Mask and border go on top of the colour.
		base.OnPaintSurface(e);
	}
}
