/*
 * Base for page view models: it holds the navigation and telemetry services, bindable IsBusy and
 * Title, and records a screen event on each navigation to the page. Subclasses supply ScreenName
 * and can turn tracking off by overriding TrackScreenEvent.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Extensions;

namespace GuitarFretboard.ViewModels
{
    abstract class BaseViewModel : BindableBase, INavigationAware, IInitialize
    {
        /// <summary>
        /// Used as a parameter key; senders put their own ScreenName under it so the target page
        /// can log where it was opened from.
        /// </summary>
        protected const string NavigatedFromScreenName = "NavigatedFromScreenName";

        protected readonly INavigationService _navigationService;
        protected readonly ITelemetryService _telemetryService;

        bool _isBusy;
        string _title;

        public abstract string ScreenName { get; }
        public virtual bool TrackScreenEvent { get; } = true;

        public BaseViewModel(INavigationService navigationService, ITelemetryService telemetryService)
        {
            _navigationService = navigationService;
            _telemetryService = telemetryService;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        public virtual void Initialize(NavigationParameters parameters) { }

        public virtual void OnNavigatedFrom(NavigationParameters parameters) { }

        /// <summary>
        /// Logs the screen together with its source when the parameters carry that key, and logs
        /// only the screen's own name when they do not.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationParameters parameters) 
        {
            if (TrackScreenEvent)
            {
                if (parameters.TryGetValue(NavigatedFromScreenName, out string navigatedFromScreenName))
                {
                    _telemetryService.TrackScreenOpenedFrom(ScreenName, navigatedFromScreenName);
                }
                else
                {
                    _telemetryService.TrackScreen(ScreenName);
                }
            }
        }
    }
}
