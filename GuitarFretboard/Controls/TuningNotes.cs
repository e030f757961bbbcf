/*
 * A SkiaSharp canvas view that draws a sequence of notes as text, each name optionally followed by
 * its octave number in a second paint, wrapping onto new rows when the width runs out. The
 * bindable properties feed two cached paints and the cached note font metrics. OnPropertyChanged
 * keeps these in step and asks for a new measure, a repaint or both. MeasureOverride and
 * OnPaintSurface walk the notes in the same reversed order with the same width and wrap rules, so
 * the measured size should match what is drawn.
 */
using System.Runtime.CompilerServices;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using Microsoft.Maui.Controls;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using Size = Microsoft.Maui.Graphics.Size;

namespace GuitarFretboard.Controls;

internal class TuningNotes : SKCanvasDpView
{
    /// <summary>
    /// Null by default, so a fresh control measures through the base class and paints nothing until
    /// notes are set.
    /// </summary>
    public static readonly BindableProperty NotesProperty = BindableProperty.Create(
        nameof(Notes),
        typeof(IEnumerable<NoteWithEnharmonicAndOctave>),
        typeof(TuningNotes),
        null);

    public IEnumerable<NoteWithEnharmonicAndOctave> Notes
    {
        set => SetValue(NotesProperty, value);
        get => (IEnumerable<NoteWithEnharmonicAndOctave>) GetValue(NotesProperty);
    }
    
    public static readonly BindableProperty NoteTextSizeProperty = BindableProperty.Create(
        nameof(NoteTextSize),
        typeof(float),
        typeof(TuningNotes),
        16f);

    public float NoteTextSize
    {
        set => SetValue(NoteTextSizeProperty, value);
        get => (float) GetValue(NoteTextSizeProperty);
    }
    
    public static readonly BindableProperty NoteTextColorProperty = BindableProperty.Create(
        nameof(NoteTextColor),
        typeof(Color),
        typeof(TuningNotes),
        Colors.Black);

    public Color NoteTextColor
    {
        set => SetValue(NoteTextColorProperty, value);
        get => (Color) GetValue(NoteTextColorProperty);
    }
    
    public static readonly BindableProperty OctaveTextSizeProperty = BindableProperty.Create(
        nameof(OctaveTextSize),
        typeof(float),
        typeof(TuningNotes),
        14f);

    public float OctaveTextSize
    {
        set => SetValue(OctaveTextSizeProperty, value);
        get => (float) GetValue(OctaveTextSizeProperty);
    }
    
    public static readonly BindableProperty OctaveTextColorProperty = BindableProperty.Create(
        nameof(OctaveTextColor),
        typeof(Color),
        typeof(TuningNotes),
        Colors.Black);

    public Color OctaveTextColor
    {
        set => SetValue(OctaveTextColorProperty, value);
        get => (Color) GetValue(OctaveTextColorProperty);
    }
    
    public static readonly BindableProperty NoteSpacingProperty = BindableProperty.Create(
        nameof(NoteSpacing),
        typeof(float),
        typeof(TuningNotes),
        6f);

    public float NoteSpacing
    {
        set => SetValue(NoteSpacingProperty, value);
        get => (float) GetValue(NoteSpacingProperty);
    }
    
    public static readonly BindableProperty OctaveSpacingProperty = BindableProperty.Create(
        nameof(OctaveSpacing),
        typeof(float),
        typeof(TuningNotes),
        1f);

    public float OctaveSpacing
    {
        set => SetValue(OctaveSpacingProperty, value);
        get => (float) GetValue(OctaveSpacingProperty);
    }
    
    public static readonly BindableProperty ShowOctavesProperty = BindableProperty.Create(
        nameof(ShowOctaves),
        typeof(bool),
        typeof(TuningNotes),
        true);
    
    public bool ShowOctaves
    {
        set => SetValue(ShowOctavesProperty, value);
        get => (bool) GetValue(ShowOctavesProperty);
    }
    
    /// <summary>
    /// No default value is given, so the default of the NotesType type applies until bound.
    /// </summary>
    public static readonly BindableProperty NotesTypeProperty = BindableProperty.Create(
        nameof(NotesType),
        typeof(NotesType),
        typeof(TuningNotes));
    
    public NotesType NotesType
    {
        set => SetValue(NotesTypeProperty, value);
        get => (NotesType) GetValue(NotesTypeProperty);
    }
    
    /// <summary>
    /// Created once in the constructor and changed in place when the text size or color properties
    /// change; both paints are used for measuring as well as drawing.
    /// </summary>
    private SKPaint _noteTextPaint;
    /// <summary>
    /// Cached from the note paint and refreshed whenever NoteTextSize changes; row height and the
    /// text baseline come from these metrics alone, for octave text as well.
    /// </summary>
    private SKFontMetrics _noteTextFontMetrics;
    
    private SKPaint _octaveTextPaint;

