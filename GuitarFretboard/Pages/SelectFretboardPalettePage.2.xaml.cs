/*
 * Constructs the palette selection page; its constructor does nothing but call
 * InitializeComponentBase.
 */
using Microsoft.Extensions.DependencyInjection;
using GuitarFretboard.ViewModels;
using GuitarFretboard.Miscellaneous;

namespace GuitarFretboard.Pages;

public partial class SelectFretboardPalettePage : BasePage
{
	public SelectFretboardPalettePage()
	{
		InitializeComponentBase();
	}
}
