/*
 * Builds, in code, the item template for a palette's color list, where each item is a grid with a
 * bordered color swatch and a centered name label laid over it, bound to the item's Color, Name,
 * TextColor and IsSelected. Tapping an item runs SelectPaletteColorCommand with that item. Styling
 * colors come from FindStaticResource.
 */
using Microsoft.Maui.Controls;
using GuitarFretboard.Controls;

namespace GuitarFretboard.Pages
{
	public partial class AddOrEditScalePalettePage : BasePage
	{
		private DataTemplate CreatePaletteColorTemplate()
		{
			return new DataTemplate(() =>
			{
				var tapGesture = new TapGestureRecognizer();
				// The source is addOrEditScalePalettePageRoot, because inside the template the
				// BindingContext is the list item, not the object that holds the command.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectPaletteColorCommand", source: addOrEditScalePalettePageRoot));
				// The path "." passes the whole item as the command parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var colorView = new ColorView();
				colorView.SetValue(SKCanvasViewWithBorder.BorderColorProperty, FindStaticResource("PageBackgroundReverseColor"));
				colorView.SetValue(SKCanvasViewWithBorder.BorderWidthProperty, 2f);
				colorView.SetValue(SKCanvasViewWithBorder.CornerRadiusProperty, 10f);
				colorView.SetValue(VisualElement.HeightRequestProperty, 40d);
				colorView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				colorView.SetValue(ColorView.IsAlphaProperty, true);
				// Only items whose IsSelected is true show the border.
				colorView.SetBinding(SKCanvasViewWithBorder.IsBorderVisibleProperty, new Binding("IsSelected"));
				colorView.SetValue(SKCanvasViewWithBorder.OutsideBorderMaskColorProperty, FindStaticResource("PageBackgroundColor"));
				colorView.SetValue(VisualElement.WidthRequestProperty, 40d);
				colorView.SetBinding(ColorView.ColorProperty, new Binding("Color"));

				var nameLabel = new Label
				{
					FontSize = 18,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));

				var grid = new Grid();
				grid.GestureRecognizers.Add(tapGesture);
				// Both children sit in the grid's single cell, and the label is added second so it
				// draws over the swatch.
				grid.Children.Add(colorView);
				grid.Children.Add(nameLabel);
				return grid;
			});
		}

		private object FindStaticResource(string key)
		{
			// Page resources are checked before application resources. If neither holds the key,
			// the method returns null.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
