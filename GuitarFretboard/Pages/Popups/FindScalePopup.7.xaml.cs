using GuitarFretboard.ViewModels.Popups;
using GuitarFretboard.ViewModels.UserControls;
using SQLite;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FindScalePopup : BasePopup
{
    public FindScalePopup(int pageId)
    {
        InitializeComponent();
#if WINDOWS
        FindScaleView.HeightRequest = 549;
        FindScaleView.WidthRequest = 520;
#endif
        FindScalePopupViewModel viewModel = new(pageId, this);
        BindingContext = viewModel;
    }
}
