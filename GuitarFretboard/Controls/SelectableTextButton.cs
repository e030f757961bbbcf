/*
 * Shows a centred label inside a selectable view and passes taps on to a bindable command. Text
 * reaches the label through a change callback, while Command and CommandParameter reach the tap
 * recognizer through bindings whose source is this view.
 */
using System.Windows.Input;

namespace GuitarFretboard.Controls;

/// <summary>
/// A selectable text button: tapping runs Command with CommandParameter. The selection look comes
/// from SelectableContentView's styles.
/// </summary>
public class SelectableTextButton : SelectableContentView
{
	/// <summary>
	/// Text is copied to the label only when it changes, so the label stays empty until Text is
	/// set.
	/// </summary>
	public static readonly BindableProperty TextProperty =
		BindableProperty.Create(nameof(Text), typeof(string), typeof(SelectableTextButton),
			propertyChanged: (bindable, oldValue, newValue) => ((SelectableTextButton)bindable)._label.Text = (string)newValue);

	public static readonly BindableProperty CommandProperty =
		BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectableTextButton));

	public static readonly BindableProperty CommandParameterProperty =
		BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SelectableTextButton));

	readonly Label _label;

	public SelectableTextButton()
	{
		_label = new Label
		{
			FontSize = 16,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.Center
		};
		// A dynamic resource, so the colour follows MainTextColor when the resource is replaced.
		_label.SetDynamicResource(Label.TextColorProperty, "MainTextColor");
		Content = _label;

		var tap = new TapGestureRecognizer();
		// Bound to this view, not its BindingContext, so a null Command leaves taps doing nothing.
		tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
		GestureRecognizers.Add(tap);
	}

	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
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
