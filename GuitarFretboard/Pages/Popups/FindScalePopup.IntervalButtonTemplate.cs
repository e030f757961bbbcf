/*
 * Builds the item template for the interval selection buttons in the scale-finding popup. Each
 * button shows its item's name and selection state, sends taps to the popup view model's interval
 * command with the item as the parameter, and takes its width from the view model's intervals type
 * through an application-level converter.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;

namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
	private DataTemplate CreateIntervalButtonTemplate()
	{
		return new DataTemplate(() =>
		{
			var button = new SelectableTextButton();
			button.SetValue(Border.PaddingProperty, new Thickness(0));
			// The source is the popup, not the item, because each button's own binding context is
			// its interval item.
			button.SetBinding(SelectableTextButton.CommandProperty, new Binding("BindingContext.SelectIntervalCommand", source: this));
			// Passing the whole item tells the command which interval was tapped.
			button.SetBinding(SelectableTextButton.CommandParameterProperty, new Binding("."));
			button.HeightRequest = 40;
			button.SetBinding(SelectableContentView.IsSelectedProperty, new Binding(nameof(IntervalWithEnharmonicSelectable.IsSelected)));
			button.SetValue(SelectableContentView.NotSelectedStyleProperty, FindStaticResource("SelectableContentViewNotSelectedPopupStyle"));
			button.SetBinding(SelectableTextButton.TextProperty, new Binding(nameof(IntervalWithEnharmonicSelectable.Name)));
			button.SetBinding(VisualElement.WidthRequestProperty, new Binding(
				"BindingContext.IntervalsType",
				converter: FindStaticResource("IntervalsTypeToSelectableTextButtonWidthConverter") as IValueConverter,
				source: this));
			return button;
		});
	}

	/// <summary>
	/// Returns null when there is no current application or the key is missing, which leaves that
	/// style unset or the converter absent.
	/// </summary>
	private static object FindStaticResource(string key)
	{
		var resources = Application.Current?.Resources;
		if (resources != null && resources.TryGetValue(key, out var value))
			return value;
		return null;
	}
}
