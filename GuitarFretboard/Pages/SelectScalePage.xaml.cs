/*
 * Builds a data template for the scale-selection page whose single padded row runs
 * AddCustomScaleCommand from the page's binding context when tapped.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Controls.RectangleGradient;
using GuitarFretboard.Models;
using GuitarFretboard.Pages.DataTemplateSelectors;
using GuitarFretboard.Resources;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

public partial class SelectScalePage : BasePage
{
	protected override async void OnAppearing()
	{
		base.OnAppearing();
	}

	private DataTemplate CreateAddCustomScaleTemplate()
	{
		return new DataTemplate(() =>
		{
			var tapGesture = new TapGestureRecognizer();
			// The source is the page itself, so the command comes from the page's binding context,
			// not from the templated item's.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AddCustomScaleCommand", source: this));

			var label = new Label
			{
				FontSize = 16d,
				Text = "+ Add custom scale / chord"
			};
			// Page resources are checked before application resources; if neither has the key, the
			// label keeps its default text color.
			if (Resources.TryGetValue("ActionLabel", out var actionLabel)
				|| (Application.Current != null && Application.Current.Resources.TryGetValue("ActionLabel", out actionLabel)))
			{
				label.SetValue(Label.TextColorProperty, actionLabel);
			}

			var container = new ContentView
			{
				Padding = new Thickness(0d, 2.5),
				HorizontalOptions = LayoutOptions.Fill,
				Content = label
			};
			// The tap is attached to the padded, full-width container, so its padding is tappable
			// too.
			container.GestureRecognizers.Add(tapGesture);
			return container;
		});
	}
}
