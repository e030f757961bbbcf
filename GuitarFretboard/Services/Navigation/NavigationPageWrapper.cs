/*
 * NavigationPage that sends the hardware back button through the navigation service's GoBackAsync
 * instead of the default pop, so popups close first and view models get their navigation calls.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Services.Navigation
{
    internal class NavigationPageWrapper : NavigationPage
    {

        public NavigationPageWrapper() : base()
        {
            Initialize();
        }

        public NavigationPageWrapper(Page root) : base(root)
        {
            Initialize();
        }

        private INavigationService _navigationService;

        protected override bool OnBackButtonPressed()
        {
            // The press is reported handled at once, before the navigation completes.
            _ = _navigationService.GoBackAsync();
            return true;
        }

        private void Initialize()
        {
            _navigationService = Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService<INavigationService>();
        }

    }
}
