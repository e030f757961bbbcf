/*
 * Draws an interactive guitar fretboard with SkiaSharp and turns taps into fret and string
 * locations. MeasureOverride works out the width from fret geometry, using either even spacing or
 * a scale-length curve, and the height from the string count. It stores the unzoomed result in
 * FretboardWidth and FretboardHeight, which painting, hit-testing and snapshots then read, so
 * those depend on a measure having run. OnPropertyChanged sends each property change to a redraw,
 * a remeasure, or an update of one of the SKPaint objects cached by InitializePaints.
 * DrawFretboard paints in a fixed order (board, nut, frets with numbers and inlays, strings, bars,
 * markers, then location overlays), either onto the view scaled by Zoom or onto an off-screen
 * bitmap that becomes PNG bytes. IsLefty mirrors x positions through FlipXByCenter, and tap
 * handling undoes zoom and padding before mapping x to a fret and y to a string band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using GuitarFretboard.Extensions;

namespace GuitarFretboard.Controls.Fretboard;

/// <summary>
/// Drawing works in unzoomed units. Along x come the left padding, an open-string area FretDistance
/// wide, the nut NutWidth wide, the fret zones, a trailing half of the last fret gap and the right
/// padding. Along y come the top padding holding fret numbers, one equal band per string, and the
/// bottom padding holding side dots. Fret number n names the zone that ends at wire n, and fret 0
/// names the open-string area; taps on the nut also count as fret 0.
/// </summary>
class Fretboard : SKCanvasViewWithBorder
{
    /// <summary>
    /// Attaches one TapBehavior whose tap and long-press events both funnel into ExecuteTapCommand,
    /// differing only in the longTap flag.
    /// </summary>
    public Fretboard()
    {
        var tapBehavior = new GuitarFretboard.Behaviors.TapBehavior();
        tapBehavior.Tapped += TapBehavior_Tapped;
        tapBehavior.LongPressed += TapBehaviour_LongPressed;
        Behaviors.Add(tapBehavior);

        // OnPropertyChanged writes straight into these paint objects, so they must exist before
        // any later property assignment reaches it. Their starting colors and sizes come from the
        // property values at this point, which are the defaults.
        InitializePaints();
    }

    /// <summary>
    /// Written by MeasureOverride with the measured, unzoomed size. The snapshot methods,
    /// GetFretStartX, GetFretEndX and tap handling all read these values, so they give meaningful
    /// results only after a measure pass. With the default width of 0 the snapshot bitmap width
    /// computes to 0.
    /// </summary>
    public static readonly BindableProperty FretboardWidthProperty = BindableProperty.Create(nameof(FretboardWidth), typeof(float), typeof(Fretboard), default(float));
    public static readonly BindableProperty FretboardHeightProperty = BindableProperty.Create(nameof(FretboardHeight), typeof(float), typeof(Fretboard), default(float));
    /// <summary>
    /// Positive infinity means no cap. Any finite value replaces the height constraint in
    /// MeasureOverride and also caps the zoomed height it returns.
    /// </summary>
    public static readonly BindableProperty MaxFretboardHeightProperty = BindableProperty.Create(nameof(MaxFretboardHeight), typeof(float), typeof(Fretboard), float.PositiveInfinity);
    /// <summary>
    /// Sets the width of the open-string area before the nut in every mode. With even spacing it is
    /// also every fret gap. With uneven spacing it fixes the scale length so that the gap between
    /// frets 23 and 24 equals this value.
    /// </summary>
    public static readonly BindableProperty FretDistanceProperty = BindableProperty.Create(nameof(FretDistance), typeof(float), typeof(Fretboard), 70f);
    public static readonly BindableProperty FretWidthProperty = BindableProperty.Create(nameof(FretWidth), typeof(float), typeof(Fretboard), 5f);
    public static readonly BindableProperty FretInlayRadiusProperty = BindableProperty.Create(nameof(FretInlayRadius), typeof(float), typeof(Fretboard), 10f);
    public static readonly BindableProperty FretSideDotRadiusProperty = BindableProperty.Create(nameof(FretSideDotRadius), typeof(float), typeof(Fretboard), 5f);
    /// <summary>
    /// Nut thickness in unzoomed units. Fret 1 starts at the nut's right edge, so this width is
    /// added into every wire position from fret 1 onward.
    /// </summary>
    public static readonly BindableProperty NutWidthProperty = BindableProperty.Create(nameof(NutWidth), typeof(float), typeof(Fretboard), 20f);
    /// <summary>
    /// Height of one string band in the desired size. The drawn band is the measured height minus
    /// vertical padding, divided by the string count, so a smaller height constraint squeezes bands
    /// below this value.
    /// </summary>
    public static readonly BindableProperty MaxStringDistanceProperty = BindableProperty.Create(nameof(MaxStringDistance), typeof(float), typeof(Fretboard), 50f);
    public static readonly BindableProperty ShowFretNumbersProperty = BindableProperty.Create(nameof(ShowFretNumbers), typeof(bool), typeof(Fretboard), true);
    public static readonly BindableProperty FretNumberTextSizeProperty = BindableProperty.Create(nameof(FretNumberTextSize), typeof(float), typeof(Fretboard), 16f);
    /// <summary>
    /// Sets the width of the Rectangle and Capsule marker backgrounds and their pie variants, and
    /// is the base for placing badges on them. Unlike the marker height, it is not multiplied by
    /// MarkerSizeScale.
    /// </summary>
    public static readonly BindableProperty MarkerMaxSizeProperty = BindableProperty.Create(nameof(MarkerMaxSize), typeof(float), typeof(Fretboard), 60f);
    /// <summary>
    /// Half of this value is subtracted from the string band to size markers and muted crosses, and
    /// half is added to the badge offset, leaving a gap between markers on neighbouring strings.
    /// </summary>
    public static readonly BindableProperty MarkerVerticalSpacingProperty = BindableProperty.Create(nameof(MarkerVerticalSpacing), typeof(float), typeof(Fretboard), 10f);
    public static readonly BindableProperty MarkerTextScaleProperty = BindableProperty.Create(nameof(MarkerTextScale), typeof(float), typeof(Fretboard), .5f);
    public static readonly BindableProperty MarkerBorderWidthScaleProperty = BindableProperty.Create(nameof(MarkerBorderWidthScale), typeof(float), typeof(Fretboard), .1f);
    public static readonly BindableProperty MarkerBadgeTextScaleProperty = BindableProperty.Create(nameof(MarkerBadgeTextScale), typeof(float), typeof(Fretboard), .7f);
    public static readonly BindableProperty MarkerBadgeBorderWidthScaleProperty = BindableProperty.Create(nameof(MarkerBadgeBorderWidthScale), typeof(float), typeof(Fretboard), .1f);
    /// <summary>
    /// Multiplies the marker diameter derived from the string band. Text, border and badge sizes
    /// follow because they are derived from that diameter.
    /// </summary>
    public static readonly BindableProperty MarkerSizeScaleProperty = BindableProperty.Create(nameof(MarkerSizeScale), typeof(float), typeof(Fretboard), 1f);
    public static readonly BindableProperty MarkerTextBackgroundPaddingScaleProperty = BindableProperty.Create(nameof(MarkerTextBackgroundPaddingScale), typeof(float), typeof(Fretboard), .1f);
    public static readonly BindableProperty InlaysTypeProperty = BindableProperty.Create(nameof(InlaysType), typeof(InlaysType), typeof(Fretboard), InlaysType.Dots);
    public static readonly BindableProperty FretColorProperty = BindableProperty.Create(nameof(FretColor), typeof(Color), typeof(Fretboard), Colors.Silver);
    public static readonly BindableProperty NutColorProperty = BindableProperty.Create(nameof(NutColor), typeof(Color), typeof(Fretboard), Colors.White);
    public static readonly BindableProperty BoardColorProperty = BindableProperty.Create(nameof(BoardColor), typeof(Color), typeof(Fretboard), Color.FromArgb("#835151"));
    public static readonly BindableProperty InlaysColorProperty = BindableProperty.Create(nameof(InlaysColor), typeof(Color), typeof(Fretboard), Color.FromArgb("#FFAADB"));
    public static readonly BindableProperty FretSideDotColorProperty = BindableProperty.Create(nameof(FretSideDotColor), typeof(Color), typeof(Fretboard), Colors.Black);
    public static readonly BindableProperty FretNumberTextColorProperty = BindableProperty.Create(nameof(FretNumberTextColor), typeof(Color), typeof(Fretboard), Colors.Black);
    public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(Fretboard));
    public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(Fretboard));
    public static readonly BindableProperty MarkersProperty = BindableProperty.Create(nameof(Markers), typeof(IEnumerable<Marker>), typeof(Fretboard));
    public static readonly BindableProperty FretLocationOverlaysProperty = BindableProperty.Create(nameof(FretLocationOverlays), typeof(IEnumerable<FretboardLocationOverlay>), typeof(Fretboard));
    /// <summary>
    /// The default list is created once when the property is registered, so every Fretboard that
    /// keeps the default shares the same instance. A fret present in both lists gets only the
    /// one-dot inlay, because DrawFretboard checks OneDotFrets first.
    /// </summary>
    public static readonly BindableProperty OneDotFretsProperty = BindableProperty.Create(nameof(OneDotFrets), typeof(IEnumerable<int>), typeof(Fretboard), new List<int> { 3, 5, 7, 9, 15, 17, 19, 21 });
    public static readonly BindableProperty TwoDotFretsProperty = BindableProperty.Create(nameof(TwoDotFrets), typeof(IEnumerable<int>), typeof(Fretboard), new List<int> { 12, 24 });
    /// <summary>
    /// The default is six visible strings with gauges from 2 to 9 1/3, which DrawFretboard uses
    /// directly as stroke widths. Index 0 is drawn at the top. The list is built once in the static
    /// initializer and shared by every instance that keeps the default.
    /// </summary>
    public static readonly BindableProperty StringsProperty = BindableProperty.Create(nameof(Strings), typeof(List<FretboardString>), typeof(Fretboard), new List<float> { 2, 2 + 4f / 9, 3 + 5f / 9, 5 + 1f / 3, 7 + 1f / 9, 9 + 1f / 3 }.Select(x => new FretboardString { IsVisible = true, Gauge = x, Color = Color.FromArgb("#80FFFFFF") }).ToList());
    public static readonly BindableProperty NumberOfFretsProperty = BindableProperty.Create(nameof(NumberOfFrets), typeof(int), typeof(Fretboard), 24);
    public static readonly BindableProperty IsLeftyProperty = BindableProperty.Create(nameof(IsLefty), typeof(bool), typeof(Fretboard), false);
    public static readonly BindableProperty ZoomProperty = BindableProperty.Create(nameof(Zoom), typeof(float), typeof(Fretboard), 1f);
    /// <summary>
    /// The default leaves no side padding and 20 units above and below: the top band holds fret
    /// numbers and the bottom band holds side dots. This property hides the base Padding, so code
    /// in this class always reads this value.
    /// </summary>
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Fretboard), new Thickness(0, 20, 0, 20));
    public static readonly BindableProperty CanDrawProperty = BindableProperty.Create(nameof(CanDraw), typeof(bool), typeof(Fretboard), true);
    public static readonly BindableProperty BarsProperty = BindableProperty.Create(nameof(Bars), typeof(IEnumerable<Bar>), typeof(Fretboard));
    /// <summary>
    /// Sets the fret at which the distance from the nut reaches half the scale length, since
    /// CalculateFretPositionFromNut(L, HalfStringFret) equals L − L/2. It shapes positions only
    /// when IsFretsDistanceEven is false.
    /// </summary>
    public static readonly BindableProperty HalfStringFretProperty = BindableProperty.Create(nameof(HalfStringFret), typeof(int), typeof(Fretboard), 20);
    /// <summary>
    /// When true, every fret is exactly FretDistance apart. When false, positions come from the
    /// exponential scale-length formula, so gaps shrink toward higher frets.
    /// </summary>
    public static readonly BindableProperty IsFretsDistanceEvenProperty = BindableProperty.Create(nameof(IsFretsDistanceEven), typeof(bool), typeof(Fretboard), true);
    
    /// <summary>
    /// Paints are created once in InitializePaints and reused for every frame and snapshot. Those
    /// tied to one styling property are kept current by OnPropertyChanged. The string, marker,
    /// badge, bar, cross and overlay paints are recolored and resized during each DrawFretboard
    /// call and keep the last drawn item's values between calls.
    /// </summary>
    SKPaint _nutPaint;
    SKPaint _fretPaint;
    SKPaint _fretNumberPaint;
    SKPaint _stringPaint;
    SKPaint _boardPaint;
    SKPaint _inlaysPaint;
    SKPaint _fretSideDotPaint;
    SKPaint _markerFillPaint;
    SKPaint _markerStrokePaint;
    SKPaint _markerTextPaint;
    SKPaint _markerTextBackgroundPaint;
    SKPaint _markerBadgeTextPaint;
    SKPaint _markerBadgeStrokePaint;
    SKPaint _markerBadgeFillPaint;
    SKPaint _fretMarkerOverlayPaint;
    SKPaint _borderPaint;
    SKPaint _barPaint;
    SKPaint _mutedCrossPaint;

    public float MaxFretboardHeight
    {
        get => (float)GetValue(MaxFretboardHeightProperty);
        set => SetValue(MaxFretboardHeightProperty, value);
    }

    public float FretDistance
    {
        get => (float)GetValue(FretDistanceProperty);
        set => SetValue(FretDistanceProperty, value);
    }

    public float FretWidth
    {
        get => (float)GetValue(FretWidthProperty);
        set => SetValue(FretWidthProperty, value);
    }

    public float FretInlayRadius
    {
        get => (float)GetValue(FretInlayRadiusProperty);
        set => SetValue(FretInlayRadiusProperty, value);
    }

    public float FretSideDotRadius
    {
        get => (float)GetValue(FretSideDotRadiusProperty);
        set => SetValue(FretSideDotRadiusProperty, value);
    }

    public float NutWidth
    {
        get => (float)GetValue(NutWidthProperty);
        set => SetValue(NutWidthProperty, value);
    }

    public float MaxStringDistance
    {
        get => (float)GetValue(MaxStringDistanceProperty);
        set => SetValue(MaxStringDistanceProperty, value);
    }

    public bool ShowFretNumbers
    {
        get => (bool)GetValue(ShowFretNumbersProperty);
        set => SetValue(ShowFretNumbersProperty, value);
    }

    public float FretNumberTextSize
    {
        get => (float)GetValue(FretNumberTextSizeProperty);
        set => SetValue(FretNumberTextSizeProperty, value);
    }

    public float MarkerMaxSize
    {
        get => (float)GetValue(MarkerMaxSizeProperty);
        set => SetValue(MarkerMaxSizeProperty, value);
    }

    public float MarkerVerticalSpacing
    {
        get => (float)GetValue(MarkerVerticalSpacingProperty);
        set => SetValue(MarkerVerticalSpacingProperty, value);
    }

    public float MarkerTextScale
    {
        get => (float)GetValue(MarkerTextScaleProperty);
        set => SetValue(MarkerTextScaleProperty, value);
    }

    public float MarkerBorderWidthScale
    {
        get => (float)GetValue(MarkerBorderWidthScaleProperty);
        set => SetValue(MarkerBorderWidthScaleProperty, value);
    }

    public float MarkerBadgeTextScale
    {
        get => (float)GetValue(MarkerBadgeTextScaleProperty);
        set => SetValue(MarkerBadgeTextScaleProperty, value);
    }

    public float MarkerBadgeBorderWidthScale
    {
        get => (float)GetValue(MarkerBadgeBorderWidthScaleProperty);
        set => SetValue(MarkerBadgeBorderWidthScaleProperty, value);
    }

    public float MarkerSizeScale
    {
        get => (float)GetValue(MarkerSizeScaleProperty);
        set => SetValue(MarkerSizeScaleProperty, value);
    }

    public float MarkerTextBackgroundPaddingScale
    {
        get => (float)GetValue(MarkerTextBackgroundPaddingScaleProperty);
        set => SetValue(MarkerTextBackgroundPaddingScaleProperty, value);
    }

    public InlaysType InlaysType
    {
        get => (InlaysType)GetValue(InlaysTypeProperty);
        set => SetValue(InlaysTypeProperty, value);
    }

    public Color FretColor
    {
        get => (Color)GetValue(FretColorProperty);
        set => SetValue(FretColorProperty, value);
    }

    public Color NutColor
    {
        get => (Color)GetValue(NutColorProperty);
        set => SetValue(NutColorProperty, value);
    }

    public Color BoardColor
    {
        get => (Color)GetValue(BoardColorProperty);
        set => SetValue(BoardColorProperty, value);
    }

    public Color InlaysColor
    {
        get => (Color)GetValue(InlaysColorProperty);
        set => SetValue(InlaysColorProperty, value);
    }

    public Color FretSideDotColor
    {
        get => (Color)GetValue(FretSideDotColorProperty);
        set => SetValue(FretSideDotColorProperty, value);
    }

    public Color FretNumberTextColor
    {
        get => (Color)GetValue(FretNumberTextColorProperty);
        set => SetValue(FretNumberTextColorProperty, value);
    }

    public ICommand TapCommand
    {
        get => (ICommand)GetValue(TapCommandProperty);
        set => SetValue(TapCommandProperty, value);
    }

    public ICommand LongPressCommand
    {
        get => (ICommand)GetValue(LongPressCommandProperty);
        set => SetValue(LongPressCommandProperty, value);
    }

    public IEnumerable<Marker> Markers
    {
        get => (IEnumerable<Marker>)GetValue(MarkersProperty);
        set => SetValue(MarkersProperty, value);
    }

    public IEnumerable<FretboardLocationOverlay> FretLocationOverlays
    {
        get => (IEnumerable<FretboardLocationOverlay>)GetValue(FretLocationOverlaysProperty);
        set => SetValue(FretLocationOverlaysProperty, value);
    }

    public IEnumerable<int> OneDotFrets
    {
        get => (IEnumerable<int>)GetValue(OneDotFretsProperty);
        set => SetValue(OneDotFretsProperty, value);
    }

    public IEnumerable<int> TwoDotFrets
    {
        get => (IEnumerable<int>)GetValue(TwoDotFretsProperty);
        set => SetValue(TwoDotFretsProperty, value);
    }

    public List<FretboardString> Strings
    {
        get => (List<FretboardString>)GetValue(StringsProperty);
        set => SetValue(StringsProperty, value);
    }

    public int NumberOfFrets
    {
        get => (int)GetValue(NumberOfFretsProperty);
        set => SetValue(NumberOfFretsProperty, value);
    }

    public bool IsLefty
    {
        get => (bool)GetValue(IsLeftyProperty);
        set => SetValue(IsLeftyProperty, value);
    }

    public float Zoom
    {
        get => (float)GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    public float FretboardWidth
    {
        get => (float)GetValue(FretboardWidthProperty);
        set => SetValue(FretboardWidthProperty, value);
    }

    public float FretboardHeight
    {
        get => (float)GetValue(FretboardHeightProperty);
        set => SetValue(FretboardHeightProperty, value);
    }

    /// <summary>
    /// Declared with new so this class has its own bindable padding with a non-zero default. Code
    /// that reads Padding through the base type gets the base member instead.
    /// </summary>
    public new Thickness Padding
    {
        get => (Thickness)GetValue(PaddingProperty);
        set => SetValue(PaddingProperty, value);
    }

    public bool CanDraw
    {
        get => (bool)GetValue(CanDrawProperty);
        set => SetValue(CanDrawProperty, value);
    }

    public bool IsFretsDistanceEven
    {
        get => (bool)GetValue(IsFretsDistanceEvenProperty);
        set => SetValue(IsFretsDistanceEvenProperty, value);
    }

    public int HalfStringFret
    {
        get => (int)GetValue(HalfStringFretProperty);
        set => SetValue(HalfStringFretProperty, value);
    }

    public IEnumerable<Bar> Bars
    {
        get => (IEnumerable<Bar>)GetValue(BarsProperty);
        set => SetValue(BarsProperty, value);
    }

    /// <summary>
    /// Renders the whole board off screen at the requested pixel height, optionally adds a title
    /// strip above it, and returns PNG bytes. The intermediate bitmaps are disposed on return.
    /// </summary>
    public byte[] Snapshot(int heightResolution, string title = null)
    {
        using var bitmap = TakeSnapshot(heightResolution);

        using var bitmapWithTitle = AddTitleToBitmap(bitmap, title);

        var encodedData = bitmapWithTitle.Encode(SKEncodedImageFormat.Png, 100);
        return encodedData.ToArray();
    }

    /// <summary>
    /// startX and endX are unzoomed fretboard coordinates, in the same units as FretboardWidth.
    /// They become pixel columns through the ratio of bitmap width to FretboardWidth, and the crop
    /// keeps the full height.
    /// </summary>
    public byte[] SnapshotRange(int heightResolution, float startX, float endX, string title = null)
    {
        using var bitmap = TakeSnapshot(heightResolution);

        var imageRangeFrom = (int)(0);
        var imageRangeTo = (int)(bitmap.Height);

        // With FretboardWidth 1805 and a bitmap 3610 pixels wide, startX 90 maps to column 180 and
        // endX 300 maps to column 600.
        var startPixel = (int)(bitmap.Width * (startX / FretboardWidth));
        var endPixel = (int)(bitmap.Width * (endX / FretboardWidth));

        using var newBitmap = bitmap.Subset(new SKRectI(startPixel, imageRangeFrom, endPixel, imageRangeTo));

        using var bitmapWithTitle = AddTitleToBitmap(newBitmap, title);

        var encodedData = bitmapWithTitle.Encode(SKEncodedImageFormat.Png, 100);
        return encodedData.ToArray();
    }

    /// <summary>
    /// Crops the snapshot from the start of fromFret's zone to toFret's wire, using the same x
    /// helpers that overlays follow.
    /// </summary>
    public byte[] SnapshotFretRange(int heightResolution, int fromFret, int toFret, string title = null)
    {
        using var bitmap = TakeSnapshot(heightResolution);

        var startX = GetFretStartX(fromFret);
        var endX = GetFretEndX(toFret);
        
        var imageRangeFrom = (int)(0);
        var imageRangeTo = (int)(bitmap.Height);

        // GetFretStartX and GetFretEndX already return mirrored x when IsLefty, which puts the end
        // left of the start. The two are swapped so the crop's left edge stays the smaller value:
        // 1715 and 1505 give a span from 1505 to 1715 before pixel scaling.
        var startPixel = (int)(bitmap.Width * ((IsLefty ? endX : startX) / FretboardWidth));
        var endPixel = (int)(bitmap.Width * ((IsLefty ? startX : endX) / FretboardWidth));

        using var newBitmap = bitmap.Subset(new SKRectI(startPixel, imageRangeFrom, endPixel, imageRangeTo));

        using var bitmapWithTitle = AddTitleToBitmap(newBitmap, title);

        var encodedData = bitmapWithTitle.Encode(SKEncodedImageFormat.Png, 100);
        return encodedData.ToArray();
    }

    /// <summary>
    /// Returns the left edge of a fret's zone: the previous wire, moved past the nut for fret 1
    /// because fret 0's x is the nut's left edge. With even spacing, default sizes and no side
    /// padding, fret 1 starts at 70 + 20 = 90, and fret 0 starts at the left padding.
    /// </summary>
    public float GetFretStartX(int fret)
    {
        var scaleLength = CalculateScaleLength(FretDistance);
        var fretX = GetFretXByNumber(scaleLength, fret - 1);
        
        if (fret == 1)
        {
            fretX += NutWidth;
        }
        
        return FlipXByCenter(fretX, FretboardWidth, IsLefty);
    }

    /// <summary>
    /// Returns the x of the wire itself, so fret 0 gives the nut's left edge. With default even
    /// spacing, fret 3 gives 90 + 3 × 70 = 300 before mirroring.
    /// </summary>
    public float GetFretEndX(int fret)
    {
        var scaleLength = CalculateScaleLength(FretDistance);
        var fretX = GetFretXByNumber(scaleLength, fret);
     
        return FlipXByCenter(fretX, FretboardWidth, IsLefty);
    }

    /// <summary>
    /// Computes the desired size from fret geometry and string count, stores the unzoomed result
    /// for painting, hit-testing and snapshots, and reports the zoomed size to the layout.
    /// </summary>
    protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
    {
        // A finite MaxFretboardHeight replaces the parent's height constraint outright, even when
        // the parent offers more room.
        if (MaxFretboardHeight != double.PositiveInfinity)
        {
            heightConstraint = MaxFretboardHeight;
        }

        // With no strings, zero frets or a negative constraint, the base measurement is returned
        // and the stored sizes keep their earlier values.
        if (Strings == null || Strings.Count == 0
        || NumberOfFrets == 0
        || widthConstraint < 0 || heightConstraint < 0)
        {
            return base.MeasureOverride(widthConstraint, heightConstraint);
        }

        var desiredWidth = CalculateFretboardWidth();
        // Six strings at the default 50-unit spacing plus 20 units of padding top and bottom give
        // 340, which is then limited by the height constraint.
        var desiredFretboardHeight = Padding.Top + Padding.Bottom + Strings.Count * MaxStringDistance;
        var desiredHeight = Math.Min(desiredFretboardHeight, heightConstraint);
        
        // These setters go through bindable properties, but neither name is handled in
        // OnPropertyChanged, so storing them triggers no further measure or redraw.
        FretboardWidth = (float)desiredWidth;
        FretboardHeight = (float)desiredHeight;

        if (desiredWidth * Zoom == double.NaN)
        {
            Sentry.SentrySdk.CaptureException(new Exception($"Fretboard.OnMeasure DesiredWIdth {desiredWidth} Zoom {Zoom}"));
            return base.MeasureOverride(widthConstraint, heightConstraint);
        }

        // Default settings give 1805 by 340 at Zoom 1 and 3610 by 680 at Zoom 2. The zoomed height
        // is capped once more by MaxFretboardHeight.
        return new Size(desiredWidth * Zoom, Math.Min(desiredHeight * Zoom, MaxFretboardHeight));
    }

    /// <summary>
    /// Sorts property changes into redraw only, remeasure only, or a cached paint update followed
    /// by a redraw. A property absent from every branch, such as CanDraw, the two commands or the
    /// stored FretboardWidth and FretboardHeight, causes no work here. A new drawing property
    /// therefore has to be added to one of these lists.
    /// </summary>
    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Properties in this group are read fresh during DrawFretboard, so invalidating the
        // surface is all they need.
        if (propertyName == FretInlayRadiusProperty.PropertyName
        || propertyName == FretSideDotRadiusProperty.PropertyName
        || propertyName == MarkersProperty.PropertyName
        || propertyName == MarkerMaxSizeProperty.PropertyName
        || propertyName == MarkerVerticalSpacingProperty.PropertyName
        || propertyName == BackgroundColorProperty.PropertyName
        || propertyName == FretLocationOverlaysProperty.PropertyName
        || propertyName == SKCanvasViewWithBorder.CornerRadiusProperty.PropertyName
        || propertyName == SKCanvasViewWithBorder.IsBorderVisibleProperty.PropertyName
        || propertyName == MarkerTextScaleProperty.PropertyName
        || propertyName == OneDotFretsProperty.PropertyName
        || propertyName == TwoDotFretsProperty.PropertyName
        || propertyName == MarkerBorderWidthScaleProperty.PropertyName
        || propertyName == IsLeftyProperty.PropertyName
        || propertyName == MarkerBadgeBorderWidthScaleProperty.PropertyName
        || propertyName == MarkerBadgeTextScaleProperty.PropertyName
        || propertyName == PaddingProperty.PropertyName
        || propertyName == MarkerSizeScaleProperty.PropertyName
        || propertyName == MarkerTextBackgroundPaddingScaleProperty.PropertyName
        || propertyName == InlaysTypeProperty.PropertyName
        || propertyName == BarsProperty.PropertyName
        || propertyName == ShowFretNumbersProperty.PropertyName)
        {
            // Padding is part of both measured sizes, so it asks for a new measure as well.
            if (propertyName == PaddingProperty.PropertyName)
                InvalidateMeasure();
            InvalidateSurface();
        }
        else if (propertyName == MaxStringDistanceProperty.PropertyName
        || propertyName == FretDistanceProperty.PropertyName
        || propertyName == NumberOfFretsProperty.PropertyName
        || propertyName == StringsProperty.PropertyName
        || propertyName == MaxFretboardHeightProperty.PropertyName
        || propertyName == IsFretsDistanceEvenProperty.PropertyName
        || propertyName == HalfStringFretProperty.PropertyName
        || propertyName == NutWidthProperty.PropertyName)
        {
            // These properties change the desired size: fret count, spacing, nut, strings and
            // height limit all feed MeasureOverride.
            InvalidateMeasure();
        }
        else if (propertyName == FretWidthProperty.PropertyName)
        {
            // The paints were created once with construction-time values, so each styling property
            // stored inside a paint has its own branch that copies the new value in before
            // redrawing.
            _fretPaint.StrokeWidth = FretWidth;
            InvalidateSurface();
        }
        else if (propertyName == FretNumberTextSizeProperty.PropertyName)
        {
            _fretNumberPaint.TextSize = FretNumberTextSize;
            InvalidateSurface();
        }
        else if (propertyName == FretColorProperty.PropertyName)
        {
            _fretPaint.Color = FretColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == NutColorProperty.PropertyName)
        {
            _nutPaint.Color = NutColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == BoardColorProperty.PropertyName)
        {
            _boardPaint.Color = BoardColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == InlaysColorProperty.PropertyName)
        {
            _inlaysPaint.Color = InlaysColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == FretSideDotColorProperty.PropertyName)
        {
            _fretSideDotPaint.Color = FretSideDotColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == FretNumberTextColorProperty.PropertyName)
        {
            _fretNumberPaint.Color = FretNumberTextColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == SKCanvasViewWithBorder.BorderColorProperty.PropertyName)
        {
            _borderPaint.Color = BorderColor.ToSKColor();
            InvalidateSurface();
        }
        else if (propertyName == SKCanvasViewWithBorder.BorderWidthProperty.PropertyName)
        {
            _borderPaint.StrokeWidth = BorderWidth;
            InvalidateSurface();
        }
        else if (propertyName == ZoomProperty.PropertyName)
        {
            // Zoom scales the size reported by MeasureOverride as well as the canvas, so it needs
            // a remeasure rather than only a redraw.
            InvalidateMeasure();
        }
    }

    /// <summary>
    /// Creates every cached paint. Paints tied to a single property take its current value here and
    /// are updated later in OnPropertyChanged; the rest get only style and antialiasing and receive
    /// colors and widths during drawing.
    /// </summary>
    void InitializePaints()
    {
        _nutPaint = new SKPaint
        {
            Color = NutColor.ToSKColor(),
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _fretPaint = new SKPaint
        {
            Color = FretColor.ToSKColor(),
            Style = SKPaintStyle.Stroke,
            StrokeWidth = FretWidth,
            StrokeCap = SKStrokeCap.Round,
            IsAntialias = true
        };

        // Stroke width, color and dash effect change per string within one draw pass.
        _stringPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            IsAntialias = true
        };

        _boardPaint = new SKPaint
        {
            Color = BoardColor.ToSKColor(),
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _inlaysPaint = new SKPaint
        {
            Color = InlaysColor.ToSKColor(),
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _fretSideDotPaint = new SKPaint
        {
            Color = FretSideDotColor.ToSKColor(),
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _fretNumberPaint = new SKPaint
        {
            Color = FretNumberTextColor.ToSKColor(),
            TextSize = FretNumberTextSize,
            Typeface = SKCanvasExtensions.MainTypeface,
            IsAntialias = true
        };

        // Marker paints receive sizes once per draw pass, since every marker shares the same
        // diameter, and receive colors per marker.
        _markerFillPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _markerStrokePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            IsAntialias = true
        };

        _markerBadgeStrokePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            IsAntialias = true
        };

        _markerBadgeFillPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _markerTextPaint = new SKPaint
        {
            Typeface = SKCanvasExtensions.MainTypeface,
            IsAntialias = true
        };

        _markerTextBackgroundPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };

        _markerBadgeTextPaint = new SKPaint
        {
            Typeface = SKCanvasExtensions.MainTypeface,
            IsAntialias = true
        };

        _fretMarkerOverlayPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true
        };
        
        _borderPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = BorderColor.ToSKColor(),
            StrokeWidth = BorderWidth,
            IsAntialias = true
        };
        
        _barPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            IsAntialias = true
        };
        
        // The round cap gives the two strokes of the muted cross rounded ends.
        _mutedCrossPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            IsAntialias = true,
            StrokeCap = SKStrokeCap.Round
        };
    }

    /// <summary>
    /// Passes the raw tap coordinates on unchanged; conversion to board units happens in
    /// ExecuteTapCommand.
    /// </summary>
    void TapBehavior_Tapped(double x, double y)
    {
        ExecuteTapCommand(x, y, false);
    }

    void TapBehaviour_LongPressed(double x, double y)
    {
        ExecuteTapCommand(x, y, true);
    }

    /// <summary>
    /// Maps a view point to a fret and a string and runs TapCommand or LongPressCommand with a
    /// FretboardLocation. Points outside the board run nothing.
    /// </summary>
    void ExecuteTapCommand(double x, double y, bool longTap)
    {
        // Uses the stored measured height, the same height OnPaintSurface hands to DrawFretboard,
        // so the hit bands line up with the drawn string bands.
        var fretboardHeight = (float)FretboardHeight - (float)Padding.Top - (float)Padding.Bottom;
        var fretboardWidth = (float)CalculateFretboardWidth();
        
        // Divides out the canvas zoom, subtracts the left padding, then mirrors the result across
        // the computed board width when IsLefty.
        x = FlipXByCenter((float)(x / Zoom - Padding.Left), fretboardWidth, IsLefty);
        y = (float)(y / Zoom - Padding.Top);

        int selectedFret;
        // A point left of the padding gives -1, which the bounds check below rejects.
        if (x < 0)
        {
            selectedFret = -1;
        }
        else if (x < FretDistance + NutWidth)
        {
            // The open-string area and the nut together map to fret 0; with defaults that is any x
            // below 90.
            selectedFret = 0;
        }
        else if (IsFretsDistanceEven)
        {
            // Zones after the nut are FretDistance wide, and zone n ends at wire n. With defaults,
            // x 100 gives 10 / 70 → 0, plus 1, so fret 1; x 170 gives 80 / 70 → 1, plus 1, so fret
            // 2.
            selectedFret = (int)((x - FretDistance - NutWidth) / FretDistance) + 1;
        }
        else
        {
            // The distance past the nut's right edge is inverted through the scale-length formula
            // in GetSelectedFret.
            selectedFret = GetSelectedFret((float)x - FretDistance - NutWidth);
        }
            
        int selectedString;
        if (y < 0)
        {
            selectedString = -1;
        }
        else
        {
            // Each string owns an equal band. With a measured height of 340 and 20 units of
            // padding top and bottom, the bands are 50 tall, so y 130 becomes 110 and falls in
            // band 2.
            selectedString = (int)((y) / (fretboardHeight / Strings.Count));
        }

        // Only frets 0 through NumberOfFrets and existing string indexes pass. Taps in the
        // trailing half-gap after the last wire, in the top padding or below the last band are
        // dropped; with defaults, x 1800 gives fret 25.
        if (selectedFret >= 0 && selectedFret <= NumberOfFrets && selectedString >= 0 && selectedString < Strings.Count)
        {
            var location = new FretboardLocation
            {
                Fret = selectedFret,
                String = selectedString
            };

            if (longTap)
            {
                // The null-conditional calls mean an unset command ignores the gesture.
                LongPressCommand?.Execute(location);
            }
            else
            {
                TapCommand?.Execute(location);
            }
        }
    }

    /// <summary>
    /// Paints the live view: the canvas is scaled and cleared, then the board is drawn with the
    /// stored measured height.
    /// </summary>
    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        // When CanDraw is false the method returns before clearing or drawing, and the base
        // handler does not run either.
        if (!CanDraw)
            return;

        var canvas = e.Surface.Canvas;

        EnsureScaledToDp(canvas);
        // Scaling by Zoom here matches the zoomed size reported by MeasureOverride, so
        // DrawFretboard keeps working in unzoomed units.
        canvas.Scale(Zoom);
        // A null BackgroundColor clears to transparent.
        canvas.Clear(BackgroundColor is not { } ? Colors.Transparent.ToSKColor() : BackgroundColor.ToSKColor());

        // Passes FretboardHeight, the possibly clamped measured height, so string bands shrink
        // when MaxFretboardHeight or the parent limits the height.
        DrawFretboard(canvas, FretboardHeight);

        // The base handler runs only after the fretboard is on the canvas.
        base.OnPaintSurface(e);
    }

    /// <summary>
    /// Mirrors x across the vertical line at half of width: with width 1805, x 90 becomes 1715.
    /// When flip is false x passes through unchanged, so callers can apply it unconditionally.
    /// </summary>
    float FlipXByCenter(float x, float width, bool flip)
    {
        if (!flip)
        {
            return x;
        }

        return width - x;
    }

    /// <summary>
    /// Returns the unmirrored x of wire fretNumber. Here 0 means the nut's left edge and -1 means
    /// the start of the open-string area right after the left padding.
    /// </summary>
    float GetFretXByNumber(float scaleLength, int fretNumber)
    {
        // These two positions bypass the spacing math; the nut width is added only from fret 1
        // onward.
        if (fretNumber == 0)
            return (float)Padding.Left + FretDistance;
        else if (fretNumber == -1)
            return (float)Padding.Left;

        if (IsFretsDistanceEven)
        {
            // With defaults, fret 1 lies at 0 + 70 + 20 + 70 = 160 and fret 24 at 90 + 1680 =
            // 1770.
            return (float)Padding.Left + FretDistance + NutWidth + (FretDistance * fretNumber);
        }
        else
        {
            // With defaults the scale length is about 4560, so fret 1 sits about 155 past the nut,
            // at about 245, and each higher gap is smaller than the one before.
            return (float)Padding.Left + FretDistance + NutWidth + CalculateFretPositionFromNut(scaleLength, fretNumber);
        }
    }

    /// <summary>
    /// Returns the middle of zone fretNumber, halfway between its wire and the previous one; fret 0
    /// gives the middle of the open-string area. Fret numbers, inlays, markers and bars are all
    /// centered here.
    /// </summary>
    float GetFretCenterXByNumber(float scaleLength, int fretNumber)
    {
        var fretX = GetFretXByNumber(scaleLength, fretNumber);
        
        if (fretNumber == 1)
        {
            // For fret 1 the zone starts at the nut's right edge rather than at fret 0's x, which
            // is the nut's left edge. With defaults the center is 160 − (160 − 90) / 2 = 125.
            return fretX - (fretX - (GetFretXByNumber(scaleLength, fretNumber - 1) + NutWidth)) / 2;
        }
        else
        {
            return fretX - (fretX - GetFretXByNumber(scaleLength, fretNumber - 1)) / 2;
        }
    }
    
    /// <summary>
    /// Draws the whole board for the given total height including padding. Both the live view and
    /// snapshots use it, passing different heights. Nothing is drawn without strings or with zero
    /// frets.
    /// </summary>
    void DrawFretboard(SKCanvas canvas, float fullFretboardHeight)
    {
        if (Strings == null || Strings.Count == 0 || NumberOfFrets == 0)
        {
            return;
        }

        // Height left for the string bands after removing top and bottom padding.
        var fretboardHeight = (float)fullFretboardHeight - (float)Padding.Top - (float)Padding.Bottom;
        var fretboardWidth = (float)CalculateFretboardWidth();
        // The full width minus the side paddings, used as the extent of the board rectangle.
        var boardWidth = (float)(fretboardWidth - Padding.Left - Padding.Right);

        // Mirroring puts the board's left edge at the right padding's width, so the rectangle is
        // placed from Padding.Right instead of being flipped point by point.
        if (IsLefty)
        {
            canvas.DrawRect((float)Padding.Right, (float)Padding.Top, boardWidth, fretboardHeight, _boardPaint);
        }
        else
        {
            canvas.DrawRect((float)Padding.Left, (float)Padding.Top, boardWidth, fretboardHeight, _boardPaint);
        }

        // Computed once per draw and passed to every position helper; with even spacing the
        // helpers ignore it.
        var scaleLength = CalculateScaleLength(FretDistance);

        var nutX = GetFretXByNumber(scaleLength, 0);
        // The nut spans from fret 0's x to NutWidth further right, with both edges mirrored when
        // IsLefty.
        canvas.DrawRect(new SKRect(FlipXByCenter(nutX, fretboardWidth, IsLefty), (float)Padding.Top, FlipXByCenter(nutX + NutWidth, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight), _nutPaint);

        // Fret 0 is the nut, so wires, numbers and inlays start at fret 1.
        for (int fretNumber = 1; fretNumber <= NumberOfFrets; fretNumber++)
        {
            var fretX = GetFretXByNumber(scaleLength, fretNumber);
            var fretCenterX = GetFretCenterXByNumber(scaleLength, fretNumber);

            canvas.DrawLine(FlipXByCenter(fretX, fretboardWidth, IsLefty), (float)Padding.Top, FlipXByCenter(fretX, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight, _fretPaint);

            if (ShowFretNumbers)
            {
                // Numbers sit halfway up the top padding, centered over each zone; with the
                // default padding that is y 10.
                canvas.DrawTextCentered(fretNumber.ToString(), FlipXByCenter(fretCenterX, fretboardWidth, IsLefty), (float)Padding.Top / 2, _fretNumberPaint);
            }

            // Zone width used to size inlays: FretDistance with even spacing, otherwise the
            // distance from the previous wire.
            var fretDistance = IsFretsDistanceEven ? (float)FretDistance : GetFretXByNumber(scaleLength, fretNumber) - GetFretXByNumber(scaleLength, fretNumber - 1);

            // For fret 1 the previous x is the nut's left edge, so the nut width is removed to get
            // the zone width.
            if (!IsFretsDistanceEven && fretNumber == 1)
            {
                fretDistance -= NutWidth;
            }

            // OneDotFrets is checked first, so a fret listed in both collections gets the one-dot
            // inlay.
            if (OneDotFrets?.Contains(fretNumber) == true)
            {
                // One-dot inlays leave 15% of the board height clear above and below. Their
                // half-width is 40% of the zone, so they span 80% of it: a 70-unit zone gives 28
                // on each side of the center.
                var topMargin = fretboardHeight * .15f;
                var inlaysWidth = fretDistance * .4f;

                // A single dot at mid-height serves both dot styles; the two styles differ only on
                // two-dot frets.
                if (InlaysType == InlaysType.Dots
                || InlaysType == InlaysType.HorizontalDots)
                {
                    canvas.DrawCircle(FlipXByCenter(fretCenterX, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight / 2, FretInlayRadius, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Teeth)
                {
                    // Draws a right triangle whose vertical edge is on the right at center +
                    // inlaysWidth and whose base runs 4% above the board's bottom. The hypotenuse
                    // rises from the lower left to the upper right.
                    using var dotsPath = new SKPath();
                    dotsPath.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        }
                    });

                    canvas.DrawPath(dotsPath, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Rectangle)
                {
                    // Spans from topMargin below the board's top to topMargin above its bottom,
                    // centered on the zone.
                    canvas.DrawRect(new SKRect(FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + topMargin, FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight - topMargin), _inlaysPaint);
                }
                else if (InlaysType == InlaysType.RoundedRectangle)
                {
                    canvas.DrawRoundRect(new SKRect(FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + topMargin, FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight - topMargin), FretInlayRadius, FretInlayRadius, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Trapezium)
                {
                    // The right edge is inset by a further 7.5% of the height at top and bottom,
                    // so the right side is shorter than the left.
                    var bottomMargin = topMargin + fretboardHeight * .075f;

                    using var trapeziumPath = new SKPath();
                    trapeziumPath.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + bottomMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight - bottomMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight - topMargin
                        }
                    });
                    
                    canvas.DrawPath(trapeziumPath, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.SharkTeeth)
                {
                    // Like the Teeth triangle, but with two extra points at 60% and 70% of the
                    // height that cut a notch into the slanted side.
                    using var dotsPath = new SKPath();
                    dotsPath.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth * .5f, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight * .6f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight * .7f
                        }
                    });

                    canvas.DrawPath(dotsPath, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Thombus)
                {
                    // A diamond with its four points FretInlayRadius from the zone center at
                    // mid-height.
                    var halfHeight = (float)Padding.Top + fretboardHeight / 2;

                    using var path = new SKPath();
                    path.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - FretInlayRadius, fretboardWidth, IsLefty),
                            Y = halfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = halfHeight - FretInlayRadius
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + FretInlayRadius, fretboardWidth, IsLefty),
                            Y = halfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = halfHeight + FretInlayRadius
                        }
                    });

                    canvas.DrawPath(path, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.VerticalThombus)
                {
                    // A tall diamond reaching from topMargin to topMargin above the bottom,
                    // extending a quarter of the zone width to each side.
                    var halfHeight = (float)Padding.Top + fretboardHeight / 2;
                    var inlaysVerticalWidth = fretDistance / 2 / 2;

                    using var path = new SKPath();
                    path.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysVerticalWidth, fretboardWidth, IsLefty),
                            Y = halfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysVerticalWidth, fretboardWidth, IsLefty),
                            Y = halfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight - topMargin
                        }
                    });

                    canvas.DrawPath(path, _inlaysPaint);
                }

                // The side dot sits at the zone center, halfway down the bottom padding.
                canvas.DrawCircle(FlipXByCenter(fretCenterX, fretboardWidth, IsLefty), (float)fullFretboardHeight - (float)Padding.Bottom / 2, FretSideDotRadius, _fretSideDotPaint);
            }
            else if (TwoDotFrets?.Contains(fretNumber) == true)
            {
                // Two-dot inlays use half the one-dot margin, 7.5% of the height, so the bar
                // shapes reach further up and down.
                var topMargin = fretboardHeight * .075f;
                var inlaysWidth = fretDistance * .4f;

                if (InlaysType == InlaysType.Dots)
                {
                    // Two dots, at one third and two thirds of the string area.
                    canvas.DrawCircle(FlipXByCenter(fretCenterX, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight / 3, FretInlayRadius, _inlaysPaint);
                    canvas.DrawCircle(FlipXByCenter(fretCenterX, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight / 3 * 2, FretInlayRadius, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.HorizontalDots)
                {
                    // Two dots side by side at mid-height, their centers FretInlayRadius +
                    // FretSideDotRadius either side of the zone center. Defaults place them 15
                    // units out, leaving a 10-unit gap.
                    canvas.DrawCircle(FlipXByCenter(fretCenterX - FretInlayRadius - FretSideDotRadius, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight / 2, FretInlayRadius, _inlaysPaint);
                    canvas.DrawCircle(FlipXByCenter(fretCenterX + FretInlayRadius + FretSideDotRadius, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight / 2, FretInlayRadius, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Teeth)
                {
                    using var dotsPath = new SKPath();
                    dotsPath.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        }
                    });

                    canvas.DrawPath(dotsPath, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Rectangle)
                {
                    canvas.DrawRect(new SKRect(FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + topMargin, FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight - topMargin), _inlaysPaint);
                }
                else if (InlaysType == InlaysType.RoundedRectangle)
                {
                    canvas.DrawRoundRect(new SKRect(FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + topMargin, FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty), (float)Padding.Top + fretboardHeight - topMargin), FretInlayRadius, FretInlayRadius, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Trapezium)
                {
                    var bottomMargin = topMargin + fretboardHeight * .075f;

                    using var trapeziumPath = new SKPath();
                    trapeziumPath.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + bottomMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight - bottomMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight - topMargin
                        }
                    });
                    
                    canvas.DrawPath(trapeziumPath, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.SharkTeeth)
                {
                    using var dotsPath = new SKPath();
                    dotsPath.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + topMargin
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight  - fretboardHeight * .04f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysWidth * .5f, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight * .6f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = (float)Padding.Top + fretboardHeight * .7f
                        }
                    });

                    canvas.DrawPath(dotsPath, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.Thombus)
                {
                    // Two diamonds shaped like the one-dot diamond, at one third and two thirds of
                    // the height; both polygons go into one path.
                    var firstHalfHeight = (float)Padding.Top + fretboardHeight / 3;
                    var secondHalfHeight = (float)Padding.Top + fretboardHeight / 3 * 2;

                    using var path = new SKPath();
                    path.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - FretInlayRadius, fretboardWidth, IsLefty),
                            Y = firstHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = firstHalfHeight - FretInlayRadius
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + FretInlayRadius, fretboardWidth, IsLefty),
                            Y = firstHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = firstHalfHeight + FretInlayRadius
                        }
                    });

                    path.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - FretInlayRadius, fretboardWidth, IsLefty),
                            Y = secondHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = secondHalfHeight - FretInlayRadius
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + FretInlayRadius, fretboardWidth, IsLefty),
                            Y = secondHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = secondHalfHeight + FretInlayRadius
                        }
                    });

                    canvas.DrawPath(path, _inlaysPaint);
                }
                else if (InlaysType == InlaysType.VerticalThombus)
                {
                    // Fits two diamonds with three equal gaps of topMargin. For a 300-unit area,
                    // topMargin is 22.5, each diamond is (300 − 67.5) / 2 = 116.25 tall, and their
                    // centers sit 80.625 and 219.375 below the top padding.
                    var inlaysHeihgt = (fretboardHeight - topMargin * 3) * .5f;
                    var firstHalfHeight = (float)Padding.Top + topMargin + inlaysHeihgt * .5f;
                    var secondHalfHeight = (float)Padding.Top + fretboardHeight - topMargin - inlaysHeihgt * .5f;
                    var inlaysVerticalWidth = fretDistance / 2 / 2;

                    using var path = new SKPath();
                    path.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysVerticalWidth, fretboardWidth, IsLefty),
                            Y = firstHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = firstHalfHeight - inlaysHeihgt * .5f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysVerticalWidth, fretboardWidth, IsLefty),
                            Y = firstHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = firstHalfHeight + inlaysHeihgt * .5f
                        }
                    });

                    path.AddPoly(new[] {
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX - inlaysVerticalWidth, fretboardWidth, IsLefty),
                            Y = secondHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = secondHalfHeight - inlaysHeihgt * .5f
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX + inlaysVerticalWidth, fretboardWidth, IsLefty),
                            Y = secondHalfHeight
                        },
                        new SKPoint
                        {
                            X = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty),
                            Y = secondHalfHeight + inlaysHeihgt * .5f
                        }
                    });

                    canvas.DrawPath(path, _inlaysPaint);
                }
                
                // Two side dots, 2 × FretSideDotRadius either side of the zone center, in the
                // bottom padding.
                canvas.DrawCircle(FlipXByCenter(fretCenterX - FretSideDotRadius * 2, fretboardWidth, IsLefty), (float)fullFretboardHeight - (float)Padding.Bottom / 2, FretSideDotRadius, _fretSideDotPaint);
                canvas.DrawCircle(FlipXByCenter(fretCenterX + FretSideDotRadius * 2, fretboardWidth, IsLefty), (float)fullFretboardHeight - (float)Padding.Bottom / 2, FretSideDotRadius, _fretSideDotPaint);
            }
        }

        // Each string is centered in an equal band: 300 units over 6 strings gives 50-unit bands
        // and lines at 25, 75 and so on up to 275 below the top padding. Markers, bars and taps
        // use the same bands.
        var stringSpace = fretboardHeight / Strings.Count;
        var stringPositionCornerOffset = stringSpace / 2f;
        for (int stringIndex = 0; stringIndex < Strings.Count; stringIndex++)
        {
            var s = Strings[stringIndex];

            // A hidden string keeps its band, so the other strings do not move.
            if (!s.IsVisible)
                continue;

            var stringY = (float)Padding.Top + stringPositionCornerOffset + stringIndex * stringSpace;

            // One paint serves all strings, so width, color and dash are set again for each one.
            _stringPaint.StrokeWidth = s.Gauge;
            _stringPaint.Color = s.Color.ToSKColor();

            if (s.IsDashed)
            {
                // Dashes and gaps are each a quarter of FretDistance long, with a phase of half
                // the nut plus an eighth of FretDistance.
                _stringPaint.PathEffect = SKPathEffect.CreateDash(new[] { FretDistance / 4, FretDistance / 4 }, NutWidth / 2 + FretDistance / 8);
            }
            else
            {
                // Clearing the effect matters because the paint is shared: without it, one dashed
                // string would leave every later string dashed too.
                _stringPaint.PathEffect = null;
            }

            // Strings start at the nut's right edge, so the open-string area stays empty.
            canvas.DrawLine(FlipXByCenter(GetFretXByNumber(scaleLength, 0) + NutWidth, fretboardWidth, IsLefty), stringY, FlipXByCenter(GetFretXByNumber(scaleLength, 0) + boardWidth, fretboardWidth, IsLefty), stringY, _stringPaint);

            if (s.IsMutedCrossVisible)
            {
                // The cross is centered on the nut.
                var crossX = FlipXByCenter(GetFretXByNumber(scaleLength, 0) + NutWidth / 2, fretboardWidth, IsLefty);
                // Uses a third of the spaced band: with 50-unit bands and spacing 10 that is 15,
                // giving arms reaching 7.5 from the center and a stroke 4.5 wide.
                var newMarkerMaxSize = (stringSpace - MarkerVerticalSpacing / 2) / 3;
                var crossWidth = newMarkerMaxSize / 2f;
                var circleStrokeWidth = newMarkerMaxSize * .3f;

                _mutedCrossPaint.StrokeWidth = circleStrokeWidth;
                _mutedCrossPaint.Color = s.MutedCrossColor.ToSKColor();

                canvas.DrawLine(crossX - crossWidth, stringY - crossWidth, crossX + crossWidth, stringY + crossWidth, _mutedCrossPaint);
                canvas.DrawLine(crossX - crossWidth, stringY + crossWidth, crossX + crossWidth, stringY - crossWidth, _mutedCrossPaint);
            }
        }

        //Markers
        var newMarkerMaxSize2 = (stringSpace - MarkerVerticalSpacing / 2);
        // Marker diameter is the band minus half the vertical spacing, times MarkerSizeScale:
        // 50-unit bands, spacing 10 and scale 1 give 45 and a radius of 22.5.
        newMarkerMaxSize2 *= MarkerSizeScale;
        var newMarkerRadius = newMarkerMaxSize2 / 2;
                
        // Bars are drawn before markers, so markers on the same fret cover them.
        if (Bars != null)
        {
            // A bar is a stroke as thick as a marker diameter. The paint keeps the default butt
            // cap, so the bar ends exactly at the centers of its first and last strings.
            _barPaint.StrokeWidth = newMarkerMaxSize2;
            
            foreach (var b in Bars)
            {
                if (!b.IsVisible)
                    continue;
                
                var fretX = GetFretXByNumber(scaleLength, b.Fret);
                var fretCenterX = GetFretCenterXByNumber(scaleLength, b.Fret);
                var barX = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty);
                // Bar ends use the same band centers as strings, and a line has no direction, so
                // StartString and EndString may come in either order.
                var barStartY = (float)Padding.Top + stringPositionCornerOffset + b.StartString * stringSpace;
                var barEndY = (float)Padding.Top + stringPositionCornerOffset + b.EndString * stringSpace;
                
                _barPaint.Color = b.Color.ToSKColor();
                
                canvas.DrawLine(barX, barStartY, barX, barEndY, _barPaint);
            }
        }

        if (Markers != null)
        {
            // Sets shared sizes for this pass. With a 45 diameter and default scales, the border
            // is 4.5, the text 22.5, the badge text 15.75 and the badge border 2.25.
            _markerStrokePaint.StrokeWidth = newMarkerMaxSize2 * MarkerBorderWidthScale;
            _markerTextPaint.TextSize = newMarkerMaxSize2 * MarkerTextScale;
            _markerBadgeTextPaint.TextSize = newMarkerRadius * MarkerBadgeTextScale;
            _markerBadgeStrokePaint.StrokeWidth = newMarkerRadius * MarkerBadgeBorderWidthScale;

            // Markers are drawn in enumeration order, so later markers cover earlier ones at the
            // same place.
            foreach (var marker in Markers)
            {
                if (!marker.IsVisible)
                    continue;

                var fretX = GetFretXByNumber(scaleLength, marker.Fret);
                var fretCenterX = GetFretCenterXByNumber(scaleLength, marker.Fret);
                var markerX = FlipXByCenter(fretCenterX, fretboardWidth, IsLefty);
                var stringY = (float)Padding.Top + stringPositionCornerOffset + marker.String * stringSpace;

                //Draw Main Marker
                if (marker.Background != MarkerBackgroundType.None)
                {
                    // The fill and border paints are recolored only when their part is visible,
                    // and each part is drawn only under the same flag, so a color left from an
                    // earlier marker is never painted for them.
                    if (marker.IsFillVisible)
                    {
                        if (!marker.BlendWithBoardColor.HasValue)
                        {
                            _markerFillPaint.Color = marker.Color.ToSKColor();
                        }
                        else
                        {
                            // When BlendWithBoardColor is set, the board color is interpolated
                            // toward the marker color by that amount through InterpolateTo.
                            // Otherwise the marker color is used as is.
                            _markerFillPaint.Color = BoardColor.InterpolateTo(marker.Color, (float)marker.BlendWithBoardColor.Value).ToSKColor();
                        }
                    }

                    if (marker.IsBorderVisible)
                    {
                        if (!marker.BlendWithBoardColor.HasValue)
                        {
                            _markerStrokePaint.Color = marker.BorderColor.ToSKColor();
                        }
                        else
                        {
                            _markerStrokePaint.Color = BoardColor.InterpolateTo(marker.BorderColor, (float)marker.BlendWithBoardColor.Value).ToSKColor();
                        }
                    }

                    if (marker.IsBadgeVisible)
                    {
                        _markerBadgeTextPaint.Color = marker.BadgeTextColor.ToSKColor();
                    }

                    // The circle uses the full diameter; the fill goes down first and the border
                    // over it.
                    if (marker.Background == MarkerBackgroundType.Circle)
                    {
                        if (marker.IsFillVisible)
                        {
                            canvas.DrawCircle(markerX, stringY, newMarkerRadius, _markerFillPaint);
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawCircle(markerX, stringY, newMarkerRadius, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.Rectangle)
                    {
                        // The rectangle is MarkerMaxSize wide and one diameter tall, centered on
                        // the zone; with defaults it is 60 by 45.
                        var markerRect = SKRect.Create(markerX - MarkerMaxSize / 2, stringY - newMarkerRadius, MarkerMaxSize, newMarkerMaxSize2);

                        if (marker.IsFillVisible)
                        {
                            canvas.DrawRect(markerRect, _markerFillPaint);
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawRect(markerRect, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.Square)
                    {
                        // The square is one diameter on each side.
                        var markerRect = SKRect.Create(markerX - newMarkerRadius, stringY - newMarkerRadius, newMarkerMaxSize2, newMarkerMaxSize2);

                        if (marker.IsFillVisible)
                        {
                            canvas.DrawRect(markerRect, _markerFillPaint);
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawRect(markerRect, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.Capsule)
                    {
                        // The capsule is MarkerMaxSize wide with round ends of the marker radius.
                        // x0 and x1 are the arc centers, which with defaults sit 7.5 units left
                        // and right of the marker center.
                        var capsuleWidth = MarkerMaxSize / 2;

                        var x0 = markerX - capsuleWidth + newMarkerRadius;
                        var x1 = markerX + capsuleWidth - newMarkerRadius;

                        using var capsulePath = new SKPath();
                        capsulePath.MoveTo(x0, stringY - newMarkerRadius);
                        capsulePath.LineTo(x1, stringY - newMarkerRadius);
                        // Clockwise small arcs of the marker radius join the straight top and
                        // bottom edges, closing the outline around the right end and then the left
                        // end.
                        capsulePath.ArcTo(newMarkerRadius, newMarkerRadius, 0, SKPathArcSize.Small, SKPathDirection.Clockwise, x1, stringY + newMarkerRadius);
                        capsulePath.LineTo(x0, stringY + newMarkerRadius);
                        capsulePath.ArcTo(newMarkerRadius, newMarkerRadius, 0, SKPathArcSize.Small, SKPathDirection.Clockwise, x0, stringY - newMarkerRadius);
                        capsulePath.Close();

                        if (marker.IsFillVisible)
                        {
                            canvas.DrawPath(capsulePath, _markerFillPaint);
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawPath(capsulePath, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.Pie)
                    {
                        if (marker.IsFillVisible)
                        {
                            // Splits the circle into equal wedges, one per PieColors entry; three
                            // colors give 120 degrees each.
                            var pieceCount = marker.PieColors.Count();
                            var sweepAngle = 360d / pieceCount;


                            var circleRect = SKRect.Create(markerX - newMarkerRadius, stringY - newMarkerRadius, newMarkerMaxSize2, newMarkerMaxSize2);

                            var startAngel = 0d;
                            foreach (var pieceColor in marker.PieColors)
                            {
                                _markerFillPaint.Color = marker.BlendWithBoardColor.HasValue
                                                            ? BoardColor.InterpolateTo(pieceColor, (float)marker.BlendWithBoardColor.Value).ToSKColor()
                                                            : pieceColor.ToSKColor();

                                // The first wedge starts at angle 0, which in Skia is the three
                                // o'clock direction, and the wedges follow clockwise. useCenter
                                // true makes each one a closed wedge.
                                canvas.DrawArc(circleRect, (float)startAngel, (float)sweepAngle, true, _markerFillPaint);

                                startAngel += sweepAngle;
                            }
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawCircle(markerX, stringY, newMarkerRadius, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.SquarePie)
                    {
                        var squareRect = SKRect.Create(markerX - newMarkerRadius, stringY - newMarkerRadius, newMarkerMaxSize2, newMarkerMaxSize2);

                        if (marker.IsFillVisible)
                        {
                            var pieceCount = marker.PieColors.Count();
                            var sweepAngle = 360d / pieceCount;
                            var startAngel = 0d;

                            // Save and Restore keep the clip to the slices, so the border and
                            // everything drawn later are not clipped.
                            canvas.Save();

                            canvas.ClipRect(squareRect);

                            // The slice circle is widened to the square's half diagonal so the
                            // wedges reach the corners: radius 22.5 becomes about 31.8.
                            var radius = (float)Math.Sqrt(2 * Math.Pow(newMarkerRadius, 2));
                            var circleRect = SKRect.Create(markerX - radius, stringY - radius, radius * 2, radius * 2);
                            foreach (var pieceColor in marker.PieColors)
                            {
                                _markerFillPaint.Color = marker.BlendWithBoardColor.HasValue
                                                            ? BoardColor.InterpolateTo(pieceColor, (float)marker.BlendWithBoardColor.Value).ToSKColor()
                                                            : pieceColor.ToSKColor();

                                canvas.DrawArc(circleRect, (float)startAngel, (float)sweepAngle, true, _markerFillPaint);

                                startAngel += sweepAngle;
                            }

                            canvas.Restore();
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawRect(squareRect, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.CapsulePie)
                    {
                        var capsuleWidth = MarkerMaxSize / 2;
                        var x0 = markerX - capsuleWidth + newMarkerRadius;
                        var x1 = markerX + capsuleWidth - newMarkerRadius;

                        using var capsulePath = new SKPath();
                        capsulePath.MoveTo(x0, stringY - newMarkerRadius);
                        capsulePath.LineTo(x1, stringY - newMarkerRadius);
                        capsulePath.ArcTo(newMarkerRadius, newMarkerRadius, 0, SKPathArcSize.Small, SKPathDirection.Clockwise, x1, stringY + newMarkerRadius);
                        capsulePath.LineTo(x0, stringY + newMarkerRadius);
                        capsulePath.ArcTo(newMarkerRadius, newMarkerRadius, 0, SKPathArcSize.Small, SKPathDirection.Clockwise, x0, stringY - newMarkerRadius);
                        capsulePath.Close();

                        if (marker.IsFillVisible)
                        {
                            var pieceCount = marker.PieColors.Count();
                            var sweepAngle = 360d / pieceCount;
                            var startAngel = 0d;

                            canvas.Save();

                            canvas.ClipPath(capsulePath);

                            // The radius is the capsule half-width times √2, about 42.4 with
                            // defaults. That is more than the 30 units to the capsule's farthest
                            // point, so the clipped wedges fill it.
                            var radius = (float)Math.Sqrt(2 * Math.Pow(capsuleWidth, 2));
                            var circleRect = SKRect.Create(markerX - radius, stringY - radius, radius * 2, radius * 2);
                            foreach (var pieceColor in marker.PieColors)
                            {
                                _markerFillPaint.Color = marker.BlendWithBoardColor.HasValue
                                                            ? BoardColor.InterpolateTo(pieceColor, (float)marker.BlendWithBoardColor.Value).ToSKColor()
                                                            : pieceColor.ToSKColor();

                                canvas.DrawArc(circleRect, (float)startAngel, (float)sweepAngle, true, _markerFillPaint);

                                startAngel += sweepAngle;
                            }

                            canvas.Restore();
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawPath(capsulePath, _markerStrokePaint);
                        }
                    }
                    else if (marker.Background == MarkerBackgroundType.RectanglePie)
                    {
                        var markerRect = SKRect.Create(markerX - MarkerMaxSize / 2, stringY - newMarkerRadius, MarkerMaxSize, newMarkerMaxSize2);

                        if (marker.IsFillVisible)
                        {
                            var pieceCount = marker.PieColors.Count();
                            var sweepAngle = 360d / pieceCount;
                            var startAngel = 0d;

                            canvas.Save();

                            canvas.ClipRect(markerRect);

                            // Uses the same wedge approach, clipped to the marker rectangle, with
                            // the radius taken from half of MarkerMaxSize.
                            var radius = (float)Math.Sqrt(2 * Math.Pow(MarkerMaxSize / 2, 2));
                            var circleRect = SKRect.Create(markerX - radius, stringY - radius, radius * 2, radius * 2);
                            foreach (var pieceColor in marker.PieColors)
                            {
                                // Unlike the other pie styles, slices here take PieColors as they
                                // are, without BlendWithBoardColor.
                                _markerFillPaint.Color = pieceColor.ToSKColor();

                                canvas.DrawArc(circleRect, (float)startAngel, (float)sweepAngle, true, _markerFillPaint);

                                startAngel += sweepAngle;
                            }

                            canvas.Restore();
                        }

                        if (marker.IsBorderVisible)
                        {
                            canvas.DrawRect(markerRect, _markerStrokePaint);
                        }
                    }
                }

                //Draw Text
                if (marker.IsTextVisible && !string.IsNullOrWhiteSpace(marker.Text))
                {
                    if (marker.IsTextBackground)
                    {
                        var textRect = new SKRect();
                        _markerTextPaint.MeasureText(marker.Text, ref textRect);

                        // The background box is the measured text bounds grown on each side by
                        // MarkerTextBackgroundPaddingScale times the text height. Text 20 wide and
                        // 16 tall with the default 0.1 gives a 23.2 by 19.2 box around the marker
                        // center.
                        var tBackgroundPadding = textRect.Height * MarkerTextBackgroundPaddingScale;

                        _markerTextBackgroundPaint.Color = marker.TextBackgroundColor.ToSKColor();

                        canvas.DrawRect(markerX - textRect.Width / 2 - tBackgroundPadding, stringY - textRect.Height / 2 - tBackgroundPadding, textRect.Width + tBackgroundPadding * 2, textRect.Height + tBackgroundPadding * 2, _markerTextBackgroundPaint);
                    }

                    _markerTextPaint.Color = marker.TextColor.ToSKColor();

                    // Text is drawn after the shape and its background, so it lies over both.
                    canvas.DrawTextCentered(marker.Text, markerX, stringY, _markerTextPaint);
                }

                //Draw Badge
                if (marker.IsBadgeVisible)
                {
                    // The badge fill and border blend with the board color only when
                    // BadgeBlendWithBoardColorOpacity is set, independently of the marker's own
                    // blend setting.
                    if (!marker.BadgeBlendWithBoardColorOpacity.HasValue)
                    {
                        _markerBadgeFillPaint.Color = marker.BadgeBackgroundColor.ToSKColor();
                    }
                    else
                    {
                        _markerBadgeFillPaint.Color = BoardColor.InterpolateTo(marker.BadgeBackgroundColor, (float)marker.BadgeBlendWithBoardColorOpacity.Value).ToSKColor();
                    }

                    if (marker.IsBadgeBorderVisible)
                    {
                        if (!marker.BadgeBlendWithBoardColorOpacity.HasValue)
                        {
                            _markerBadgeStrokePaint.Color = marker.BadgeBorderColor.ToSKColor();
                        }
                        else
                        {
                            _markerBadgeStrokePaint.Color = BoardColor.InterpolateTo(marker.BadgeBorderColor, (float)marker.BadgeBlendWithBoardColorOpacity.Value).ToSKColor();
                        }
                    }

                    var badgeX = 0f;
                    var badgeY = 0f;

                    // The badge sits half a radius plus half the spacing above or below the
                    // string: a 22.5 radius and spacing 10 put it 16.25 away.
                    if (marker.BadgeVerticalPosition == MarkerBadgeVerticalPosition.Top)
                    {
                        badgeY = stringY - newMarkerRadius / 2 - MarkerVerticalSpacing / 2;
                    }
                    else
                    {
                        badgeY = stringY + newMarkerRadius / 2 + MarkerVerticalSpacing / 2;
                    }

                    // Round and square backgrounds put the badge center on the marker's left or
                    // right edge, one radius from the center.
                    if (marker.Background == MarkerBackgroundType.Circle
                    || marker.Background == MarkerBackgroundType.Square
                    || marker.Background == MarkerBackgroundType.SquarePie
                    || marker.Background == MarkerBackgroundType.Pie)
                    {
                        badgeX = markerX + (marker.BadgeHorizontalPosition == MarkerBadgeHorizontalPosition.Left ? -newMarkerRadius : newMarkerRadius);
                    }
                    else if (marker.Background == MarkerBackgroundType.Rectangle
                    || marker.Background == MarkerBackgroundType.Capsule
                    || marker.Background == MarkerBackgroundType.RectanglePie
                    || marker.Background == MarkerBackgroundType.CapsulePie)
                    {
                        // Wide backgrounds put the badge just inside their left or right end,
                        // MarkerMaxSize / 2 minus radius × MarkerBadgeBorderWidthScale from the
                        // center: 30 − 2.25 = 27.75 with defaults. Any other background, including
                        // None, leaves badgeX at 0.
                        badgeX = markerX + (marker.BadgeHorizontalPosition == MarkerBadgeHorizontalPosition.Left ? -MarkerMaxSize / 2f + newMarkerRadius * MarkerBadgeBorderWidthScale : MarkerMaxSize / 2f - newMarkerRadius * MarkerBadgeBorderWidthScale);
                    }

                    // A circular badge has half the marker radius, 11.25 with defaults.
                    if (marker.BadgeBackground == MarkerBadgeBackgroundType.Circle)
                    {
                        canvas.DrawCircle(badgeX, badgeY, newMarkerRadius / 2, _markerBadgeFillPaint);

                        if (marker.IsBadgeBorderVisible)
                        {
                            canvas.DrawCircle(badgeX, badgeY, newMarkerRadius / 2, _markerBadgeStrokePaint);
                        }
                    }
                    else if (marker.BadgeBackground == MarkerBadgeBackgroundType.Square)
                    {
                        // A square badge is one marker radius on each side, centered on the badge
                        // point.
                        var badgeMarkerRect = SKRect.Create(badgeX - newMarkerRadius / 2, badgeY - newMarkerRadius / 2, newMarkerRadius, newMarkerRadius);

                        canvas.DrawRect(badgeMarkerRect, _markerBadgeFillPaint);

                        if (marker.IsBadgeBorderVisible)
                        {
                            canvas.DrawRect(badgeMarkerRect, _markerBadgeStrokePaint);
                        }
                    }

                    // Badge text is drawn whenever it is non-blank, even if BadgeBackground
                    // matches neither shape.
                    if (!string.IsNullOrWhiteSpace(marker.BadgeText))
                    {
                        canvas.DrawTextCentered(marker.BadgeText, badgeX, badgeY, _markerBadgeTextPaint);
                    }
                }
            }
        }

        //Frets Locations
        if (FretLocationOverlays != null)
        {
            // Overlays are drawn last, so they lie over strings, bars and markers.
            foreach (var fretboardFretLocationOverlay in FretLocationOverlays)
            {
                if (!fretboardFretLocationOverlay.IsVisible)
                    continue;

                // Zone bounds match GetFretStartX: the previous wire, moved past the nut for fret
                // 1. For fret 0 they run from the left padding to the nut's left edge.
                var prevFretX = GetFretXByNumber(scaleLength, fretboardFretLocationOverlay.Fret - 1);
                if (fretboardFretLocationOverlay.Fret == 1)
                {
                    prevFretX += NutWidth;
                }

                var fretX = GetFretXByNumber(scaleLength, fretboardFretLocationOverlay.Fret);

                if (fretboardFretLocationOverlay.Type == FretboardLocationOverlayType.Fill)
                {
                    _fretMarkerOverlayPaint.Color = fretboardFretLocationOverlay.Color.ToSKColor();
                    // The rectangle covers the string's whole band, from its top edge to its
                    // bottom edge, not just the line.
                    canvas.DrawRect(new SKRect(FlipXByCenter(prevFretX, fretboardWidth, IsLefty), (float)Padding.Top + stringSpace * fretboardFretLocationOverlay.String, FlipXByCenter(fretX, fretboardWidth, IsLefty), (float)Padding.Top + stringSpace * fretboardFretLocationOverlay.String + stringSpace), _fretMarkerOverlayPaint);
                }
            }
        }
    }

    /// <summary>
    /// Draws the board into a new bitmap heightResolution pixels tall, keeping the proportions of
    /// the unclamped layout; Zoom and the height limits play no part. The caller owns the returned
    /// bitmap and disposes it.
    /// </summary>
    SKBitmap TakeSnapshot(int heightResolution)
    {
        var cleanFretboardHeight = (float)Padding.Top + (float)Padding.Bottom + Strings.Count * MaxStringDistance;
        // Width follows the ratio of FretboardWidth to the natural height: 1805 by 340 at 680
        // pixels tall gives a bitmap 3610 pixels wide.
        var snapshot = new SKBitmap((int)(heightResolution * (FretboardWidth / cleanFretboardHeight)), heightResolution);

        using var canvas = new SKCanvas(snapshot);

        // A factor of 680 / 340 = 2 turns layout units into pixels.
        var widthRatio = heightResolution / cleanFretboardHeight;

        canvas.Scale(widthRatio);
        canvas.Clear(BackgroundColor is not { } ? Colors.Transparent.ToSKColor() : BackgroundColor.ToSKColor());

        // The natural height is passed instead of FretboardHeight, so every band gets the full
        // MaxStringDistance: (340 − 40) / 6 = 50.
        DrawFretboard(canvas, cleanFretboardHeight);

        return snapshot;
    }

    /// <summary>
    /// Returns a taller bitmap with the title centered in a strip above the source. The strip is
    /// 100 layout units tall, scaled to the snapshot's pixels.
    /// </summary>
    SKBitmap AddTitleToBitmap(SKBitmap source, string title)
    {
        // A blank or null title returns the very same bitmap rather than a copy.
        if (string.IsNullOrWhiteSpace(title))
        {
            return source;
        }

        var cleanFretboardHeight = (float)Padding.Top + (float)Padding.Bottom + Strings.Count * MaxStringDistance;
        var ratio = source.Height / cleanFretboardHeight;
        // A 680-pixel source over the default 340-unit height gives a ratio of 2, a 200-pixel
        // strip and a 100-pixel title font.
        var imageTitleSize = (int)(100f * ratio);

        var newBitmap = new SKBitmap(source.Width, source.Height + imageTitleSize);

        using var newCanvas = new SKCanvas(newBitmap);

        using var markerTitlePaint = new SKPaint
        {
            Color = FretNumberTextColor.ToSKColor(),
            TextSize = imageTitleSize / 2,
            Typeface = SKCanvasExtensions.MainTypeface
        };

        newCanvas.Clear(BackgroundColor is not { } ? Colors.Transparent.ToSKColor() : BackgroundColor.ToSKColor());
        // The source is copied in below the title strip.
        newCanvas.DrawBitmap(source, 0, imageTitleSize);

        var titleWidthRect = new SKRect();
        markerTitlePaint.MeasureText(title, ref titleWidthRect);

        // A title wider than the image is shrunk to 90% of the width: a 1000-pixel title over a
        // 500-pixel image goes from size 100 to 100 × 500 / 1000 × 0.9 = 45.
        if (titleWidthRect.Width > source.Width)
        {
            markerTitlePaint.TextSize = markerTitlePaint.TextSize * source.Width / titleWidthRect.Width * .9f;
        }

        // The title is drawn in FretNumberTextColor, centered at the middle of the strip.
        newCanvas.DrawTextCentered(title, newBitmap.Width / 2, imageTitleSize / 2, markerTitlePaint);

        return newBitmap;
    }

    /// <summary>
    /// Solves for the scale length L that makes the gap between frets 23 and 24 equal
    /// minimumFretDistance, since fret n sits L − L / 2^(n / HalfStringFret) from the nut. With 70
    /// and 20 the two reciprocal powers are about 0.4506 and 0.4353, so L is about 4560.
    /// </summary>
    float CalculateScaleLength(float minimumFretDistance)
    {
        return (float)(minimumFretDistance / ((1d / Math.Pow(2, 23d / HalfStringFret)) - (1d / Math.Pow(2, 24d / (double)HalfStringFret))));
    }

    /// <summary>
    /// Gives the distance from the nut to wire fretNumber: 0 at fret 0, L / 2 at HalfStringFret,
    /// and approaching L for higher frets. With L 4560 and HalfStringFret 20, fret 1 is about 155
    /// and fret 24 about 2575.
    /// </summary>
    float CalculateFretPositionFromNut(float scaleLength, int fretNumber) => (float)(scaleLength - scaleLength / Math.Pow(2, (double)fretNumber / HalfStringFret));

    /// <summary>
    /// Inverts CalculateFretPositionFromNut for a distance x past the nut's right edge and rounds
    /// up, so a point between wires n − 1 and n returns zone n.
    /// </summary>
    int GetSelectedFret(float x)
    {
        var scaleLength = CalculateScaleLength(FretDistance);

        // With defaults, x 100 gives 20 × log2(4560 / 4460) ≈ 0.64, rounded up to 1. x 200 gives
        // about 1.29, so fret 2, whose zone lies between wires at about 155 and 305.
        return (int)Math.Ceiling(HalfStringFret * Math.Log2(scaleLength / (scaleLength - x)));
    }

    /// <summary>
    /// Adds up the total width in layout units: both side paddings, the open-string area and nut,
    /// the distance to the last wire, and half the last gap as a margin after it. Defaults with
    /// even spacing give 0 + 0 + 70 + 20 + 24 × 70 + 35 = 1805.
    /// </summary>
    double CalculateFretboardWidth()
    {
        var fretDistance = FretDistance;

        var desiredWidth = Padding.Left + Padding.Right + fretDistance + NutWidth;

        if (IsFretsDistanceEven)
        {
            desiredWidth += NumberOfFrets * FretDistance + FretDistance / 2;
        }
        else
        {
            var scaleLength = CalculateScaleLength(FretDistance);
            desiredWidth += CalculateFretPositionFromNut(scaleLength, NumberOfFrets);
            // With uneven spacing the trailing margin is half the last gap, about (2575 − 2505) /
            // 2 = 35, so defaults give about 70 + 20 + 2575 + 35 = 2700.
            desiredWidth += (CalculateFretPositionFromNut(scaleLength, NumberOfFrets) - CalculateFretPositionFromNut(scaleLength, NumberOfFrets - 1)) / 2;
        }

        return desiredWidth;
    }
}

