using GuitarFretboard.Resources;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectFretboardPalettePage : BasePage
{
    public SelectFretboardPalettePage()
    {
        InitializeComponent();
        InitializeContent();
#if AMAZON
		BannerAd.IsVisible = false;
#endif
	}
}
