/*
 * Draws a circular progress ring with SkiaSharp. It can show a full background circle in a second
 * color and a foreground arc that starts at the top and sweeps in proportion to Percentage. The
 * bindable properties feed two cached SKPaint objects. OnPropertyChanged copies color, thickness
 * and cap changes into those paints and requests a redraw. OnPaintSurface then draws with those
 * paints and the current size.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
namespace GuitarFretboard.Controls;

  internal class ProgressArc : SKCanvasDpView
  {
    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ProgressArc), Colors.Black);
    public static readonly BindableProperty SecondaryColorProperty = BindableProperty.Create(nameof(SecondaryColor), typeof(Color), typeof(ProgressArc), Colors.White);
    public static readonly BindableProperty ArcThicknessProperty = BindableProperty.Create(nameof(ArcThickness), typeof(float), typeof(ProgressArc), 5f);
    /// <summary>
    /// The default of 100 draws a full ring. Values are not clamped here, so anything outside 0 to
    /// 100 passes straight into the sweep angle.
    /// </summary>
    public static readonly BindableProperty PercentageProperty = BindableProperty.Create(nameof(Percentage), typeof(float), typeof(ProgressArc), 100f);
    public static readonly BindableProperty ShowSecondaryColorProperty = BindableProperty.Create(nameof(ShowSecondaryColor), typeof(bool), typeof(ProgressArc), false);
    public static readonly BindableProperty RoundEndsProperty = BindableProperty.Create(nameof(RoundEnds), typeof(bool), typeof(ProgressArc), true);

    /// <summary>
    /// Foreground arc paint. Kept across draws and updated in place when a bound property changes.
    /// </summary>
    private SKPaint _paint;
    /// <summary>
    /// Background circle paint, used only when ShowSecondaryColor is true.
    /// </summary>
    private SKPaint _secondaryPaint;

    public ProgressArc()
    {
      // Paints are built first because OnPropertyChanged dereferences them when a color, thickness
      // or cap property changes.
      this.InitializePaints();
      this.HorizontalOptions = LayoutOptions.Start;
      this.VerticalOptions = LayoutOptions.Start;
    }

    public Microsoft.Maui.Graphics.Color Color
    {
      get => (Microsoft.Maui.Graphics.Color) this.GetValue(ProgressArc.ColorProperty);
      set => this.SetValue(ProgressArc.ColorProperty, (object) value);
    }

    public Microsoft.Maui.Graphics.Color SecondaryColor
    {
      get => (Microsoft.Maui.Graphics.Color) this.GetValue(ProgressArc.SecondaryColorProperty);
      set => this.SetValue(ProgressArc.SecondaryColorProperty, (object) value);
    }

    public float ArcThickness
    {
      get => (float) this.GetValue(ProgressArc.ArcThicknessProperty);
      set => this.SetValue(ProgressArc.ArcThicknessProperty, (object) value);
    }

    public float Percentage
    {
      get => (float) this.GetValue(ProgressArc.PercentageProperty);
      set => this.SetValue(ProgressArc.PercentageProperty, (object) value);
    }

    public bool ShowSecondaryColor
    {
      get => (bool) this.GetValue(ProgressArc.ShowSecondaryColorProperty);
      set => this.SetValue(ProgressArc.ShowSecondaryColorProperty, (object) value);
    }

    public bool RoundEnds
    {
      get => (bool) this.GetValue(ProgressArc.RoundEndsProperty);
      set => this.SetValue(ProgressArc.RoundEndsProperty, (object) value);
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);
      // These properties change only geometry or visibility, not paint settings, so a redraw is
      // enough.
      if (propertyName == ProgressArc.PercentageProperty.PropertyName || propertyName == VisualElement.WidthProperty.PropertyName || propertyName == VisualElement.HeightProperty.PropertyName || propertyName == ProgressArc.ShowSecondaryColorProperty.PropertyName)
      {
        this.InvalidateSurface();
      }
      else
      {
        if (propertyName == ProgressArc.ColorProperty.PropertyName)
        {
          this._paint.Color = this.Color.ToSKColor();
          this.InvalidateSurface();
          return;
        }
        if (propertyName == ProgressArc.SecondaryColorProperty.PropertyName)
        {
          this._secondaryPaint.Color = this.SecondaryColor.ToSKColor();
          this.InvalidateSurface();
          return;
        }
        if (propertyName == ProgressArc.ArcThicknessProperty.PropertyName)
        {
          // Both paints share one thickness, so the background circle lines up exactly under the
          // arc.
          this._paint.StrokeWidth = this.ArcThickness;
          this._secondaryPaint.StrokeWidth = this.ArcThickness;
          this.InvalidateSurface();
          return;
        }
        // Any other property, such as the layout options set in the constructor, falls out here
        // without a redraw.
        if (propertyName != ProgressArc.RoundEndsProperty.PropertyName)
          return;
        // Only the foreground paint gets the cap setting. The background is a closed circle with
        // no visible ends.
        this._paint.StrokeCap = this.RoundEnds ? SKStrokeCap.Round : SKStrokeCap.Butt;
        this.InvalidateSurface();
      }
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
      base.OnPaintSurface(e);
      SKCanvas canvas = e.Surface.Canvas;
      canvas.Clear();
      this.EnsureScaledToDp(canvas);
      // Width and Height are in device-independent units, and the geometry below is built in those
      // units.
      float width = (float) this.Width;
      float height = (float) this.Height;
      // The stroke is centred on the path, so the rectangle is inset by half the thickness. With
      // width 100 and thickness 10, the rect spans 5 to 95 and the stroke's outer edge reaches 0
      // and 100.
      SKRect rect = SKRect.Create(this.ArcThickness / 2f, this.ArcThickness / 2f, width - this.ArcThickness, height - this.ArcThickness);
      if (this.ShowSecondaryColor)
        canvas.DrawArc(rect, 0.0f, 360f, false, this._secondaryPaint);
      // Example: Percentage 25 gives 0.25 × 360 = 90 degrees. Starting at -90 (the top), the arc
      // ends at the three o'clock point.
      float sweepAngle = this.Percentage / 100f * 360f;
      canvas.DrawArc(rect, -90f, sweepAngle, false, this._paint);
    }

    /// <summary>
    /// Reads the current bindable values, which at construction time are the declared defaults.
    /// </summary>
    private void InitializePaints()
    {
      this._paint = new SKPaint()
      {
        Color = this.Color.ToSKColor(),
        StrokeWidth = this.ArcThickness,
        StrokeCap = this.RoundEnds ? SKStrokeCap.Round : SKStrokeCap.Butt,
        IsStroke = true,
        IsAntialias = true
      };
      this._secondaryPaint = new SKPaint()
      {
        Color = this.SecondaryColor.ToSKColor(),
        StrokeWidth = this.ArcThickness,
        IsStroke = true,
        IsAntialias = true
      };
    }
  }
