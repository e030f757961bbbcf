/*
 * Code-behind for a BasePopup subclass whose constructor builds its compiled XAML layout.
 */
#nullable disable
namespace GuitarFretboard.Pages.Popups;

using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectNotePopup : BasePopup
{
	public SelectNotePopup()
	{
		InitializeComponent();
	}
}