    /// <summary>
    /// The paints start from the properties' default values, because no bound values have been
    /// applied yet when the constructor runs.
    /// </summary>
    public TuningNotes()
    {
        _noteTextPaint = new SKPaint
        {
            TextSize = NoteTextSize,
            Typeface = SKCanvasExtensions.MainTypeface,
            Color = NoteTextColor.ToSKColor(),
            IsAntialias = true
        };
        
        _octaveTextPaint = new SKPaint
        {
            TextSize = OctaveTextSize,
            Typeface = SKCanvasExtensions.MainTypeface,
            Color = OctaveTextColor.ToSKColor(),
            IsAntialias = true
        };

        _noteTextPaint.GetFontMetrics(out _noteTextFontMetrics);
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        // These properties change only the layout, not the paints. A new measure pass is asked for,
        // and a repaint too, as the measured size may stay the same.
        if (propertyName == NoteSpacingProperty.PropertyName
            || propertyName == OctaveSpacingProperty.PropertyName
            || propertyName == NotesProperty.PropertyName
            || propertyName == ShowOctavesProperty.PropertyName
            || propertyName == NotesTypeProperty.PropertyName
            || propertyName == OctaveSpacingProperty.PropertyName)
        {
            InvalidateMeasure();
            InvalidateSurface();
        }
        else if (propertyName == NoteTextSizeProperty.PropertyName)
        {
            _noteTextPaint.TextSize = NoteTextSize;
            _noteTextPaint.GetFontMetrics(out _noteTextFontMetrics);

            InvalidateMeasure();
        }
        else if (propertyName == OctaveTextSizeProperty.PropertyName)
        {
            _octaveTextPaint.TextSize = OctaveTextSize;
            
            InvalidateMeasure();
        }
        else if (propertyName == NoteTextColorProperty.PropertyName)
        {
            _noteTextPaint.Color = NoteTextColor.ToSKColor();
            
            InvalidateSurface();
        }
        else if (propertyName == OctaveTextColorProperty.PropertyName)
        {
            _octaveTextPaint.Color = OctaveTextColor.ToSKColor();
            
            InvalidateSurface();
        }
    }

    /// <summary>
    /// Returns the base size when there are no notes or a constraint is negative; otherwise it
    /// returns the widest row and the row height times the row count.
    /// </summary>
    protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
    {
        if (Notes == null || !Notes.Any() || widthConstraint < 0 || heightConstraint < 0)
        {
            return base.MeasureOverride(widthConstraint, heightConstraint);
        }
            
        // Ascent is negative in Skia, so its negation plus descent and leading gives a positive
        // line height.
        var rowHeight = -_noteTextFontMetrics.Ascent + _noteTextFontMetrics.Descent +
                        _noteTextFontMetrics.Leading;
            
        var requiredWidth = 0f;
        var currentWidth = 0f;
        var requiredHeight = 0f;
        var first = true;
        var noteBounds = new SKRect();
        var octaveBounds = new SKRect();

        // Each note's width is its name's ink width, plus the octave width and OctaveSpacing when
        // octaves are shown, plus NoteSpacing before every note but the first.
        foreach (var note in Notes.Reverse())
        {
            _noteTextPaint.MeasureText(NotesType.GetNameForNote(note), ref noteBounds);
            _octaveTextPaint.MeasureText(note.Octave.ToString(), ref octaveBounds);

            var width = noteBounds.Width;

            if (ShowOctaves)
            {
                width += octaveBounds.Width + OctaveSpacing;
            }

            if (!first)
            {
                width += NoteSpacing;
            }

            // When a note does not fit, it starts a new row, and the spacing before it is dropped.
            // Example with a width of 100, notes 40 wide and spacing 6: rows fill 40, then 86, the
            // third note needs 46 and wraps to a row of 40, so the result is 86 wide and two rows
            // high.
            if (currentWidth + width > widthConstraint)
            {
                currentWidth = first ? width : width - NoteSpacing;
                requiredHeight += rowHeight;
            }
            else
            {
                currentWidth += width;
                first = false;
            }
                
            requiredWidth = Math.Max(requiredWidth, currentWidth);
        }
            
        // Adds the last row, which the loop never counts because it only adds height when it
        // wraps.
        requiredHeight += rowHeight;
            
        return new Size(requiredWidth, requiredHeight);
    }
        
    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);
            
        // An empty sequence still clears the canvas, but a null one leaves the surface untouched.
        if (Notes == null)
        {
            return;
        }

        var canvas = e.Surface.Canvas;
        EnsureScaledToDp(canvas);
            
        // Clears to the background color or to transparent, so text from an earlier frame does not
        // show through.
        canvas.Clear(
            (BackgroundColor == null ? Colors.Transparent : BackgroundColor).ToSKColor());

        var x = 0f;
        var y = 0f;
            
        var rowHeight = -_noteTextFontMetrics.Ascent + _noteTextFontMetrics.Descent + _noteTextFontMetrics.Leading;

        var first = true;
        var noteBounds = new SKRect();
        var octaveBounds = new SKRect();

        foreach (var note in Notes.Reverse())
        {
            _noteTextPaint.MeasureText(NotesType.GetNameForNote(note), ref noteBounds);
            _octaveTextPaint.MeasureText(note.Octave.ToString(), ref octaveBounds);

            var width = noteBounds.Width;

            if (ShowOctaves)
            {
                width += octaveBounds.Width + OctaveSpacing;
            }

            if (!first)
            {
                width += NoteSpacing;
            }

            // Wraps against the control's laid-out Width, using the same width sum as
            // MeasureOverride; a wrapped note starts at x = 0 without the preceding NoteSpacing.
            if (x + width > Width)
            {
                x = 0;
                y += rowHeight;
            }
            else if (first)
            {
                first = false;
            }
            else
            {
                x += NoteSpacing;
            }
                
            // Subtracting noteBounds.Left puts the left edge of the ink at x, and subtracting the
            // negative ascent puts the baseline one ascent below the row top.
            canvas.DrawText(NotesType.GetNameForNote(note), x - noteBounds.Left, y - _noteTextFontMetrics.Ascent, _noteTextPaint);
            x += noteBounds.Width;

            if (ShowOctaves)
            {
                // The octave text uses the note font's baseline, so it shares the note name's
                // baseline even though its paint can be a different size.
                canvas.DrawText(note.Octave.ToString(), x + OctaveSpacing - octaveBounds.Left, y - _noteTextFontMetrics.Ascent, _octaveTextPaint);
                x += octaveBounds.Width + OctaveSpacing;
            }
        }
    }
}
