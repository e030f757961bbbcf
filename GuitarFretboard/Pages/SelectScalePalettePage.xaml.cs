using GuitarFretboard.Controls.Palette;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

public partial class SelectScalePalettePage : BasePage
{
    public SelectScalePalettePage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A row's swatches need the page's interval names as well as the row's palette.
    /// </summary>
    private void Palette_BindingContextChanged(object sender, EventArgs e)
    {
        var palette = (Palette)sender;
        if (palette.BindingContext is ScalePalette scalePalette && BindingContext is SelectScalePalettePageViewModel viewModel)
            palette.Colors = scalePalette.ToPaletteColors(viewModel.IntervalNameMap);
    }
}
