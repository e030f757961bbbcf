/*
 * Constructor for the trainer game selection page: it builds the XAML-defined view, then makes two
 * calls in sequence on the shared AdHelper instance.
 */
using FFImageLoading;
using GuitarFretboard.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
[XamlFilePath("Pages\\SelectTrainerGamePage.xaml")]
public partial class SelectTrainerGamePage : BasePage
{
    public SelectTrainerGamePage()
    {
        InitializeComponent();
        AdHelper.AdHelperMain.ShowAdIfRandom();
        // Runs after ShowAdIfRandom, so it acts on whatever state that call left.
        AdHelper.AdHelperMain.HideAds();
    }
}
