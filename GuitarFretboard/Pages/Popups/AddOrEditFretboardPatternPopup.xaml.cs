/*
 * Code-behind for the pattern popup, whose constructor builds the XAML-defined layout.
 */
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Pages.Popups;

public partial class AddOrEditFretboardPatternPopup
{
    public AddOrEditFretboardPatternPopup()
    {
        InitializeComponent();
    }
}
