/*
 * Code-behind for a BasePage whose XAML is compiled at build time and loaded in the constructor.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpgradePage : BasePage
{
    public UpgradePage()
    {
        InitializeComponent();
    }
}
