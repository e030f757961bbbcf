/*
 * Code-behind for a ResourceDictionary whose entries come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GuitarFretboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppThemeLight : ResourceDictionary
    {
        public AppThemeLight()
        {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
