using GuitarFretboard.ViewModels;
using GuitarFretboard.Models;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace GuitarFretboard.Pages;

public partial class SelectTuningPage : BasePage
{

    public SelectTuningPage()
    {
        InitializeComponent();
    }
    
    // Header template for each tuning category group
	DataTemplate LoadDataTemplate()
	{
		// The factory runs once per header created, so each group gets its own label and layout,
		// and both resources are looked up again each time.
		return new DataTemplate(() =>
		{
			var label = new Label();
			StackLayout rootNode = new StackLayout();
			rootNode.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Microsoft.Maui.Thickness(0, 10, 0, 5));
			rootNode.SetValue(Microsoft.Maui.Controls.StackBase.SpacingProperty, 5d);
			// Property: Label.FontFamily
			label.SetValue(Label.FontFamilyProperty, FindStaticResource("MainBoldFont"));
			// Property: Label.FontSize
			label.SetValue(Label.FontSizeProperty, 18d);
			// Property: View.HorizontalOptions
			label.SetValue(View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			// Property: Label.Text
			label.SetBinding(Label.TextProperty, new Binding("Category.Name"));
			// Property: Label.TextColor
			label.SetValue(Label.TextColorProperty, FindStaticResource("MainTextColor"));

			rootNode.Children.Add(label);

			return rootNode;
		});
	}

	/// <summary>
	/// Page resources win over application resources with the same key; a key found in neither
	/// throws KeyNotFoundException instead of returning null.
	/// </summary>
	object FindStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		throw new KeyNotFoundException($"StaticResource not found for key {key}");
	}
}
