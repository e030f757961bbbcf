/*
 * Drives page and popup navigation for the first application window, resolving pages, popups and
 * their view models from the service provider through the page registry. Pushes and pops inform
 * the leaving view model with OnNavigatedFrom, switch the screen, then inform the arriving view
 * model with OnNavigatedTo using the same parameters object. Popups live on an in-memory list
 * whose last item is the topmost, above whatever page is current, and back navigation closes the
 * top popup before any page is popped. After each push or pop the Android back callback is enabled
 * or disabled so the system handles back only at a root page with no popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Activity;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Services.Navigation
{
    internal class NavigationService : INavigationService
    {

        /// <summary>
        /// The cast to the Controls Application gives access to MainPage and Windows; any other
        /// IApplication implementation fails here with InvalidCastException.
        /// </summary>
        public NavigationService(IApplication application, IServiceProvider serviceProvider,
                IPageRegistry pageRegistry, ITelemetryService telemetryService,
                IPopupService popupService)
        {
            _application = (Application)application;
            _serviceProvider = serviceProvider;
            _pageRegistry = pageRegistry;
            _telemetryService = telemetryService;
            _popupService = popupService;
        }

        /// <summary>
        /// On Android API 26 and later this reports whether animators are enabled on the device, so
        /// popups skip animations when they are turned off; older versions assume they are on.
        /// </summary>
        private bool SystemAnimationsEnabled
        {
            get
            {
                if (!OperatingSystem.IsAndroidVersionAtLeast(26))
                    return true;

                var result = Android.Animation.ValueAnimator.AreAnimatorsEnabled();

                return result;
            }
        }

        private BackCallback? _backButtonCallback;
        /// <summary>
        /// Created once on first access and disabled until UpdateCallback enables it; UseNavigation
        /// registers this instance with MainActivity's back dispatcher.
        /// </summary>
        public BackCallback BackButtonCallback => _backButtonCallback ??= new BackCallback(OnBackPressed)
        {
            Enabled = false
        };

        /// <summary>
        /// Set by the Android OnPause and OnResume hooks.
        /// </summary>
        public bool IsAppBackgrounded { get; set; }

        /// <summary>
        /// Polls once a second while the flag is set, so a caller continues up to a second after
        /// the app returns; if the app never resumes, the task never completes.
        /// </summary>
        public async Task WaitForAppToReturnToForeground()
        {
            while (IsAppBackgrounded)
            {
                await Task.Delay(1000);
            }
        }

        public async Task GoBackAsync(NavigationParameters? parameters = null)
        {
            // One parameters object, marked Back, is passed to both the leaving and the arriving
            // view model.
            if (parameters == null)
                parameters = new NavigationParameters();

            parameters.NavigationMode = NavigationMode.Back;

            if (_popupNavigationStack.Any())
            {
                var currentPopup = _popupNavigationStack.Last();

                _telemetryService.AddBreadcrumb("Back popup navigation",
                    new Dictionary<string, string>() { { "popup", currentPopup.GetType().Name } }, "navigation");

                // Read once, so the exit and disposing animations follow the same setting.
                var animated = SystemAnimationsEnabled;

                // The exit animation finishes before the popup is detached, so it stays on screen
                // while animating.
                if (animated)
                    await currentPopup.DisappearingAnimation();

                currentPopup.SendDisappearing();
                var window = _application.Windows.FirstOrDefault();
                _popupService.DetachFromWindow(currentPopup, window);
                currentPopup.Parent = null;
                // Removing it before notifying makes the list's new last item the popup that is
                // now on top.
                _popupNavigationStack.Remove(currentPopup);

                if (animated)
                    currentPopup.DisposingAnimation();

                // Prepare popup's view model
                if (currentPopup.BindingContext is INavigationAware popupAwareViewModel)
                {
                    popupAwareViewModel.OnNavigatedFrom(parameters);
                }

                // The newly exposed screen is the next popup if any remain, otherwise the current
                // page.
                if (_popupNavigationStack.Any())
                {
                    if (_popupNavigationStack.Last().BindingContext is INavigationAware popupPreviousAwareViewModel)
                    {
                        popupPreviousAwareViewModel.OnNavigatedTo(parameters);
                    }
                }
                else
                {
                    // Prepare application's view model
                    if (GetCurrentPage().BindingContext is INavigationAware pageAwareViewModel)
                    {
                        pageAwareViewModel.OnNavigatedTo(parameters);
                    }
                }

                // Handlers are disconnected only after the popup is off the window and both view
                // models have been notified.
                CleanUpHandlers(currentPopup);
            }
            else
            {
                var currentPage = GetCurrentPage();

                _telemetryService.AddBreadcrumb("Back page navigation",
                    new Dictionary<string, string>() { { "page", currentPage.GetType().Name } }, "navigation");

                // Prepare view model
                if (currentPage.BindingContext is INavigationAware leavingAwareViewModel)
                {
                    leavingAwareViewModel.OnNavigatedFrom(parameters);
                }

                // Pops without animation; afterwards GetCurrentPage returns the page underneath.
                await currentPage.Navigation.PopAsync(false);

                if (GetCurrentPage().BindingContext is INavigationAware previousAwareViewModel)
                {
                    previousAwareViewModel.OnNavigatedTo(parameters);
                }

                CleanUpHandlers(currentPage);
            }

            // Example: popping from a two-page stack with no popups leaves one page, so the
            // callback is disabled and the next back press goes to the system.
            UpdateCallback();
        }

        public async Task NavigateAsync(string key, NavigationParameters parameters)
        {
            if (parameters == null)
                parameters = new NavigationParameters();


            parameters.NavigationMode = NavigationMode.New;


            // Captured before any change; a page push is made from this page even when popups are
            // open above it.
            var currentPage = GetCurrentPage();

            // Prepare leavingView model
            if (_popupNavigationStack.Any())
            {
                if (_popupNavigationStack.Last().BindingContext is INavigationAware popupPreviousAwareViewModel)
                {
                    popupPreviousAwareViewModel.OnNavigatedFrom(parameters);
                }
            }
            else
            {
                // Prepare application's view model
                if (currentPage.BindingContext is INavigationAware pageAwareViewModel)
                {
                    pageAwareViewModel.OnNavigatedFrom(parameters);
                }
            }


            // Popup keys are checked first, so a key registered as both popup and page opens the
            // popup.
            if (_pageRegistry.IsKeyForPopupRegistered(key))
            {
                var popup = ResolvePopup(key);
                var viewModel = ResolvePopupViewModel(key);


                _telemetryService.AddBreadcrumb("Popup navigation",
                    new Dictionary<string, string>() { { "popup", popup.GetType().Name } }, "navigation");

                if (viewModel != null)
                {
                    // Initialize runs before the view model becomes the binding context.
                    if (viewModel is IInitialize init)
                        init.Initialize(parameters);

                    popup.BindingContext = viewModel;
                }


                // Setup the popup
                var window = _application.Windows.FirstOrDefault();
                var animated = SystemAnimationsEnabled;

                popup.Parent = window;

                // A background tap closes the popup through GoBackAsync only when the popup allows
                // it; GoBackAsync closes whichever popup is on top at that moment.
                popup.BackgroundClicked += async () =>
                {
                    if (!popup.CloseOnBackgroundClick)
                        return;

                    await GoBackAsync();
                };

                // The starting animation state is applied before the popup is attached to the
                // window.
                if (animated)
                    popup.PreparingAnimation();

                // Attach to the screen
                _popupService.AttachToWindow(popup, window);

                popup.SendAppearing();

                // Added to the list before the appearing animation is awaited, so a back press
                // during the animation already sees this popup as the top.
                _popupNavigationStack.Add(popup);

                if (animated)
                    await popup.AppearingAnimation();

                // Prepare tareget view model
                if (viewModel != null)
                {
                    // OnNavigatedTo runs only after the appearing animation has finished.
                    if (viewModel is INavigationAware aware)
                    {
                        aware.OnNavigatedTo(parameters);
                    }
                }
            }
            else
            {
                var page = ResolvePage(key);
                var viewModel = ResolveViewModel(key);
                _telemetryService.AddBreadcrumb("Page navigation",
                    new Dictionary<string, string>() { { "page", page.GetType().Name } }, "navigation");


                if (viewModel != null)
                {
                    if (viewModel is IInitialize init)
                        init.Initialize(parameters);

                    page.BindingContext = viewModel;
                }
                // Pushed with the default animation; OnNavigatedTo follows once the push
                // completes.
                await currentPage.Navigation.PushAsync(page);

                // Prepare view model
                if (viewModel != null)
                {
                    if (viewModel is INavigationAware targetAwareViewModel)
                    {
                        targetAwareViewModel.OnNavigatedTo(parameters);
                    }
                }
            }

            // Example: pushing a second page onto a one-page stack makes the count two, so the
            // callback is enabled and Android back is routed to GoBackAsync.
            UpdateCallback();
        }
        /// <summary>
        /// Replaces the application's main page without animation and without touching the popup
        /// list.
        /// </summary>
        public void SetMainPage(string key, bool wrapIntoNavigationPage, NavigationParameters? parameters = null)
        {
            if (parameters == null)
                parameters = new NavigationParameters();

            parameters.NavigationMode = NavigationMode.New;

            var page = ResolvePage(key);

            _telemetryService.AddBreadcrumb("Main page navigation",
                new Dictionary<string, string>() { { "page", page.GetType().Name } }, "navigation");

            // A NavigationPage cannot be the target; wrapping is requested through
            // wrapIntoNavigationPage instead.
            if (page is NavigationPage)
                throw new Exception("Navigation to NavigationPage isn't supported");

            object? viewModel = null;
            // The flyout and detail view models are resolved by page type, so both page types must
            // be in the registry or its First call throws. Only one view model later gets
            // OnNavigatedTo: the detail's if it has one, otherwise the flyout's.
            if (page is FlyoutPage flyoutPage)
            {
                if (flyoutPage.Flyout == null || flyoutPage.Detail == null)
                    throw new Exception("Navigation to FlyoutPage can't be done if Flyout and Detail pages aren't set.");


                var flyoutViewModel = ResolveViewModel(flyoutPage.Flyout.GetType());
                if (flyoutViewModel != null)
                {
                    if (flyoutViewModel is IInitialize init0)
                        init0.Initialize(parameters);

                    flyoutPage.Flyout.BindingContext = flyoutViewModel;
                    viewModel = flyoutViewModel;
                }

                // For a detail wrapped in a NavigationPage, the view model is bound to that
                // NavigationPage's current page rather than to the wrapper.
                if (flyoutPage.Detail is NavigationPage detailNavigationPage)
                {
                    var viewModel1 = ResolveViewModel(detailNavigationPage.CurrentPage.GetType());
                    if (viewModel1 != null)
                    {
                        if (viewModel1 is IInitialize init1)
                            init1.Initialize(parameters);

                        detailNavigationPage.CurrentPage.BindingContext = viewModel1;
                        viewModel = viewModel1;
                    }
                }
                else
                {
                    var viewModel1 = ResolveViewModel(flyoutPage.Detail.GetType());
                    if (viewModel1 != null)
                    {
                        if (viewModel1 is IInitialize init2)
                            init2.Initialize(parameters);

                        flyoutPage.Detail.BindingContext = viewModel1;
                        viewModel = viewModel1;
                    }
                }
            }
            else
            {
                var viewModel1 = ResolveViewModel(key);
                if (viewModel1 != null)
                {
                    if (viewModel1 is IInitialize init3)
                        init3.Initialize(parameters);

                    page.BindingContext = viewModel1;
                    viewModel = viewModel1;
                }
            }




            // The old page is kept so its handlers can be disconnected after the new one is shown.
            var oldPage = _application.MainPage;

            if (wrapIntoNavigationPage)
            {
                _application.MainPage = new NavigationPageWrapper(page);
            }
            else
            {
                _application.MainPage = page;
            }

            if (viewModel != null)
            {
                if (viewModel is INavigationAware aware)
                {
                    aware.OnNavigatedTo(parameters);
                }
            }

            // The old page's view model gets no OnNavigatedFrom; only its handlers are
            // disconnected.
            if (oldPage != null)
            {
                CleanUpHandlersRecursively(oldPage);
            }
        }

        /// <summary>
        /// The count is taken up front because each GoBackAsync removes one popup; with none open
        /// nothing happens.
        /// </summary>
        public async Task CloseAllPopups()
        {
            if (_popupNavigationStack.Any())
            {
                var numberOfPopups = _popupNavigationStack.Count;

                for (int i = 0; i < numberOfPopups; i++)
                {
                    await GoBackAsync();
                }
            }
        }

        /// <summary>
        /// Finds the page the user sees beneath any popups. Example: a FlyoutPage whose Detail is a
        /// NavigationPage yields that NavigationPage's CurrentPage, while a NavigationPage whose
        /// current page is a FlyoutPage yields the Detail as is, without unwrapping it further.
        /// </summary>
        private Page GetCurrentPage()
        {
            if (_application.MainPage is NavigationPage navigationPage)
            {
                if (navigationPage.CurrentPage is FlyoutPage)
                {
                    return ((FlyoutPage)navigationPage.CurrentPage).Detail;
                }

                return navigationPage.CurrentPage;
            }

            if (_application.MainPage is FlyoutPage page)
            {
                if (page.Detail is NavigationPage)
                {
                    return ((NavigationPage)page.Detail).CurrentPage;
                }

                return page.Detail;
            }

            return _application.MainPage;
        }

        private readonly IServiceProvider _serviceProvider;
        private readonly IPageRegistry _pageRegistry;
        private readonly ITelemetryService _telemetryService;
        private readonly IPopupService _popupService;
        private Application _application;

        private Page ResolvePage(string key)
        {
            return (Page)_serviceProvider.GetService(_pageRegistry.GetPageType(key));
        }

        /// <summary>
        /// A page registered without a view model has a null type here and yields null, so no
        /// binding context is set; an unregistered key throws from First in the registry.
        /// </summary>
        private object? ResolveViewModel(string key)
        {
            var viewModelType = _pageRegistry.GetViewModelType(key);
            if (viewModelType == default)
                return null;

            return _serviceProvider.GetService(viewModelType);
        }
        private object? ResolveViewModel(Type pageTupe)
        {
            var viewModelType = _pageRegistry.GetViewModelType(pageTupe);
            if (viewModelType == default)
                return null;

            return _serviceProvider.GetService(viewModelType);
        }

        private PopupPage ResolvePopup(string key)
        {
            return (PopupPage)_serviceProvider.GetService(_pageRegistry.GetPopupType(key));
        }

        private object? ResolvePopupViewModel(string key)
        {
            var viewModelType = _pageRegistry.GetPopupViewModelType(key);
            if (viewModelType == default)
                return null;

            return _serviceProvider.GetService(viewModelType);
        }

        /// <summary>
        /// Disconnects the handler of each element in the visual tree below the given element; a
        /// failing handler is reported to telemetry and the rest are still processed.
        /// </summary>
        private void CleanUpHandlers(IVisualTreeElement page)
        {
            var visualChildren = page.GetVisualTreeDescendants().OfType<IElement>();

            foreach (var visualChild in visualChildren)
            {
                try
                {
                    visualChild.Handler?.DisconnectHandler();
                }
                catch (Exception ex)
                {
                    _telemetryService.TrackError(ex);
                }

            }
        }

        /// <summary>
        /// A NavigationPage is cleaned page by page through its stack; a FlyoutPage has its own
        /// tree cleaned and then its Detail visited, so a NavigationPage detail's stack is covered
        /// too.
        /// </summary>
        private void CleanUpHandlersRecursively(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack)
                {
                    CleanUpHandlersRecursively(child);
                }
            }
            else if (page is FlyoutPage flyoutPage)
            {
                CleanUpHandlers(flyoutPage);

                CleanUpHandlersRecursively(flyoutPage.Detail);
            }
            else
            {
                CleanUpHandlers(page);
            }
        }

        /// <summary>
        /// Only the top popup's view model, or the current page's when no popup is open, is told
        /// the app went to sleep.
        /// </summary>
        public void ProcessAppSleep()
        {
            if (_popupNavigationStack.Any())
            {
                var lastPopup = _popupNavigationStack.Last().BindingContext;
                if (lastPopup is IAppLifecycleAware popupAware)
                {
                    popupAware.OnAppSleep();
                }
            }
            else
            {
                var currentPage = GetCurrentPage().BindingContext;
                if (currentPage is IAppLifecycleAware pageAware)
                {
                    pageAware.OnAppSleep();
                }

            }
        }

        public void ProcessAppResume()
        {
            if (_popupNavigationStack.Any())
            {
                var lastPopup = _popupNavigationStack.Last().BindingContext;
                if (lastPopup is IAppLifecycleAware popupAware)
                {
                    popupAware.OnAppResume();
                }
            }
            else
            {
                var currentPage = GetCurrentPage().BindingContext;
                if (currentPage is IAppLifecycleAware pageAware)
                {
                    pageAware.OnAppResume();
                }
            }
        }

        /// <summary>
        /// The callback stays enabled whenever there is something to go back to, so Android back
        /// reaches GoBackAsync; otherwise back is left to the system.
        /// </summary>
        private void UpdateCallback()
        {
            _backButtonCallback!.Enabled = !IsCurrnetPageIsRoot() || _popupNavigationStack.Any();
        }

        /// <summary>
        /// Only a NavigationPage main page, or a FlyoutPage whose Detail is a NavigationPage, can
        /// hold more than one page; any other main page counts as root.
        /// </summary>
        private bool IsCurrnetPageIsRoot()
        {
            if (_application.MainPage is NavigationPage navigationPage)
            {
                return navigationPage!.Navigation.NavigationStack.Count == 1;
            }

            if (_application.MainPage is FlyoutPage flyoutPage
                    && flyoutPage.Detail is NavigationPage flydoutNavigationPage)
            {
                return flydoutNavigationPage.Navigation.NavigationStack.Count == 1;
            }

            return true;
        }

        /// <summary>
        /// Invoked as an Action from the Android callback, hence async void. When the top popup
        /// does not allow closing on background click, the press is swallowed, since the callback
        /// stays enabled.
        /// </summary>
        private async void OnBackPressed()
        {
            if (_popupNavigationStack.Any() && !_popupNavigationStack.Last().CloseOnBackgroundClick)
                return;

            await GoBackAsync();
        }

        /// <summary>
        /// Ordered bottom to top; the last item is the visible popup.
        /// </summary>
        private List<PopupPage> _popupNavigationStack = new List<PopupPage>();
    }

    /// <summary>
    /// Adapts the AndroidX back-press callback to a plain Action and is constructed disabled.
    /// </summary>
    public class BackCallback : OnBackPressedCallback
    {
        private Action _onBackPressedAction;

        public BackCallback(Action onBackPressedAction) : base(false)
        {
            _onBackPressedAction = onBackPressedAction;
        }
        public override void HandleOnBackPressed()
        {
            _onBackPressedAction();
        }
    }
}
