/*
 * Wires navigation into the MAUI app builder. It registers the navigation and popup services and
 * lets the caller fill a page registry that adds each page and view model to the same service
 * collection. It also hooks Android activity lifecycle events: on MainActivity creation the
 * NavigationService back callback is attached, and on pause and resume its background flag is
 * flipped so sleep, resume and deferred main-page changes reach the right view model.
 */
using System;
using System.Threading.Tasks;
using GuitarFretboard.Platforms.Android.Services.Navigation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace GuitarFretboard.Services.Navigation
{
    internal static class NavigationExtensions
    {
        public static MauiAppBuilder UseNavigation(this MauiAppBuilder builder, Action<IPageRegistry> registerPages)
        {
            builder.Services.AddSingleton<INavigationService, NavigationService>();
            builder.Services.AddSingleton<IPopupService, PopupService>();

            // The registry writes transient registrations into builder.Services as pages are
            // registered, so it must exist before the callback runs.
            var pageRegistry = new PageRegistry(builder.Services);

            registerPages(pageRegistry);

            // The callback must choose a start page; a null or empty key stops startup here.
            if (string.IsNullOrEmpty(pageRegistry.StartPageKey))
                throw new Exception("StartPageKey must be set in PageRegistry");

            // The same instance that received the registrations is registered, so
            // NavigationService sees exactly the mapping the callback built.
            builder.Services.AddSingleton<IPageRegistry>(pageRegistry);

            builder.Services.AddTransient<IWindowCreator, WindowCreator>();

            builder.ConfigureLifecycleEvents(lifecycle =>
            {
                lifecycle.AddAndroid(android =>
                            android.OnCreate((activity, savedInstanceState) =>
                            {
                                if (activity is MainActivity mainActivity)
                                {
                                    // The cast requires the concrete NavigationService behind
                                    // INavigationService, as registered above.
                                    var navigationService =
                                        Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService<INavigationService>() as NavigationService;

                                    mainActivity.OnBackPressedDispatcher.AddCallback(navigationService.BackButtonCallback);

                                }
                            }));

                lifecycle.AddAndroid(android =>
                            android.OnResume(activity =>
                            {
                                if (activity is not MainActivity)
                                    return;

                                var navigationService =
                                Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService<INavigationService>() as NavigationService;

                                // The flag is cleared before ProcessAppResume; this also releases
                                // any SetMainPageAsync waiting in WaitForAppToReturnToForeground
                                // on its next one-second poll.
                                navigationService.IsAppBackgrounded = false;
                                navigationService.ProcessAppResume();

                            }));

                lifecycle.AddAndroid(android =>
                        android.OnPause(activity =>
                        {
                            if (activity is not MainActivity)
                                return;

                            var navigationService =
                                   Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService<INavigationService>() as NavigationService;

                            // While the flag is set, later SetMainPageAsync calls wait until
                            // OnResume clears it.
                            navigationService.IsAppBackgrounded = true;
                            navigationService.ProcessAppSleep();

                        }));

            });

            return builder;
        }

        /// <summary>
        /// Defers a main-page switch until the app is in the foreground, then performs it
        /// synchronously; the cast ties this extension to NavigationService.
        /// </summary>
        public static async Task SetMainPageAsync(this INavigationService navigationService, string key, bool wrapIntoNavigationPage, NavigationParameters? parameters = null)
        {
            await ((NavigationService)navigationService).WaitForAppToReturnToForeground();
            navigationService.SetMainPage(key, wrapIntoNavigationPage, parameters);
        }
    }
}
