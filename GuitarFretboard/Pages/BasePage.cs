namespace GuitarFretboard.Pages
{
    /// <summary>
    /// Base of every page: each page draws its own header, so the navigation bar is hidden.
    /// </summary>
    public class BasePage : ContentPage
    {
        public BasePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
        }
    }
}
