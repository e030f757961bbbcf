/*
 * Popup with no code of its own; its content comes from compiled XAML.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpgradedPopup : BasePopup
{
    public UpgradedPopup()
    {
        // Loads that XAML into this instance.
        InitializeComponent();
    }
}
