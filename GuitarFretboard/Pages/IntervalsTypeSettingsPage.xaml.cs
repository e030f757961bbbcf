/*
 * Code-behind that only runs InitializeComponent to load the page's XAML layout.
 */
namespace GuitarFretboard.Pages;

public partial class IntervalsTypeSettingsPage : BasePage
{
    public IntervalsTypeSettingsPage()
    {
        InitializeComponent();
    }
}
