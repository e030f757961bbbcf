/*
 * Popup whose content comes entirely from its compiled XAML markup.
 */
using GuitarFretboard.Models;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TextSectionsPopup : BasePopup
{
    public TextSectionsPopup()
    {
        // Builds the markup's controls; named elements stay null until it runs.
        InitializeComponent();
    }
}
