/*
 * A popup derived from BasePopup; constructing it just loads the layout declared in XAML.
 */
namespace GuitarFretboard.Pages.Popups;

using GuitarFretboard.ViewModels.Popups;

public partial class EnharmonicsSettingsPopup : BasePopup
{
    public EnharmonicsSettingsPopup()
    {
        InitializeComponent();
    }
}
