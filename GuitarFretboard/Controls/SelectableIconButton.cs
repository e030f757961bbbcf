/*
 * Shows a tinted image inside a selectable view and passes taps on to a bindable command. Icon,
 * IconWidth and IconHeight reach the private image through property-changed callbacks. Command and
 * CommandParameter reach the tap recognizer through bindings whose source is this view.
 */
using System.Windows.Input;

namespace GuitarFretboard.Controls;

/// <summary>
/// A selectable icon: tapping runs Command with CommandParameter. The selection look comes from
/// SelectableContentView's styles.
/// </summary>
public class SelectableIconButton : SelectableContentView
{
	/// <summary>
	/// Icon is copied to the image only when it changes, so the image has no source until Icon is
	/// first set.
	/// </summary>
	public static readonly BindableProperty IconProperty =
		BindableProperty.Create(nameof(Icon), typeof(string), typeof(SelectableIconButton),
			propertyChanged: (bindable, oldValue, newValue) => ((SelectableIconButton)bindable)._image.Source = (string)newValue);

	/// <summary>
	/// A default value raises no change callback, so the 24 default only reaches the image because
	/// the constructor copies IconWidth and IconHeight itself.
	/// </summary>
	public static readonly BindableProperty IconWidthProperty =
		BindableProperty.Create(nameof(IconWidth), typeof(double), typeof(SelectableIconButton), 24d,
			propertyChanged: (bindable, oldValue, newValue) => ((SelectableIconButton)bindable)._image.WidthRequest = (double)newValue);

	public static readonly BindableProperty IconHeightProperty =
		BindableProperty.Create(nameof(IconHeight), typeof(double), typeof(SelectableIconButton), 24d,
			propertyChanged: (bindable, oldValue, newValue) => ((SelectableIconButton)bindable)._image.HeightRequest = (double)newValue);

	public static readonly BindableProperty CommandProperty =
		BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectableIconButton));

	public static readonly BindableProperty CommandParameterProperty =
		BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SelectableIconButton));

	/// <summary>
	/// Made once in the constructor; every callback above writes into it.
	/// </summary>
	readonly TintedCachedImage _image;

	public SelectableIconButton()
	{
		_image = new TintedCachedImage
		{
			WidthRequest = IconWidth,
			HeightRequest = IconHeight,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		// A dynamic resource, so the tint follows IconColor when the resource is replaced, for
		// example on a theme change.
		_image.SetDynamicResource(TintedCachedImage.TintColorProperty, "IconColor");
		Content = _image;

		var tap = new TapGestureRecognizer();
		// The source is this view rather than its BindingContext, so whatever is set or bound on
		// Command and CommandParameter here reaches the recognizer; with Command null a tap does
		// nothing.
		tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
		GestureRecognizers.Add(tap);
	}

	public string Icon
	{
		get => (string)GetValue(IconProperty);
		set => SetValue(IconProperty, value);
	}

	public double IconWidth
	{
		get => (double)GetValue(IconWidthProperty);
		set => SetValue(IconWidthProperty, value);
	}

	public double IconHeight
	{
		get => (double)GetValue(IconHeightProperty);
		set => SetValue(IconHeightProperty, value);
	}

	public ICommand Command
	{
		get => (ICommand)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}
}
