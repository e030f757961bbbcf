namespace GuitarFretboard.Controls;

/// <summary>
/// An icon image tinted with TintColor. Source takes the app's image strings
/// (Resources/ImageResources); a "resource://..." string becomes a UriImageSource.
/// </summary>
public class TintedCachedImage : Image
{
	public static readonly BindableProperty TintColorProperty =
		BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintedCachedImage));

	public Color TintColor
	{
		get => (Color)GetValue(TintColorProperty);
		set => SetValue(TintColorProperty, value);
	}
}
