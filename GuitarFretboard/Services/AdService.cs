/*
 * Loads and shows an interstitial ad at most once per calendar day, and only for users who are
 * online and not pro. LoadInterstitial asks the shared plugin instance to load an ad. The plugin's
 * loaded event sets IsLoaded and raises InterstitialLoaded. ShowLoadedInterstitial or
 * CountLoadedInterstitialAsShown then uses up the loaded ad and stores today's date, which blocks
 * further loads until the next day.
 */
using Plugin.MauiMTAdmob;
using System;

namespace GuitarFretboard.Services
{
    class AdService : IAdService
    {
        private const string InterstitialAdUnitIdAndroid = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        private readonly ISettingsService _settingsService;
        private readonly IConnectivityService _connectivityService;
        private readonly ITelemetryService _telemetryService;

        public AdService(ISettingsService settingsService, IConnectivityService connectivityService, ITelemetryService telemetryService)
        {
            _settingsService = settingsService;
            _connectivityService = connectivityService;
            _telemetryService = telemetryService;

            // The plugin instance is shared, so a load started from any caller ends in this
            // handler.
            CrossMauiMTAdmob.Current.OnInterstitialLoaded += OnInterstitialLoaded;
        }

        public event Action InterstitialLoaded;
        public event Action InterstitialLoadingFailed;

        public bool IsLoading { get; private set; }
        public bool IsLoaded { get; private set; }

        public void LoadInterstitial()
        {
            if (_connectivityService.HasInternetConnection == false)
                return;

            if (_settingsService.IsPro)
                return;

            // The comparison is strict, so after an ad is shown on one day the next load can only
            // happen from the following day on.
            if (DateTime.Now.Date > _settingsService.LastAdShowedDate)
            {
                try
                {
                    // Set before the call so the catch can undo it; only exceptions thrown
                    // synchronously by the load call reach the catch.
                    IsLoading = true;

                    CrossMauiMTAdmob.Current.LoadInterstitial(GetUnitId());
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    _telemetryService.TrackError(ex);

                    InterstitialLoadingFailed?.Invoke();
                }
            }
        }

        public void ShowLoadedInterstitial()
        {
            if (IsLoaded)
            {
                // Cleared before showing so a repeated call cannot show the same ad twice.
                IsLoaded = false;

                _settingsService.LastAdShowedDate = DateTime.Now.Date;

                CrossMauiMTAdmob.Current.ShowInterstitial();
            }
        }

        public void CountLoadedInterstitialAsShown()
        {
            if (IsLoaded)
            {
                // Uses up the loaded ad without displaying it, but still spends today's allowance.
                IsLoaded = false;

                _settingsService.LastAdShowedDate = DateTime.Now.Date;
            }
        }

        private void OnInterstitialLoaded(object sender, EventArgs e)
        {
            IsLoaded = true;
            IsLoading = false;

            InterstitialLoaded?.Invoke();
        }

        private string GetUnitId()
        {
            return InterstitialAdUnitIdAndroid;
        }
    }
}
