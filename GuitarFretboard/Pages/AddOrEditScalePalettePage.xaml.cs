/*
 * Builds the scale palette page, then gives its intervals grid an item template.
 */
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Pages;

public partial class AddOrEditScalePalettePage : BasePage
{
    public AddOrEditScalePalettePage()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates intervalsGrid from the XAML.
        intervalsGrid.ItemTemplate = CreatePaletteColorTemplate();
    }
}
