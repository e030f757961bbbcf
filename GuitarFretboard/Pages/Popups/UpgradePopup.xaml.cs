/*
 * Popup whose layout is defined in XAML, which is compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpgradePopup : BasePopup
{
	public UpgradePopup()
	{
		InitializeComponent();
    }
}
