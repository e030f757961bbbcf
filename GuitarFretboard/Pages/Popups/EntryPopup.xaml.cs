/*
 * A popup derived from BasePopup, with its whole view defined in XAML.
 */
namespace GuitarFretboard.Pages.Popups;

using GuitarFretboard.ViewModels.Popups;

public partial class EntryPopup : BasePopup
{
    public EntryPopup()
    {
        InitializeComponent();
    }
}
