/*
 * Declares key-based navigation: awaitable push, back and closing of all popups, a synchronous
 * main-page swap with optional navigation-page wrapping, and app sleep and resume forwarding.
 */
namespace GuitarFretboard.Services.Navigation
{
    public interface INavigationService
    {
        Task NavigateAsync(string key, NavigationParameters parameters = null);

        Task GoBackAsync(NavigationParameters parameters = null);

        void SetMainPage(string key, bool wrapIntoNavigationPage, NavigationParameters parameters = null);

        Task CloseAllPopups();


        void ProcessAppSleep();

        void ProcessAppResume();
    }
}
