/*
 * Draws a vertical list of scales on a SkiaSharp canvas. Each row shows the scale name, an
 * optional intervals line below it, and a "Pro" badge at the right edge for pro scales.
 * MeasureOverride works out each row's height, records one tap rectangle per row in _locations and
 * returns the total height. OnPaintSurface repeats the same height calculation against Width and
 * draws the rows. The tap handler maps a touch point to a row index and runs TapCommand with that
 * scale. Property changes push new sizes and colors into the cached paints, then trigger either a
 * re-measure or a repaint.
 */
using GuitarFretboard.Behaviors;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using SkiaSharp.Views.Maui.Extensions;
using SkiaSharp.Views.Maui;
using SkiaSharp;

namespace GuitarFretboard.Controls;

class ScaleStartingOnParentIntervalList : SKCanvasDpView
{
	/// <summary>
	/// Has no default, so it stays null until bound, and both measuring and painting check for
	/// that. The sequence is enumerated several times per pass (Any, Count, ElementAt), so a lazily
	/// built sequence is re-evaluated on each of those calls.
	/// </summary>
	public static readonly BindableProperty ScalesProperty =
		BindableProperty.Create(
			nameof(Scales),
			typeof(IEnumerable<ScaleStartingOnParentInterval>),
			typeof(ScaleStartingOnParentIntervalList)
		);

	public IEnumerable<ScaleStartingOnParentInterval> Scales
	{
		get => (IEnumerable<ScaleStartingOnParentInterval>)GetValue(ScalesProperty);
		set => SetValue(ScalesProperty, value);
	}

	/// <summary>
	/// A row counts as highlighted when its ParentInterval and Scale.Id match this value; the
	/// objects need not be the same reference. The matching row is drawn with the bold paint.
	/// </summary>
	public static readonly BindableProperty HighlightedScaleProperty =
		BindableProperty.Create(
			nameof(HighlightedScale),
			typeof(ScaleStartingOnParentInterval),
			typeof(ScaleStartingOnParentIntervalList)
		);

	public ScaleStartingOnParentInterval HighlightedScale
	{
		get => (ScaleStartingOnParentInterval)GetValue(HighlightedScaleProperty);
		set => SetValue(HighlightedScaleProperty, value);
	}

	public static readonly BindableProperty TextSizeProperty =
		BindableProperty.Create(nameof(TextSize), typeof(float), typeof(ScaleStartingOnParentIntervalList), 16f);

	public float TextSize
	{
		get => (float)GetValue(TextSizeProperty);
		set => SetValue(TextSizeProperty, value);
	}

