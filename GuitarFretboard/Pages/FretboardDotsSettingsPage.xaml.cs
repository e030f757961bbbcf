namespace GuitarFretboard.Pages
{
    public partial class FretboardDotsSettingsPage : BasePage
    {
        public FretboardDotsSettingsPage()
        {
            // Builds the controls declared in the page's matching XAML markup.
            this.InitializeComponent();
        }
    }
}
