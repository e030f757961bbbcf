/*
 * Code-behind for a BasePopup-derived popup whose XAML is compiled at build time.
 */
namespace GuitarFretboard.Pages.Popups;

using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConfirmationPopup : BasePopup
{
    public ConfirmationPopup()
    {
        InitializeComponent();
    }
}
