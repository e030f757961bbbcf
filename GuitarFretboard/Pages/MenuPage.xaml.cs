/*
 * Code-behind for a compiled XAML page derived from BasePage.
 */
using GuitarFretboard.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GuitarFretboard.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : BasePage
    {
        public MenuPage()
        {
            // Builds the controls declared in XAML; they are unavailable before this call.
            InitializeComponent();
        }
    }
}
