/*
 * Hosts the app's flyout menu beside a detail page. It opens or closes the flyout whenever any
 * sender posts OpenMenu or CloseMenu through MessagingCenter, and it passes navigation parameters
 * on to the detail page's view model.
 */
using GuitarFretboard.ViewModels;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GuitarFretboard.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : FlyoutPage, INavigatedAware
    {
        public HomePage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            MessagingCenter.Subscribe<object>(this, "OpenMenu", OpenMenu);
            MessagingCenter.Subscribe<object>(this, "CloseMenu", CloseMenu);
        }

        private void OpenMenu(object sender) =>
            IsPresented = true;

        private void CloseMenu(object sender) =>
            IsPresented = false;

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// The detail page's binding context must implement INavigatedAware, or this cast throws.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            ((INavigatedAware)Detail.BindingContext).OnNavigatedTo(parameters);
        }
    }
}
