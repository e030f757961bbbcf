/*
 * Popup code-behind whose constructor only loads its XAML-defined layout.
 */
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Pages.Popups;

public partial class PatternsSettingsPopup : BasePopup
{
    public PatternsSettingsPopup() =>
        InitializeComponent();
}
