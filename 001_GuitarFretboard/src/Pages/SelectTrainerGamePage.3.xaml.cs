using GuitarFretboard.Pages.Trainers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage : BasePage
{
	/// <summary>
	/// Page for choosing a fretboard trainer game; layout comes from its compiled XAML.
	/// </summary>
	public SelectTrainerGamePage()
	{
		// Must run first so named XAML elements exist before use.
		InitializeComponent();
	}
}
