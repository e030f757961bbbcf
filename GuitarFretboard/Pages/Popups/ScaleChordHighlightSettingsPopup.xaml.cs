/*
 * Code-behind whose XAML layout is compiled at build time and built when the constructor runs.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScaleChordHighlightSettingsPopup
{
    public ScaleChordHighlightSettingsPopup()
    {
        // Must run before any XAML-named element is used.
        InitializeComponent();
    }
}
