/*
 * Draws a gradient bar from InputColor to an end color, with a round cursor the user drags to set
 * Value between 0 and 1, where 1 sits at the left or top edge. In Value mode the bar fades to
 * black and OutputColor is InputColor's hue and saturation at brightness Value; in Alpha mode it
 * fades to transparent over a tiled background and OutputColor is InputColor at opacity Value.
 * Touches compute Value from the cursor, while property changes recompute the cursor from Value or
 * reset the gradient end color, then refresh OutputColor and redraw. All paints are built once
 * during construction and reused by every paint pass.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using GuitarFretboard.Extensions;

namespace GuitarFretboard.Controls.ColorSliderPicker;

class ColorSliderPicker : SKCanvasDpView
{
	/// <summary>
	/// Changing this resets the gradient end color, which depends on it in Alpha mode, and
	/// recomputes OutputColor.
	/// </summary>
	public static readonly BindableProperty InputColorProperty =
		BindableProperty.Create("InputColor", typeof(Color), typeof(ColorSliderPicker), Colors.Black, BindingMode.TwoWay);
	public Color InputColor
	{
		get => (Color)GetValue(InputColorProperty);
		set => SetValue(InputColorProperty, value);
	}

	/// <summary>
	/// OneWayToSource: the control computes this in UpdateOutputColor and pushes it out to the
	/// binding source.
	/// </summary>
	public static readonly BindableProperty OutputColorProperty =
		BindableProperty.Create("OutputColor", typeof(Color), typeof(ColorSliderPicker), Colors.Black, BindingMode.OneWayToSource);
	public Color OutputColor
	{
		get => (Color)GetValue(OutputColorProperty);
		set => SetValue(OutputColorProperty, value);
	}

	public static readonly BindableProperty OrientationProperty =
		BindableProperty.Create("Orientation", typeof(Orientation), typeof(ColorSliderPicker), Orientation.Horizontal, BindingMode.TwoWay);
	public Orientation Orientation
	{
		get => (Orientation)GetValue(OrientationProperty);
		set => SetValue(OrientationProperty, value);
	}

	public static readonly BindableProperty ModeProperty =
		BindableProperty.Create("Mode", typeof(Mode), typeof(ColorSliderPicker), Mode.Value, BindingMode.TwoWay);
	public Mode Mode
	{
		get => (Mode)GetValue(ModeProperty);
		set => SetValue(ModeProperty, value);
	}

	public static readonly BindableProperty CursorRadiusProperty =
		BindableProperty.Create("CursorRadius", typeof(float), typeof(ColorSliderPicker), 10f, BindingMode.TwoWay);
	public float CursorRadius
	{
		get => (float)GetValue(CursorRadiusProperty);
		set => SetValue(CursorRadiusProperty, value);
	}

	public static readonly BindableProperty CursorCircleWidthProperty =
		BindableProperty.Create("CursorCircleWidth", typeof(float), typeof(ColorSliderPicker), 3f, BindingMode.TwoWay);
	public float CursorCircleWidth
	{
		get => (float)GetValue(CursorCircleWidthProperty);
		set => SetValue(CursorCircleWidthProperty, value);
	}

	public static readonly BindableProperty CursorBorderWidthProperty =
		BindableProperty.Create("CursorBorderWidth", typeof(float), typeof(ColorSliderPicker), 1f, BindingMode.TwoWay);
	public float CursorBorderWidth
	{
		get => (float)GetValue(CursorBorderWidthProperty);
		set => SetValue(CursorBorderWidthProperty, value);
	}

	/// <summary>
	/// Also pushed out only; touches set it, clamped to the 0–1 range by keeping the cursor inside
	/// the padded bar.
	/// </summary>
	public static readonly BindableProperty ValueProperty =
		BindableProperty.Create("Value", typeof(float), typeof(ColorSliderPicker), 0f, BindingMode.OneWayToSource);
	public float Value
	{
		get => (float)GetValue(ValueProperty);
		set => SetValue(ValueProperty, value);
	}

	public static readonly BindableProperty CornerRadiusProperty =
		BindableProperty.Create("CornerRadius", typeof(float), typeof(ColorSliderPicker), 0f, BindingMode.TwoWay);
	public float CornerRadius
	{
		get => (float)GetValue(CornerRadiusProperty);
		set => SetValue(CornerRadiusProperty, value);
	}

	/// <summary>
	/// Insets both the drawn bar and the range the cursor may travel.
	/// </summary>
	public static readonly BindableProperty PaddingProperty =
		BindableProperty.Create("Padding", typeof(Thickness), typeof(ColorSliderPicker), null, BindingMode.TwoWay);
	public Thickness Padding
	{
		get => (Thickness)GetValue(PaddingProperty);
		set => SetValue(PaddingProperty, value);
	}

	private SKPaint _gradientPaint;

	private SKPaint _cursorBorderPaint;
	private SKPaint _cursorInsideCirclePaint;
	private SKPaint _cursorSelectedColorPaint;

	private SKPaint _alphaTilePaint;

	/// <summary>
	/// Set only by SetGradientEndColor, from Mode and, in Alpha mode, from InputColor.
	/// </summary>
	private SKColor _gradientEndColor;

	/// <summary>
	/// Cursor center in the same units as Width and Height; stored as absolute coordinates, so it
	/// must be recomputed whenever size, padding or orientation changes.
	/// </summary>
	private float _cursorX;
	private float _cursorY;

	public ColorSliderPicker()
	{
		// Without this, OnTouch is never raised and the slider cannot be dragged.
		EnableTouchEvents = true;

		Initialize();
	}

	protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		if (propertyName == CursorCircleWidthProperty.PropertyName ||
			propertyName == CursorRadiusProperty.PropertyName)
		{
			InvalidateSurface();
		}
		else if (propertyName == CursorBorderWidthProperty.PropertyName)
		{
			// The border paint is created once, so its stroke width must be copied here when the
			// property changes.
			_cursorBorderPaint.StrokeWidth = CursorBorderWidth;

			InvalidateSurface();
		}
		else if (propertyName == InputColorProperty.PropertyName)
		{
			SetGradientEndColor(Mode);
			UpdateOutputColor();

			InvalidateSurface();
		}
		else if (propertyName == ValueProperty.PropertyName ||
			propertyName == PaddingProperty.PropertyName ||
			propertyName == VisualElement.WidthProperty.PropertyName ||
			propertyName == VisualElement.HeightProperty.PropertyName ||
			propertyName == OrientationProperty.PropertyName)
		{
			// Geometry changes keep Value fixed and move the cursor to match it.
			SetCursorPosition((float)Value);
			UpdateOutputColor();

			InvalidateSurface();
		}
		else if (propertyName == ModeProperty.PropertyName)
		{
			SetGradientEndColor(Mode);

			InvalidateSurface();
		}
	}

	protected override void OnTouch(SKTouchEventArgs e)
	{
		base.OnTouch(e);

		if (e.ActionType == SKTouchAction.Pressed ||
			e.ActionType == SKTouchAction.Released ||
			e.ActionType == SKTouchAction.Moved)
		{
			// Touch locations arrive in pixels; dividing by Density converts them to the units of
			// Width, Height and Padding.
			float x = e.Location.X / Density;
			float y = e.Location.Y / Density;

			float width = (float)Width;
			float height = (float)Height;

			if (Orientation == Orientation.Vertical)
			{
				_cursorX = width / 2;
				_cursorY = Math.Max((float)Padding.Top, Math.Min(height - (float)Padding.Bottom, y));
				// Example: height 200, top and bottom padding 10, touch at y 55 gives Value = 1 -
				// (55 - 10) / 180 = 0.75. When Value changes, assigning it re-enters
				// OnPropertyChanged, which recomputes the same cursor position.
				Value = 1f - ((_cursorY - (float)Padding.Top) / (height - (float)Padding.Top - (float)Padding.Bottom));
			}
			else
			{
				_cursorX = Math.Max((float)Padding.Left, Math.Min(width - (float)Padding.Right, x));
				_cursorY = height / 2;
				// Example: width 300, no padding, touch at x 75 gives Value = 1 - 75 / 300 = 0.75.
				Value = 1f - ((_cursorX - (float)Padding.Left) / (width - (float)Padding.Left - (float)Padding.Right));
			}

			UpdateOutputColor();

			e.Handled = true;

			InvalidateSurface();
		}
	}

	protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		var canvas = e.Surface.Canvas;

		canvas.Clear((BackgroundColor ?? Colors.Transparent).ToSKColor());

		EnsureScaledToDp(canvas);

		float width = (float)Width;
		float height = (float)Height;

		float paddingLeft = (float)Padding.Left;
		float paddingTop = (float)Padding.Top;
		float paddingRight = (float)Padding.Right;
		float paddingBottom = (float)Padding.Bottom;

		float centerX = (width) / 2;
		float centerY = (height) / 2;

		SKRect gradientRect = Orientation == Orientation.Vertical ?
			new SKRect(paddingLeft, paddingTop, width - paddingRight, height - paddingBottom) :
			new SKRect(paddingLeft, paddingTop, width - paddingRight, height - paddingBottom);

		if (Mode == Mode.Alpha)
		{
			// In Alpha mode the tile is drawn first so it shows through the transparent end of the
			// gradient drawn on top.
			canvas.DrawRoundRect(gradientRect, CornerRadius, CornerRadius, _alphaTilePaint);
		}

		SKPoint gradientStart = Orientation == Orientation.Vertical ?
			new SKPoint(centerX, paddingTop) :
			new SKPoint(paddingLeft, centerY);

		SKPoint gradientEnd = Orientation == Orientation.Vertical ?
			new SKPoint(centerX, height - paddingBottom) :
			new SKPoint(width - paddingRight, centerY);

		// The shader is rebuilt on every paint because its endpoints depend on the current size
		// and padding.
		_gradientPaint.Shader = SKShader.CreateLinearGradient(gradientStart, gradientEnd, new[] { InputColor.ToSKColor(), _gradientEndColor }, SKShaderTileMode.Clamp);
		canvas.DrawRoundRect(gradientRect, CornerRadius, CornerRadius, _gradientPaint);

		// The cursor is layered: a white disc, then the alpha tile in Alpha mode, a border ring,
		// and finally the chosen color inset by CursorCircleWidth. With radius 10 and circle width
		// 3, the color disc has radius 7, leaving a white ring 3 wide.
		canvas.DrawCircle(_cursorX, _cursorY, CursorRadius, _cursorInsideCirclePaint);

		if (Mode == Mode.Alpha)
		{
			canvas.DrawCircle(_cursorX, _cursorY, CursorRadius - CursorCircleWidth, _alphaTilePaint);
		}

		// Shrinking the radius by half the stroke width keeps the whole border inside
		// CursorRadius.
		canvas.DrawCircle(_cursorX, _cursorY, CursorRadius - CursorBorderWidth / 2, _cursorBorderPaint);

		_cursorSelectedColorPaint.Color = OutputColor.ToSKColor();
		canvas.DrawCircle(_cursorX, _cursorY, CursorRadius - CursorCircleWidth, _cursorSelectedColorPaint);

		base.OnPaintSurface(e);
	}

	private void Initialize()
	{
		_gradientPaint = new SKPaint()
		{
			IsAntialias = true,
		};
		// Reads CursorBorderWidth at construction, so the default 1 applies; later changes go
		// through OnPropertyChanged.
		_cursorBorderPaint = new SKPaint()
		{
			Color = Colors.Black.ToSKColor(),
			Style = SKPaintStyle.Stroke,
			StrokeWidth = CursorBorderWidth,
			IsAntialias = true,
		};
		_cursorInsideCirclePaint = new SKPaint()
		{
			Color = Colors.White.ToSKColor(),
			Style = SKPaintStyle.Fill,
			IsAntialias = true,
		};
		_cursorSelectedColorPaint = new SKPaint()
		{
			Style = SKPaintStyle.Fill,
			IsAntialias = true,
		};
		// The tile bitmap is built with the Density known at construction and repeats in both
		// directions.
		_alphaTilePaint = new SKPaint()
		{
			Style = SKPaintStyle.Fill,
			IsAntialias = true,
			Shader = SKShader.CreateBitmap(SKBitmapExtensions.CreateAlphaBackgroundBitmap(3, Density), SKShaderTileMode.Repeat, SKShaderTileMode.Repeat),
		};

		// Ensure _cursorX and _cursorY are properly initialized
		SetCursorPosition((float)Value);

		SetGradientEndColor(Mode);
	}

	private void SetCursorPosition(float value)
	{
		float width = (float)Width;
		float height = (float)Height;

		if (Orientation == Orientation.Vertical)
		{
			_cursorX = width / 2;
			// Example: height 200, top and bottom padding 10, Value 0.25 gives y = 10 + 0.75 * 180
			// = 145.
			_cursorY = (float)Padding.Top + (1f - value) * (height - (float)Padding.Top - (float)Padding.Bottom);
		}
		else
		{
			_cursorX = (float)Padding.Left + (1f - value) * (width - (float)Padding.Left - (float)Padding.Right);
			_cursorY = height / 2;
		}
	}

	private void SetGradientEndColor(Mode mode)
	{
		switch (mode)
		{
			case Mode.Value:
				{
					_gradientEndColor = Colors.Black.ToSKColor();
					break;
				}
			case Mode.Alpha:
				{
					// Fading to a transparent copy of InputColor rather than to transparent black
					// keeps the hue along the bar, so only opacity changes.
					_gradientEndColor = InputColor.WithAlpha(0).ToSKColor();
					break;
				}
		}
	}

	private void UpdateOutputColor()
	{
		switch (Mode)
		{
			case Mode.Value:
				{
					// Value becomes the HSV brightness; for pure red, Value 0.5 gives a red at
					// half brightness.
					OutputColor = Color.FromHsv(InputColor.GetHue(), InputColor.GetSaturationOfHSV(), Value);
					break;
				}
			case Mode.Alpha:
				{
					OutputColor = InputColor.WithAlpha(Value);
					break;
				}
		}
	}
}
