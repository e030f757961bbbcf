/*
 * Popup code-behind whose constructor only loads its XAML layout, which XamlCompilation compiles
 * at build time.
 */
using GuitarFretboard.ViewModels.Popups;

using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SaveFocusSelectionPopup : BasePopup
{
    public SaveFocusSelectionPopup() =>
        InitializeComponent();
}
