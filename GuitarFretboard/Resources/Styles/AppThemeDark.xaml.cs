/*
 * Code-behind for a XAML-compiled resource dictionary whose constructor loads the entries its XAML
 * defines.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Resources.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppThemeDark : ResourceDictionary
    {
        public AppThemeDark()
        {
            // Without this call the dictionary holds none of its XAML-declared resources.
            InitializeComponent();
        }
    }
}
