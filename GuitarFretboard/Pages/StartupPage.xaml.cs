namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StartupPage : BasePage
{
    public StartupPage()
    {
        // StartupPageViewModel does the start-up work; the page only shows that it is busy.
        InitializeComponent();
    }
}
