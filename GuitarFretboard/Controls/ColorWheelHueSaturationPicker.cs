/*
 * Draws a circular hue/saturation picker with SkiaSharp and keeps the Hue, Saturation and
 * OutputColor properties in step with a draggable cursor. A touch becomes an angle and a distance
 * from the wheel center, and these become Hue (angle / 360) and Saturation (distance / radius).
 * Changes to Hue, Saturation, size or Padding work the other way: they recompute the center and
 * radius and place the cursor from those values. Both paths set OutputColor to the HSV color at
 * full value and request a redraw. OnPaintSurface then draws everything from the shared center,
 * radius and cursor fields.
 */
using System;
using System.Runtime.CompilerServices;
using GuitarFretboard.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace GuitarFretboard.Controls
{
	internal class ColorWheelHueSaturationPicker : SKCanvasDpView
	{
		/// <summary>
		/// OneWayToSource means the control only pushes the picked color out to a bound source. Hue
		/// and Saturation are the inputs, not this.
		/// </summary>
		public static readonly BindableProperty OutputColorProperty = BindableProperty.Create(
			nameof(OutputColor), typeof(Color), typeof(ColorWheelHueSaturationPicker), Colors.White, BindingMode.OneWayToSource
		);

		public Color OutputColor
		{
			get => (Color)GetValue(OutputColorProperty);
			set => SetValue(OutputColorProperty, value);
		}

		/// <summary>
		/// Hue is a fraction of a full turn from 0 to 1, not degrees. TwoWay lets a bound value
		/// move the cursor and lets a touch write back.
		/// </summary>
		public static readonly BindableProperty HueProperty = BindableProperty.Create(
			nameof(Hue), typeof(float), typeof(ColorWheelHueSaturationPicker), Colors.White.GetHue(), BindingMode.TwoWay
		);

		public float Hue
		{
			get => (float)GetValue(HueProperty);
			set => SetValue(HueProperty, value);
		}

		/// <summary>
		/// Saturation runs from 0 at the wheel center to 1 at the rim.
		/// </summary>
		public static readonly BindableProperty SaturationProperty = BindableProperty.Create(
			nameof(Saturation), typeof(float), typeof(ColorWheelHueSaturationPicker), Colors.White.GetSaturationOfHSV(), BindingMode.TwoWay
		);

		public float Saturation
		{
			get => (float)GetValue(SaturationProperty);
			set => SetValue(SaturationProperty, value);
		}

		public static readonly BindableProperty CursorRadiusProperty = BindableProperty.Create(
			nameof(CursorRadius), typeof(float), typeof(ColorWheelHueSaturationPicker), 10f
		);

		public float CursorRadius
		{
			get => (float)GetValue(CursorRadiusProperty);
			set => SetValue(CursorRadiusProperty, value);
		}

		public static readonly BindableProperty CursorCircleWidthProperty = BindableProperty.Create(
			nameof(CursorCircleWidth), typeof(float), typeof(ColorWheelHueSaturationPicker), 3f
		);

		public float CursorCircleWidth
		{
			get => (float)GetValue(CursorCircleWidthProperty);
			set => SetValue(CursorCircleWidthProperty, value);
		}

		public static readonly BindableProperty CursorBorderWidthProperty = BindableProperty.Create(
			nameof(CursorBorderWidth), typeof(float), typeof(ColorWheelHueSaturationPicker), 1f
		);

		public float CursorBorderWidth
		{
			get => (float)GetValue(CursorBorderWidthProperty);
			set => SetValue(CursorBorderWidthProperty, value);
		}

		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(
			nameof(Padding), typeof(Thickness), typeof(ColorWheelHueSaturationPicker)
		);

		public Thickness Padding
		{
			get => (Thickness)GetValue(PaddingProperty);
			set => SetValue(PaddingProperty, value);
		}

		/// <summary>
		/// Initialize builds these paints once and every paint pass reuses them. Only the shaders
		/// and the selected-color fill are reassigned while drawing.
		/// </summary>
		private SKPaint _hueWheelPaint;
		private SKPaint _saturationWheelPaint;
		private SKPaint _cursorBorderPaint;
		private SKPaint _cursorInsideCirclePaint;
		private SKPaint _cursorSelectedColorPaint;

		/// <summary>
		/// Eight stops for the sweep gradient, filled in by Initialize.
		/// </summary>
		private SKColor[] _hueColors = new SKColor[8];
		/// <summary>
		/// White fading to transparent white. Laid radially over the hue sweep, it whitens the
		/// center (saturation 0) and leaves the pure hue at the rim (saturation 1).
		/// </summary>
		private SKColor[] _saturationColors = new SKColor[] { Colors.White.ToSKColor(), Colors.White.WithAlpha(0).ToSKColor() };

		/// <summary>
		/// Cursor position in the same device-independent units as the wheel. Touches write it, and
		/// so does UpdatePointerLocation.
		/// </summary>
		private float _cursorX;
		private float _cursorY;
		/// <summary>
		/// Center and radius of the largest circle that fits inside the padded area. They are
		/// recomputed whenever the size or Padding changes.
		/// </summary>
		private SKPoint _wheelCenter;
		private float _wheelRadius;

		public ColorWheelHueSaturationPicker()
		{
			// Touch events must be enabled or OnTouch is never called.
			EnableTouchEvents = true;
			Initialize();
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Background and cursor size changes only need a redraw, because the cached geometry
			// is unaffected.
			if (propertyName == VisualElement.BackgroundColorProperty.PropertyName || propertyName == CursorRadiusProperty.PropertyName)
			{
				InvalidateSurface();
			}
			else if (
				propertyName == VisualElement.WidthProperty.PropertyName ||
				propertyName == VisualElement.HeightProperty.PropertyName ||
				propertyName == PaddingProperty.PropertyName ||
				propertyName == HueProperty.PropertyName ||
				propertyName == SaturationProperty.PropertyName
			)
			{
				// Width and Height are not positive before layout, which would give a negative
				// radius, so the geometry waits for a real size. Example: 200x100 with padding 10
				// on every side gives center (100, 50) and radius min(180, 80) / 2 = 40.
				if (Width > 0 && Height > 0)
				{
					_wheelCenter = new SKPoint((float)(Padding.Left + (Width - Padding.Left - Padding.Right) / 2), (float)(Padding.Top + (Height - Padding.Top - Padding.Bottom) / 2));
					_wheelRadius = (float)Math.Min(Width - Padding.Left - Padding.Right, Height - Padding.Top - Padding.Bottom) / 2;
					// Places the cursor from Hue and Saturation, so values that arrive through a
					// binding move it just as a touch does.
					UpdatePointerLocation();

					OutputColor = Color.FromHsv(Hue, Saturation, 1f);

					InvalidateSurface();
				}
			}
			else if (propertyName == CursorBorderWidthProperty.PropertyName)
			{
				// The stroke width was copied into the paint when it was created, so later changes
				// must be pushed in here.
				_cursorBorderPaint.StrokeWidth = CursorBorderWidth;
				InvalidateSurface();
			}
		}

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);

			var canvas = e.Surface.Canvas;

			EnsureScaledToDp(canvas);

			// Falls back to transparent when no background color is set.
			canvas.Clear((BackgroundColor ?? Colors.Transparent).ToSKColor());

			// Draw hue wheel
			_hueWheelPaint.Shader = SKShader.CreateSweepGradient(_wheelCenter, _hueColors);
			// Both shaders are rebuilt on every paint because _wheelCenter and _wheelRadius can
			// change between paints.
			canvas.DrawCircle(_wheelCenter, _wheelRadius, _hueWheelPaint);

			// Draw saturation wheel
			_saturationWheelPaint.Shader = SKShader.CreateRadialGradient(
				_wheelCenter,
				_wheelRadius,
				_saturationColors,
  				SKShaderTileMode.Clamp
			);
			// Drawn second so its white-to-transparent fade sits on top of the hue sweep.
			canvas.DrawCircle(_wheelCenter, _wheelRadius, _saturationWheelPaint);

			// Draw selector
			canvas.DrawCircle(_cursorX, _cursorY, CursorRadius, _cursorInsideCirclePaint);
			// A stroke is centered on its radius, so pulling it in by half the border width puts
			// its outer edge exactly at CursorRadius. With the defaults 10, 3 and 1, the black
			// ring covers radius 9 to 10.
			canvas.DrawCircle(_cursorX, _cursorY, CursorRadius - CursorBorderWidth / 2, _cursorBorderPaint);

			// Draw selected color
			_cursorSelectedColorPaint.Color = OutputColor.ToSKColor();
			// Shrinking by CursorCircleWidth leaves a white ring between the color and the border.
			// With the defaults, white shows from radius 7 to 9 and the color fills the inner 7.
			canvas.DrawCircle(_cursorX, _cursorY, CursorRadius - CursorCircleWidth, _cursorSelectedColorPaint);
		}

		protected override void OnTouch(SKTouchEventArgs e)
		{
			base.OnTouch(e);

			if (e.ActionType == SKTouchAction.Pressed || e.ActionType == SKTouchAction.Released || e.ActionType == SKTouchAction.Moved)
			{
				// Touch locations arrive in pixels, while the wheel geometry comes from Width,
				// Height and Padding in device-independent units, hence the division by Density.
				var x = e.Location.X / Density;
				var y = e.Location.Y / Density;

				var distanceFromCenter = Math.Sqrt(Math.Pow(x - _wheelCenter.X, 2) + Math.Pow(y - _wheelCenter.Y, 2));

				// With y growing downward, Atan2 gives the angle clockwise from the positive x
				// axis in the range -180 to 180, and negative angles are shifted into 0 to 360.
				// Example: a touch up and to the left at 45 degrees gives -135, stored as 225, so
				// Hue is 0.625.
				var angle = (Math.Atan2(y - _wheelCenter.Y, x - _wheelCenter.X) * 180 / Math.PI) % 360;
				if (angle < 0)
				{
					angle = 360 + angle;
				}

				// A change to Hue or Saturation raises OnPropertyChanged, which recomputes
				// OutputColor and the cursor. The cursor is then set again below from the raw
				// touch. A touch half a radius from the center gives Saturation 0.5.
				Hue = (float)(angle / 360);
				// Clamped to 1, so a touch outside the wheel yields full saturation.
				Saturation = (float)Math.Min(distanceFromCenter / _wheelRadius, 1.0);

				OutputColor = Color.FromHsv(Hue, Saturation, 1f); // Keep value constant at fullest

				// Outside the wheel the cursor is pinned to the rim along the same angle, matching
				// the clamped Saturation.
				if (distanceFromCenter > _wheelRadius)
				{
					_cursorX = (float)(_wheelCenter.X + _wheelRadius * Math.Cos(angle * Math.PI / 180));
					_cursorY = (float)(_wheelCenter.Y + _wheelRadius * Math.Sin(angle * Math.PI / 180));
				}
				else
				{
					_cursorX = x;
					_cursorY = y;
				}

				// Marking the event handled lets SkiaSharp keep delivering the Moved and Released
				// events that follow a Pressed.
				e.Handled = true;
				InvalidateSurface();
			}
		}

		private void Initialize()
		{
			// Hues step 0, 360/7, and so on up to 360 across eight stops, so the first and last
			// are both red and the sweep closes without a seam. Saturation 100 and lightness 50
			// give the fully saturated color of each hue.
			for (int i = 0; i < _hueColors.Length; i++)
			{
				// Convert HSL color to RGB for SkiaSharp
				_hueColors[i] = SKColor.FromHsl((i * 360f / 7f), 100, 50);
			}

			_hueWheelPaint = new SKPaint
			{
				IsAntialias = true,
			};

			_saturationWheelPaint = new SKPaint
			{
				IsAntialias = true,
			};

			_cursorBorderPaint = new SKPaint
			{
				Color = Colors.Black.ToSKColor(),
				Style = SKPaintStyle.Stroke,
				StrokeWidth = CursorBorderWidth,
				IsAntialias = true,
			};

			_cursorInsideCirclePaint = new SKPaint
			{
				Color = Colors.White.ToSKColor(),
				Style = SKPaintStyle.Fill,
				IsAntialias = true,
			};

			_cursorSelectedColorPaint = new SKPaint
			{
				Style = SKPaintStyle.Fill,
				IsAntialias = true,
			};

			_wheelCenter = new SKPoint((float)(Padding.Left + (Width - Padding.Left - Padding.Right) / 2), (float)(Padding.Top + (Height - Padding.Top - Padding.Bottom)));
			_wheelRadius = (float)Math.Min(Width - Padding.Left - Padding.Right, Height - Padding.Top - Padding.Bottom) / 2;
		}

		private void UpdatePointerLocation()
		{
			// Reverses the touch mapping. Hue 0.25 gives 90 degrees, which with y downward points
			// straight below the center, and Saturation 0.5 puts the cursor half a radius out.
			var angle = 360f * Hue;
			var distance = Saturation * _wheelRadius;

			_cursorX = (float)(_wheelCenter.X + distance * Math.Cos(angle * Math.PI / 180));
			_cursorY = (float)(_wheelCenter.Y + distance * Math.Sin(angle * Math.PI / 180));
		}
	}
}
