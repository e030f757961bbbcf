/*
 * Popup deriving from BasePopup whose constructor only loads its XAML-defined layout.
 */
namespace GuitarFretboard.Pages.Popups;

public partial class ColorPickerPopup : BasePopup
{
    public ColorPickerPopup()
    {
        InitializeComponent();
    }
}
