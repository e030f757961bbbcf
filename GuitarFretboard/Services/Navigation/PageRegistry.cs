/*
 * Records which page or popup type belongs to which navigation key and optional view model type.
 * Every recorded type is also registered as transient in the app's service collection, so
 * NavigationService resolves fresh instances. Pages and popups are kept in separate lists, and
 * every lookup takes the first matching entry: the earliest registration wins for a duplicated
 * key, and a missing key throws InvalidOperationException from First.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace GuitarFretboard.Services.Navigation
{
    public class PageRegistry : IPageRegistry
    {
        private readonly IServiceCollection _serviceCollection;
        /// <summary>
        /// Each entry holds the page type, the view model type or null, and the key or null.
        /// </summary>
        private List<(Type Type, Type ViewModelType, string Key)> _mapping = new List<(Type, Type, string)>();
        private List<(Type Type, Type ViewModelType, string Key)> _popupMapping = new List<(Type, Type, string)>();

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool WrapStartPageIntoNavigationPage { get; set; } = true;
        
        public PageRegistry(IServiceCollection serviceCollection)
        {
            _serviceCollection = serviceCollection;
        }

        /// <summary>
        /// Must be set by the registration callback; UseNavigation throws when it is null or empty.
        /// </summary>
        public string StartPageKey { get; set; }
        public void RegisterForNavigation<TPage, TViewModel>(string key)
            where TPage : Microsoft.Maui.Controls.Page
            where TViewModel : class
        {
            _mapping.Add((typeof(TPage), typeof(TViewModel), key));

            _serviceCollection.AddTransient<TPage>();
            _serviceCollection.AddTransient<TViewModel>();
        }

        /// <summary>
        /// An entry without a key can still be found by page type, as SetMainPage does for flyout
        /// and detail pages, but not by any non-null key.
        /// </summary>
        public void RegisterForNavigation<TPage, TViewModel>() 
            where TPage : Microsoft.Maui.Controls.Page 
            where TViewModel : class
        {
            _mapping.Add((typeof(TPage), typeof(TViewModel), null));

            _serviceCollection.AddTransient<TPage>();
            _serviceCollection.AddTransient<TViewModel>();
        }

        public void RegisterForNavigation<TPage>(string key)
            where TPage : Microsoft.Maui.Controls.Page
        {
            // A null view model type makes NavigationService skip view model resolution for this
            // page.
            _mapping.Add((typeof(TPage), null, key));

            _serviceCollection.AddTransient<TPage>();
        }

        public void RegisterForNavigation<TPage>()
            where TPage : Microsoft.Maui.Controls.Page
        {
            _mapping.Add((typeof(TPage), null, null));

            _serviceCollection.AddTransient<TPage>();
        }

        public Type GetPageType(string key)
        {
            return _mapping.First(x => x.Key == key).Type;
        }

        public Type GetViewModelType(string key)
        {
            return _mapping.First(x => x.Key == key).ViewModelType;
        }

        /// <summary>
        /// Used for pages reached by type rather than key, such as a FlyoutPage's flyout and
        /// detail; the page type must appear in the mapping.
        /// </summary>
        public Type GetViewModelType(Type pageType)
        {
            return _mapping.First(x => x.Type == pageType).ViewModelType;
        }

        public void RegisterPopupForNavigation<TPopup, TViewModel>(string key)
            where TPopup : PopupPage
            where TViewModel : class
        {
            _popupMapping.Add((typeof(TPopup), typeof(TViewModel), key));

            _serviceCollection.AddTransient<TPopup>();
            _serviceCollection.AddTransient<TViewModel>();
        }

        public void RegisterPopupForNavigation<TPopup>(string key)
            where TPopup : PopupPage
        {
            _popupMapping.Add((typeof(TPopup), null, key));

            _serviceCollection.AddTransient<TPopup>();
        }

        public Type GetPopupType(string key)
        {
            return _popupMapping.First(x => x.Key == key).Type;
        }

        public Type GetPopupViewModelType(string key)
        {
            return _popupMapping.First(x => x.Key == key).ViewModelType;
        }

        /// <summary>
        /// A key counts as registered if either list holds it; NavigationService checks popups
        /// first when a key is in both.
        /// </summary>
        public bool IsKeyRegistered(string key)
        {
            return IsKeyForPageRegistered(key) || IsKeyForPopupRegistered(key);
        }

        public bool IsKeyForPageRegistered(string key)
        {
            return _mapping.Any(x => x.Key == key);
        }

        public bool IsKeyForPopupRegistered(string key)
        {
            return _popupMapping.Any(x => x.Key == key);
        }
    }
}
