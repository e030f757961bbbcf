/*
 * Resource dictionary whose entries come from its paired XAML markup.
 */
namespace GuitarFretboard.Resources.Styles;

public partial class AppThemeLight : ResourceDictionary
{
	public AppThemeLight()
	{
		// Loads the XAML-declared resources; without this call the dictionary stays empty.
		InitializeComponent();
	}
}
