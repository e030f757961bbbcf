using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

#nullable disable
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AddOrEditFretboardPalettePage : BasePage
{
    /// <summary>
    /// Page and view model come from the caller; the view model reaches the colour picker only
    /// through the page passed here.
    /// </summary>
    public AddOrEditFretboardPalettePage(AddOrEditFretboardPalettePageViewModel viewModel, Pages.ColorPickerPage colorPickerPage)
        : base(viewModel)
    {
        InitializeComponent();
        InitializeSafeArea();

        viewModel.ColorPickerPage = colorPickerPage;
        // Set after InitializeComponent so the view model gets this page's Navigation for pushing
        // the picker.
        viewModel.Navigation = Navigation;
    }
}
