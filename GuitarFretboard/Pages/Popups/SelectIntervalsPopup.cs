/*
 * Code-behind for a popup that extends BasePopup, with nullable reference annotations turned off
 * for this file.
 */
#nullable disable


using GuitarFretboard.ViewModels.Popups;

using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectIntervalsPopup : BasePopup
{
    public SelectIntervalsPopup()
    {
        // Builds the controls declared in the paired, precompiled XAML markup.
        InitializeComponent();
    }
}
