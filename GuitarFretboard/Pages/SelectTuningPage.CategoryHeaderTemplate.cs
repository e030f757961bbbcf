/*
 * Builds the header template for each tuning category group: a stack holding one centered, bold
 * label bound to the group's Category.Name and styled from static resources.
 */
using GuitarFretboard.ViewModels;
using GuitarFretboard.Models;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace GuitarFretboard.Pages;

public partial class SelectTuningPage : BasePage
{

    // Header template for each tuning category group
	DataTemplate LoadDataTemplate()
	{
		// The factory runs each time a header is created, so every group gets its own label and
		// stack.
		return new DataTemplate(() =>
		{
			var label = new Label();
			StackLayout rootNode = new StackLayout();
			// Padding leaves 10 units above and 5 below each header.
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

			// The label inherits the stack's binding context, so "Category.Name" resolves against
			// each group.
			return rootNode;
		});
	}
}
