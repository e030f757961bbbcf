/*
 * Page that loads its compiled XAML and passes the injected trainer-selection view model to the
 * base page.
 */
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage : BasePage
{
	public SelectTrainerGamePage(SelectTrainerGameViewModel vm) : base(vm)
	{
		InitializeComponent();
	}
}
