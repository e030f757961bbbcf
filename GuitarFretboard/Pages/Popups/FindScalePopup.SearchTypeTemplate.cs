/*
 * Builds the template for search-type choices: each item becomes a selectable button bound to the
 * item's selection and type, with taps sent to the popup's own binding context.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
	private DataTemplate CreateSearchTypeTemplate()
	{
		return new DataTemplate(() =>
		{
			var button = new SelectableTextButton();
			// Source is the popup, so the command comes from its view model, not the item.
			button.SetBinding(SelectableTextButton.CommandProperty, new Binding("BindingContext.SelectSearchTypeCommand", source: this));
			button.SetBinding(SelectableTextButton.CommandParameterProperty, new Binding("."));
			button.SetBinding(SelectableContentView.IsSelectedProperty, new Binding(nameof(SelectableScaleSearchType.IsSelected)));
			button.SetValue(SelectableContentView.NotSelectedStyleProperty, FindTemplateResource("SelectableContentViewNotSelectedPopupStyle"));
			button.SetBinding(SelectableTextButton.TextProperty, new Binding(nameof(SelectableScaleSearchType.Type), converter: FindTemplateResource("EnumToDescriptionStringConverter") as IValueConverter));
			return button;
		});
	}

	private object FindTemplateResource(string key)
	{
		// Popup resources win over application ones; a key found in neither yields null.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
