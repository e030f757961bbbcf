using Microsoft.Maui.Controls.Shapes;

namespace GuitarFretboard.Controls;

/// <summary>
/// The small "PRO" tag shown next to items that need the upgrade; callers bind IsVisible.
/// </summary>
public class Badge : Border
{
	public Badge()
	{
		StrokeThickness = 0;
		StrokeShape = new RoundRectangle { CornerRadius = 4 };
		Padding = new Thickness(6, 2);
		HorizontalOptions = LayoutOptions.Center;
		SetDynamicResource(BackgroundColorProperty, "ProColor");

		var label = new Label
		{
			Text = "PRO",
			FontSize = 12,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		label.SetDynamicResource(Label.FontFamilyProperty, "MainBoldFont");
		label.SetDynamicResource(Label.TextColorProperty, "BadgeTextColor");
		Content = label;
	}
}
