using GuitarFretboard.Common;
using Microsoft.Maui.Controls;
using GuitarFretboard.Objects;
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics;
using GuitarFretboard.Data;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTuningPage : BasePage
{
    public SelectTuningPage()
	{
		// Builds the page from its markup; named elements stay null before this.
		InitializeComponent();
    }
}
