namespace GuitarFretboard.Controls;

/// <summary>
/// While IsLoading, covers the area it is placed over with the page background (so the content
/// underneath can be neither seen nor tapped) and spins an activity indicator in its centre,
/// moved vertically by ActivityIndicatorTranslationY.
/// </summary>
public class LoadingIndicator : ContentView
{
	public static readonly BindableProperty IsLoadingProperty =
		BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingIndicator), false,
			propertyChanged: (bindable, oldValue, newValue) => ((LoadingIndicator)bindable).UpdateIsLoading());

	public static readonly BindableProperty ActivityIndicatorTranslationYProperty =
		BindableProperty.Create(nameof(ActivityIndicatorTranslationY), typeof(double), typeof(LoadingIndicator), 0d,
			propertyChanged: (bindable, oldValue, newValue) => ((LoadingIndicator)bindable)._activityIndicator.TranslationY = (double)newValue);

	readonly ActivityIndicator _activityIndicator;

	public LoadingIndicator()
	{
		_activityIndicator = new ActivityIndicator
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		_activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "AccentColor");
		Content = _activityIndicator;

		SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
		UpdateIsLoading();
	}

	public bool IsLoading
	{
		get => (bool)GetValue(IsLoadingProperty);
		set => SetValue(IsLoadingProperty, value);
	}

	public double ActivityIndicatorTranslationY
	{
		get => (double)GetValue(ActivityIndicatorTranslationYProperty);
		set => SetValue(ActivityIndicatorTranslationYProperty, value);
	}

	void UpdateIsLoading()
	{
		IsVisible = IsLoading;
		_activityIndicator.IsRunning = IsLoading;
	}
}
