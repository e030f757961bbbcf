/*
 * Builds the intervals section of the scale-finding popup in code instead of XAML: a hint label
 * above a horizontally scrolling row of interval options, with a fading gradient laid over each
 * edge. The row's items come from the view model's IntervalsOptions and are built by
 * IntervalOptionTemplate. Its height follows MaxIntervalOptions. Fonts, colours, styles and the
 * converter are looked up through FindResource, which checks root before the application.
 */
#region

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;
using GuitarFretboard.Models;
using Microsoft.Maui.Devices;

#endregion

namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
	public FindScalePopup()
	{
		InitializeComponent();
	}

	private sealed partial class IntervalsTemplate
	{
		internal object LoadDataTemplate()
		{
			var layout = new VerticalStackLayout { Spacing = 10 };

			var hintLabel = new Label
			{
				FontSize = 14,
				HorizontalOptions = LayoutOptions.Center,
				Text = "Scroll horizontally to reveal all intervals"
			};
			// Set through FindResource, so a key defined on root takes precedence over the
			// application-wide one.
			hintLabel.SetValue(Label.FontFamilyProperty, FindResource("MainFont"));
			hintLabel.SetValue(Label.TextColorProperty, FindResource("SecondaryTextColor"));
			layout.Children.Add(hintLabel);

			var grid = new Grid();

			var scrollView = new ScrollView
			{
				HorizontalOptions = LayoutOptions.Center,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				Orientation = ScrollOrientation.Horizontal
			};
			// The height comes from MaxIntervalOptions passed through the converter, not from the
			// measured size of the row's content.
			scrollView.SetBinding(VisualElement.HeightRequestProperty,
				new Binding(nameof(FindScalePopupViewModel.MaxIntervalOptions),
					converter: (IValueConverter)FindResource("OptionsMaxHeightConverter")));

			var intervalsLayout = new HorizontalStackLayout
			{
				Padding = new Thickness(16, 0),
				Spacing = 5
			};
			intervalsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(FindScalePopupViewModel.IntervalsOptions));
			// Each item gets a new IntervalOptionTemplate that carries the same root, so item
			// resources resolve the same way as they do here.
			BindableLayout.SetItemTemplate(intervalsLayout, new DataTemplate(new IntervalOptionTemplate { root = root }.LoadDataTemplate));

			scrollView.Content = intervalsLayout;
			// The scroll view is added to the grid first, so the gradients added after it draw on
			// top of its edges.
			grid.Children.Add(scrollView);

			var leftGradient = new GuitarFretboard.Controls.RectangleGradient.RectangleGradient
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 15,
				TranslationX = DeviceInfo.Platform == DevicePlatform.Android ? -2 : 0
			};
			leftGradient.SetValue(VisualElement.StyleProperty, FindResource("PopupColorToTransparentHorizontalGradientStyle"));
			grid.Children.Add(leftGradient);

			var rightGradient = new GuitarFretboard.Controls.RectangleGradient.RectangleGradient
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 20,
				TranslationX = DeviceInfo.Platform == DevicePlatform.Android ? 2 : 0
			};
			rightGradient.SetValue(VisualElement.StyleProperty, FindResource("TransparentToPopupColorHorizontalGradientStyle"));
			grid.Children.Add(rightGradient);

			layout.Children.Add(grid);
			return layout;
		}

		private object FindResource(string key)
		{
			// Falls back to application resources when root is not a VisualElement or lacks the
			// key. A key that is absent there too makes the indexer throw.
			if (root is VisualElement element && element.Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
