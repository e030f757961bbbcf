namespace GuitarFretboard.Resources.Styles;
/// <summary>
/// Application resource dictionary for UI styling.
/// </summary>
public partial class AppResources : ResourceDictionary
{
	public AppResources()
	{
		// Loads the styles declared in the markup; without it the dictionary stays empty.
		InitializeComponent();
	}
}
