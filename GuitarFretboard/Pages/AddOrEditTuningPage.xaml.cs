/*
 * Code-behind for a compiled XAML page that only loads its markup.
 */
using Microsoft.Maui.Controls.Xaml;
namespace GuitarFretboard.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddOrEditTuningPage : BasePage
    {
        public AddOrEditTuningPage()
        {
            // Builds the controls declared in XAML; they are unavailable before this runs.
            this.InitializeComponent();
        }
    }
}
