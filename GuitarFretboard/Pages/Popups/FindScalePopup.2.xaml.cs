/*
 * Sets up the find-scale popup. The constructor makes the view model the binding context before
 * loading the XAML. A static helper builds a template that lays the interval offset options into a
 * centred grid of four columns and three rows, inside a padded stack.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.ViewModels.Popups;


namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
	public FindScalePopup(FindScalePopupViewModel viewModel)
	{
		// Setting the context first lets XAML bindings resolve against the view model as soon as
		// they are created.
		BindingContext = viewModel;

		InitializeComponent();
	}

	// Template for the block of selectable interval offsets: a centred grid bound to the view model's options.
	private static DataTemplate CreateIntervalOffsetsTemplate(DataTemplate intervalOffsetItemTemplate)
	{
		// The factory runs on each instantiation, so every use gets a new grid. The supplied item
		// template is shared between them.
		return new DataTemplate(() =>
		{
			var intervalOffsetsGrid = new BindableGrid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Auto)),
				ColumnSpacing = 5,
				HorizontalOptions = LayoutOptions.Center,
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)),
				RowSpacing = 5
			};

			// This relative path resolves against the binding context the stack inherits where the
			// template is placed.
			intervalOffsetsGrid.SetBinding(BindableGrid.ItemsSourceProperty, new Binding(nameof(FindScalePopupViewModel.IntervalOffsetsOptions)));
			intervalOffsetsGrid.SetValue(BindableGrid.ItemTemplateProperty, intervalOffsetItemTemplate);

			return new VerticalStackLayout
			{
				Padding = new Thickness(20, 0),
				Spacing = 10,
				Children = { intervalOffsetsGrid }
			};
		});
	}
}
