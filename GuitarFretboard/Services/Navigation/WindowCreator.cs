/*
 * Supplies the app window: CreateWindow asks the navigation service to set the main page from the
 * registry's start-page key and its wrap-in-navigation-page flag, then returns a new Window around
 * whatever app.MainPage holds after that call.
 */
namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// Makes the app's window and opens the registered start page in it.
    /// </summary>
    internal class WindowCreator : IWindowCreator
    {
        private readonly INavigationService _navigationService;
        private readonly IPageRegistry _pageRegistry;

        public WindowCreator(INavigationService navigationService, IPageRegistry pageRegistry)
        {
            _navigationService = navigationService;
            _pageRegistry = pageRegistry;
        }

        public Window CreateWindow(Application app, IActivationState activationState)
        {
            _navigationService.SetMainPage(_pageRegistry.StartPageKey, _pageRegistry.WrapStartPageIntoNavigationPage);

            return new Window(app.MainPage);
        }
    }
}
