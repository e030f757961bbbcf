using GuitarFretboard.Models;
using GuitarFretboard.Pages.DataTemplateSelectors;
using GuitarFretboard.Resources;
using GuitarFretboard.ViewModels;
using System.Threading;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectScalePage : BasePage
{
    /// <summary>
    /// Static, so one token source is shared by every instance of this page rather than per page.
    /// </summary>
    static CancellationTokenSource CancelTimer { get; set; } = new();

    public SelectScalePage()
    {
        // Must run first so the XAML-named elements and resources such as the menu item template
        // selector exist before anything uses them.
        InitializeComponent();

        var menuItemTemplateSelector = (ScaleMenuItemDataTemplateSelector)Resources["ScaleMenuItemDataTemplateSelector"];
        menuItemTemplateSelector.AddScaleItemTemplate = CreateAddCustomScaleTemplate();
        menuItemTemplateSelector.AddFavoriteScaleItemTemplate = new DataTemplate(new AddFavoriteScaleTemplate(this).LoadDataTemplate);
    }
}
