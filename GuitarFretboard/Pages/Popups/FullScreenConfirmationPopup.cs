/*
 * Code-behind for a popup whose XAML is compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FullScreenConfirmationPopup : BasePopup
{
    public FullScreenConfirmationPopup()
    {
        // Builds the XAML-defined content.
        InitializeComponent();
    }
}
