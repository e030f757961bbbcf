/*
 * A BasePopup-derived popup whose code-behind only builds its XAML-defined layout.
 */
namespace GuitarFretboard.Pages.Popups;

using GuitarFretboard.ViewModels.Popups;

public partial class ConfirmationWithTwoOptionsPopup : BasePopup
{
    public ConfirmationWithTwoOptionsPopup()
    {
        InitializeComponent();
    }
}
