/*
 * Builds a resource dictionary whose entries come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GuitarFretboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppThemeDark : ResourceDictionary
	{
		public AppThemeDark()
		{
			// Loads the XAML-declared resources; without this call the dictionary stays empty.
			InitializeComponent();
		}
	}
}
