using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace GuitarFretboard.Pages;

public partial class SelectTrainerGamePage : BasePage
{
	/// <summary>
	/// Page for choosing a fretboard trainer game; layout is built in code (InitializeComponent).
	/// </summary>
	public SelectTrainerGamePage()
	{
		// Must run first so named XAML elements exist before use.
		InitializeComponent();
	}
}
