/*
 * Popup code-behind whose constructor just loads the XAML-defined layout.
 */
namespace GuitarFretboard.Pages.Popups;

public partial class SelectIntervalsHighlightsPopup : BasePopup
{
    public SelectIntervalsHighlightsPopup()
    {
        InitializeComponent();
    }
}