	public static readonly BindableProperty TextColorProperty =
		BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ScaleStartingOnParentIntervalList), Colors.Black);

	public Color TextColor
	{
		get => (Color)GetValue(TextColorProperty);
		set => SetValue(TextColorProperty, value);
	}

	public static readonly BindableProperty IntervalsTextSizeProperty =
		BindableProperty.Create(nameof(IntervalsTextSize), typeof(float), typeof(ScaleStartingOnParentIntervalList), 14f);

	public float IntervalsTextSize
	{
		get => (float)GetValue(IntervalsTextSizeProperty);
		set => SetValue(IntervalsTextSizeProperty, value);
	}

	public static readonly BindableProperty IntervalsTextColorProperty =
		BindableProperty.Create(nameof(IntervalsTextColor), typeof(Color), typeof(ScaleStartingOnParentIntervalList), Colors.Gray);

	public Color IntervalsTextColor
	{
		get => (Color)GetValue(IntervalsTextColorProperty);
		set => SetValue(IntervalsTextColorProperty, value);
	}

	public static readonly BindableProperty BadgeTextSizeProperty =
		BindableProperty.Create(nameof(BadgeTextSize), typeof(float), typeof(ScaleStartingOnParentIntervalList), 12f);

	public float BadgeTextSize
	{
		get => (float)GetValue(BadgeTextSizeProperty);
		set => SetValue(BadgeTextSizeProperty, value);
	}

	public static readonly BindableProperty BadgeTextColorProperty =
		BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(ScaleStartingOnParentIntervalList), Colors.White);

	public Color BadgeTextColor
	{
		get => (Color)GetValue(BadgeTextColorProperty);
		set => SetValue(BadgeTextColorProperty, value);
	}

	public static readonly BindableProperty BadgeColorProperty =
		BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(ScaleStartingOnParentIntervalList), Color.FromArgb("#ED5571"));

	public Color BadgeColor
	{
		get => (Color)GetValue(BadgeColorProperty);
		set => SetValue(BadgeColorProperty, value);
	}

	/// <summary>
	/// Pro rows give up this much of their width for text wrapping, and the badge is drawn in that
	/// strip at the right edge.
	/// </summary>
	public static readonly BindableProperty BadgeWidthProperty =
		BindableProperty.Create(nameof(BadgeWidth), typeof(float), typeof(ScaleStartingOnParentIntervalList), 30f);

	public float BadgeWidth
	{
		get => (float)GetValue(BadgeWidthProperty);
		set => SetValue(BadgeWidthProperty, value);
	}

	/// <summary>
	/// Pro rows are never shorter than this, even when their text is shorter.
	/// </summary>
	public static readonly BindableProperty BadgeHeightProperty =
		BindableProperty.Create(nameof(BadgeHeight), typeof(float), typeof(ScaleStartingOnParentIntervalList), 20f);

	public float BadgeHeight
	{
		get => (float)GetValue(BadgeHeightProperty);
		set => SetValue(BadgeHeightProperty, value);
	}

	/// <summary>
	/// Added after every row in the tap rectangles and the paint loop, but counted only between
	/// rows in the measured total height.
	/// </summary>
	public static readonly BindableProperty SpacingProperty =
		BindableProperty.Create(nameof(Spacing), typeof(float), typeof(ScaleStartingOnParentIntervalList), 6f);

	public float Spacing
	{
		get => (float)GetValue(SpacingProperty);
		set => SetValue(SpacingProperty, value);
	}

	public static readonly BindableProperty SpacingBetweenNameAndIntervalsProperty =
		BindableProperty.Create(nameof(SpacingBetweenNameAndIntervals), typeof(float), typeof(ScaleStartingOnParentIntervalList), 3f);

	public float SpacingBetweenNameAndIntervals
	{
		get => (float)GetValue(SpacingBetweenNameAndIntervalsProperty);
		set => SetValue(SpacingBetweenNameAndIntervalsProperty, value);
	}

	/// <summary>
	/// Receives the tapped ScaleStartingOnParentInterval as its parameter; CanExecute is not
	/// consulted before Execute.
	/// </summary>
	public static readonly BindableProperty TapCommandProperty =
		BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ScaleStartingOnParentIntervalList));

	public ICommand TapCommand
	{
		get => (ICommand)GetValue(TapCommandProperty);
		set => SetValue(TapCommandProperty, value);
	}

	public static readonly BindableProperty ShowIntervalsProperty =
		BindableProperty.Create(nameof(ShowIntervals), typeof(bool), typeof(ScaleStartingOnParentIntervalList));

	public bool ShowIntervals
	{
		get => (bool)GetValue(ShowIntervalsProperty);
		set => SetValue(ShowIntervalsProperty, value);
	}
	
	/// <summary>
	/// The paints are created once in the constructor and then updated in place by
	/// OnPropertyChanged, so drawing never allocates new ones.
	/// </summary>
	private SKPaint _badgeColorPaint;
	private SKPaint _badgeTextPaint;
	private SKPaint _textPaint;
	private SKPaint _textBoldPaint;
	private SKPaint _intervalsTextPaint;
	/// <summary>
	/// Holds one rectangle per scale, in Scales order, each including the spacing below its row. It
	/// is null when nothing has been measured or the list is empty, and taps are then ignored.
	/// </summary>
	private List<SKRect> _locations;
	
	public ScaleStartingOnParentIntervalList()
	{
		var tapBehavior = new TapBehavior();
		tapBehavior.Tapped += TapBehavior_Tapped;
		Behaviors.Add(tapBehavior);

		// At construction the properties still hold their declared defaults, so these paints start
		// from the defaults; later bound values arrive through OnPropertyChanged.
		_badgeColorPaint = new()
		{
			Style = SKPaintStyle.Fill,
			Color = BadgeColor.ToSKColor(),
			IsAntialias = true,
		};
		_badgeTextPaint = new()
		{
			TextSize = BadgeTextSize,
			Typeface = SKCanvasExtensions.MainTypeface,
			Color = BadgeTextColor.ToSKColor(),
			IsAntialias = true
		};
		_textPaint = new()
		{
			TextSize = TextSize,
			Typeface = SKCanvasExtensions.MainTypeface,
			Color = TextColor.ToSKColor(),
			IsAntialias = true,
		};
		_textBoldPaint = new()
		{
			TextSize = TextSize,
			Typeface = SKCanvasExtensions.BoldTypeface,
			Color = TextColor.ToSKColor(),
			IsAntialias = true,
		};
		_intervalsTextPaint = new()
		{
			TextSize = IntervalsTextSize,
			Typeface = SKCanvasExtensions.MainTypeface,
			Color = IntervalsTextColor.ToSKColor(),
			IsAntialias = true,
		};
	}

	void TapBehavior_Tapped(double x, double y)
	{
		if (_locations is null)
			return;

		// FindIndex returns the first rectangle that contains the point. Each rectangle includes
		// its trailing Spacing, so a tap in the gap between two rows selects the upper row.
		var index = _locations.FindIndex(l => l.Contains((float)x, (float)y));
		if (index >= 0)
		{
			// The index matches a position in Scales because _locations was filled in the same
			// enumeration order.
			TapCommand?.Execute(Scales.ElementAt(index));
		}
	}

	protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
	{
		// For a null or empty list, or a negative constraint, the base measurement is used and tap
		// rectangles are cleared.
		if (Scales is null || !Scales.Any() || widthConstraint < 0 || heightConstraint < 0)
		{
			_locations = null;
			return base.MeasureOverride(widthConstraint, heightConstraint);
		}

		_locations = new();

		float y = 0;
		float totalHeight = 0;
		foreach (var scale in Scales)
		{
			// The name wraps to the full width, or to the width minus BadgeWidth for pro rows. For
			// example, a 300 wide constraint with the default BadgeWidth of 30 wraps pro names at
			// 270.
			float actualHeight = _textPaint.MeasureWrappedText(scale.Scale.Name, scale.Scale.IsPro ? (float)widthConstraint - BadgeWidth : (float)widthConstraint).Height;
			
			if (ShowIntervals && !string.IsNullOrEmpty(scale.Scale.IntervalsString))
			{
				actualHeight += SpacingBetweenNameAndIntervals;
				actualHeight += _intervalsTextPaint.MeasureWrappedText(scale.Scale.IntervalsString, scale.Scale.IsPro ? (float)widthConstraint - BadgeWidth : (float)widthConstraint).Height;
			}			

			if (scale.Scale.IsPro)
			{
				// With the default BadgeHeight of 20, a pro row whose text measures 18 becomes 20
				// high.
				actualHeight = Math.Max(actualHeight, BadgeHeight);
			}

			// The rectangle spans the full width, from this row's top down through the spacing
			// that follows it.
			_locations.Add(new SKRect(0, y, (float)widthConstraint, y + actualHeight + Spacing));
			y += actualHeight + Spacing;
			totalHeight += actualHeight;
		}
		// Only the gaps between rows are added here. Three rows of heights 20, 20 and 40 with
		// Spacing 6 give 80 + 2 × 6 = 92. Count() is at least 1 because of the Any check above.
		totalHeight += Spacing * (Scales.Count() - 1);
		
		// The control claims the whole offered width.
		return new Size(widthConstraint, totalHeight);
	}

	protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		// These properties change row heights, so the layout is measured again, which also
		// rebuilds the tap rectangles.
		if (propertyName == ScalesProperty.PropertyName ||
			propertyName == SpacingProperty.PropertyName ||
			propertyName == SpacingBetweenNameAndIntervalsProperty.PropertyName ||
			propertyName == BadgeWidthProperty.PropertyName ||
			propertyName == BadgeHeightProperty.PropertyName ||
			propertyName == ShowIntervalsProperty.PropertyName)
		{
			InvalidateMeasure();
		}
		else if (propertyName == HighlightedScaleProperty.PropertyName)
		{
			// Highlighting only swaps the paint used for a row, so a repaint is enough.
			InvalidateSurface();
		}
		else if (propertyName == TextSizeProperty.PropertyName)
		{
			// Both name paints share one size so a highlighted row measures the same as a normal
			// one.
			_textPaint.TextSize = TextSize;
			_textBoldPaint.TextSize = TextSize;
			InvalidateMeasure();
		}
		else if (propertyName == TextColorProperty.PropertyName)
		{
			_textPaint.Color = TextColor.ToSKColor();
			_textBoldPaint.Color = TextColor.ToSKColor();
			InvalidateSurface();
		}
		else if (propertyName == IntervalsTextSizeProperty.PropertyName)
		{
			_intervalsTextPaint.TextSize = IntervalsTextSize;
			InvalidateMeasure();
		}
		else if (propertyName == IntervalsTextColorProperty.PropertyName)
		{
			_intervalsTextPaint.Color = IntervalsTextColor.ToSKColor();
			InvalidateSurface();
		}
		else if (propertyName == BadgeTextColorProperty.PropertyName)
		{
			_badgeTextPaint.Color = BadgeTextColor.ToSKColor();
			InvalidateSurface();
		}
		else if (propertyName == BadgeTextSizeProperty.PropertyName)
		{
			_badgeTextPaint.TextSize = BadgeTextSize;
			InvalidateMeasure();
		}
		else if (propertyName == BadgeColorProperty.PropertyName)
		{
			_badgeColorPaint.Color = BadgeColor.ToSKColor();
			InvalidateSurface();
		}
	}

	protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
		if (Scales is null)
			return;

		var canvas = e.Surface.Canvas;
		EnsureScaledToDp(canvas);
		
		// A null BackgroundColor clears the canvas to transparent.
		canvas.Clear((BackgroundColor ?? Colors.Transparent).ToSKColor());

		int counter = Scales.Count();
		float y = 0;
		for (int i = 0; i < counter; i++)
		{
			var scale = Scales.ElementAt(i);

			var showIntervals = ShowIntervals && !string.IsNullOrEmpty(scale.Scale.IntervalsString);

			// The height steps below mirror MeasureOverride so that drawn rows line up with the
			// tap rectangles, but here the wrap width comes from Width rather than the measure
			// constraint.
			float maxWidth = scale.Scale.IsPro ? (float)Width - BadgeWidth : (float)Width;
			var nameBounds = _textPaint.MeasureWrappedText(scale.Scale.Name, maxWidth);
			float actualHeight = nameBounds.Height;
			
			if (showIntervals)
			{
				actualHeight += SpacingBetweenNameAndIntervals;
				var intervalsBounds = _intervalsTextPaint.MeasureWrappedText(scale.Scale.IntervalsString, maxWidth);
				actualHeight += intervalsBounds.Height;
			}

			float rowHeight = scale.Scale.IsPro ? Math.Max(actualHeight, BadgeHeight) : actualHeight;

			var textPaint = _textPaint;
			if (HighlightedScale != null && scale.ParentInterval == HighlightedScale.ParentInterval && scale.Scale.Id == HighlightedScale.Scale.Id)
				textPaint = _textBoldPaint;

			// The text block is centered vertically in its row. For a pro row of height 20 with 16
			// of text, the text starts at y + 10 − 8 = y + 2; for non-pro rows the offset is zero.
			float textY = y + rowHeight / 2 - actualHeight / 2;
			canvas.DrawTextWrapped(scale.Scale.Name, 0, textY, maxWidth, textPaint);
			if (showIntervals)
			{
				// The intervals line starts below the name's measured height plus
				// SpacingBetweenNameAndIntervals, the same amount that was added to actualHeight.
				canvas.DrawTextWrapped(scale.Scale.IntervalsString, 0, textY + nameBounds.Height + SpacingBetweenNameAndIntervals, maxWidth, _intervalsTextPaint);
			}

			if (scale.Scale.IsPro)
			{
				var x = (float)Width - BadgeWidth;

				var badgeY = y + rowHeight / 2 - BadgeHeight / 2;

				// A corner radius of half the height rounds the ends fully, so the badge is drawn
				// as a pill.
				canvas.DrawRoundRect(x, badgeY, BadgeWidth, BadgeHeight, BadgeHeight / 2, BadgeHeight / 2, _badgeColorPaint);
				// The label is centered on the badge's midpoint.
				canvas.DrawTextCentered("Pro", x + BadgeWidth / 2, badgeY + BadgeHeight / 2, _badgeTextPaint);
			}

			// This advance equals the measured row height plus Spacing, matching the increment
			// used when building _locations.
			y += rowHeight + Spacing;
		}
	}
}
