using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace GuitarFretboard.Controls;

/// <summary>
/// Draws, over whatever the subclass painted, the corners outside CornerRadius in
/// OutsideBorderMaskColor (the colour behind the view, which makes the view look rounded) and,
/// when IsBorderVisible, a border of BorderWidth along the rounded edge. Subclasses call
/// base.OnPaintSurface after their own drawing. Property changes do not repaint by themselves;
/// subclasses invalidate for the ones they care about.
/// </summary>
public class SKCanvasViewWithBorder : SKCanvasDpView
{
	public static readonly BindableProperty BorderColorProperty =
		BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SKCanvasViewWithBorder), Colors.Black);

	public static readonly BindableProperty BorderWidthProperty =
		BindableProperty.Create(nameof(BorderWidth), typeof(float), typeof(SKCanvasViewWithBorder), 1f);

	public static readonly BindableProperty CornerRadiusProperty =
		BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(SKCanvasViewWithBorder), 0f);

	public static readonly BindableProperty IsBorderVisibleProperty =
		BindableProperty.Create(nameof(IsBorderVisible), typeof(bool), typeof(SKCanvasViewWithBorder), false);

	public static readonly BindableProperty OutsideBorderMaskColorProperty =
		BindableProperty.Create(nameof(OutsideBorderMaskColor), typeof(Color), typeof(SKCanvasViewWithBorder), Colors.Transparent);

	public Color BorderColor
	{
		get => (Color)GetValue(BorderColorProperty);
		set => SetValue(BorderColorProperty, value);
	}

	public float BorderWidth
	{
		get => (float)GetValue(BorderWidthProperty);
		set => SetValue(BorderWidthProperty, value);
	}

	public float CornerRadius
	{
		get => (float)GetValue(CornerRadiusProperty);
		set => SetValue(CornerRadiusProperty, value);
	}

	public bool IsBorderVisible
	{
		get => (bool)GetValue(IsBorderVisibleProperty);
		set => SetValue(IsBorderVisibleProperty, value);
	}

	public Color OutsideBorderMaskColor
	{
		get => (Color)GetValue(OutsideBorderMaskColorProperty);
		set => SetValue(OutsideBorderMaskColorProperty, value);
	}

	protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		base.OnPaintSurface(e);

		var canvas = e.Surface.Canvas;
		// Back to plain view units, whatever extra transform (e.g. Fretboard's zoom) the subclass
		// drew with.
		EnsureScaledToDp(canvas);

		var bounds = new SKRect(0, 0, (float)Width, (float)Height);

		if (CornerRadius > 0)
		{
			using var maskPaint = new SKPaint
			{
				Style = SKPaintStyle.Fill,
				Color = OutsideBorderMaskColor.ToSKColor(),
				IsAntialias = true
			};

			canvas.Save();
			canvas.ClipRoundRect(new SKRoundRect(bounds, CornerRadius), SKClipOperation.Difference, true);
			canvas.DrawRect(bounds, maskPaint);
			canvas.Restore();
		}

		if (IsBorderVisible)
		{
			using var borderPaint = new SKPaint
			{
				Style = SKPaintStyle.Stroke,
				Color = BorderColor.ToSKColor(),
				StrokeWidth = BorderWidth,
				IsAntialias = true
			};

			// The stroke is centred on its path, so the path is inset by half the width to keep
			// the whole border inside the view.
			var half = BorderWidth / 2;
			var borderRect = new SKRect(bounds.Left + half, bounds.Top + half, bounds.Right - half, bounds.Bottom - half);
			var radius = Math.Max(CornerRadius - half, 0);
			canvas.DrawRoundRect(borderRect, radius, radius, borderPaint);
		}
	}
}
