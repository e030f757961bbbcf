/*
 * Runs the app's startup sequence on forward navigation and then makes the fretboard page the main
 * page. It records version history and uses the previous version to decide which seeded data sets
 * need re-seeding. It then checks purchases, resets settings when no database file exists, opens
 * the database, shows release notes, runs the gated seed and migration steps, and fills service
 * caches. The Migrated flags in settings are the shared state: they are computed here and read by
 * Migrate to choose which steps run. A migration failure offers to wipe settings and the database,
 * then rethrows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Navigation;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace GuitarFretboard.ViewModels
{
    class StartupPageViewModel : BaseViewModel
    {
        private readonly IDatabaseService _database;
        private readonly ISettingsService _settingsService;
        private readonly IPurchaseService _purchaseService;
        private readonly IConnectivityService _connectivityService;
        private readonly IAdService _adService;
        private readonly IScaleService _scaleService;
        private readonly ITuningService _tuningService;
        private readonly IScalePaletteService _scalePaletteService;
        private readonly IFretboardPaletteService _fretboardPaletteService;
        private readonly IFretboardPatternService _fretboardPatternService;
        private readonly IFavoriteScaleService _favoriteScaleService;
        private readonly IDialogsService _dialogsService;
        private readonly IWhatsNewService _whatsNewService;
        private readonly ISeedDataService _seedDataService;
        private readonly IFocusSelectionService _focusSelectionService;

        public StartupPageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            IDatabaseService database,
            ISettingsService settingsService,
            IPurchaseService purchaseService,
            IConnectivityService connectivityService,
            IAdService adService,
            IScaleService scalePalette,
            ITuningService tuningService,
            IScalePaletteService scalePaletteService,
            IFretboardPaletteService fretboardPaletteService,
            IFretboardPatternService fretboardPatternService,
            IFavoriteScaleService favoriteScaleService,
            IDialogsService dialogsService,
            IWhatsNewService whatsNewService,
            ISeedDataService seedDataService,
            IFocusSelectionService focusSelectionService
        ) : base(navigationService, telemetryService)
        {
            _database = database;
            _settingsService = settingsService;
            _purchaseService = purchaseService;
            _connectivityService = connectivityService;
            _adService = adService;
            _scaleService = scalePalette;
            _tuningService = tuningService;
            _scalePaletteService = scalePaletteService;
            _fretboardPaletteService = fretboardPaletteService;
            _fretboardPatternService = fretboardPatternService;
            _favoriteScaleService = favoriteScaleService;
            _dialogsService = dialogsService;
            _whatsNewService = whatsNewService;
            _seedDataService = seedDataService;
            _focusSelectionService = focusSelectionService;
        }

        public override bool TrackScreenEvent => false;

        public override string ScreenName => "Startup";

        /// <summary>
        /// Because this method is async void, an exception escaping it is not returned to any
        /// caller but raised on the captured context.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back to this page from another page must not repeat the startup sequence.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                return;
            }

            IsBusy = true;

            DeviceDisplay.KeepScreenOn = _settingsService.KeepScreenOn;
            // Track must run before the IsFirstLaunch and PreviousVersion properties are read
            // below.
            VersionTracking.Track();
            if (VersionTracking.IsFirstLaunchEver)
            {
                // There is no earlier ad date on the very first launch, so today is stored as the
                // starting point.
                _settingsService.LastAdShowedDate = DateTime.Today;
            }
            // The flags are recomputed whenever the version or the build changes. On the very
            // first launch they are left as stored.
            if (VersionTracking.IsFirstLaunchForCurrentVersion || VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                if (!VersionTracking.IsFirstLaunchEver)
                {
                    // PreviousVersion can be null. Falling back to the current version then makes
                    // a flag true unless its seed change version is newer than the running one.
                    Version previousVersion = new Version(VersionTracking.PreviousVersion ?? VersionTracking.CurrentVersion);
                    // A flag is true when the data was last seeded at or after the latest seed
                    // change. For example, a previous version of 2.3 against a last scales change
                    // of 2.5 gives 2.3 >= 2.5 false, so ScalesMigrated is false and Migrate
                    // re-seeds scales. A previous version of 2.6 gives true and skips that step.
                    _settingsService.ScalesMigrated = previousVersion >= _seedDataService.LastScalesSeedChangeVersion;
                    _settingsService.TuningsMigrated = previousVersion >= _seedDataService.LastTuningsSeedChangeVersion;
                    _settingsService.ScalePalettesMigrated = previousVersion >= _seedDataService.LastScalePalettesSeedChangeVersion;
                    _settingsService.FretboardPalettesMigrated = previousVersion >= _seedDataService.LastFretboardPalettesSeedChangeVersion;
                    _settingsService.FretboardPatternsMigrated = previousVersion >= _seedDataService.LastFretboardPatternsSeedChangeVersion;
                    _settingsService.FocusSelectionMigrated = previousVersion >= _focusSelectionService.LastChangeToMigrateVersion;
                }
            }
            // CheckPurchases catches and logs exceptions from the purchase flow, so a failed check
            // does not stop startup.
            await CheckPurchases();

            // Without a database file the stored ids would point at rows that do not exist, so
            // selections and zoom are reset. The five seed flags are set to false so that Migrate
            // runs every seed step into the new database.
            if (!_database.DatabaseFileExists())
            {
                _settingsService.CleanSelectedPatternIds();

                _settingsService.SelectedScaleId = 0;
                _settingsService.SelectedTuningId = 0;
                _settingsService.SelectedScalePaletteId = 0;
                _settingsService.SelectedFretboardPaletteId = 0;
                _settingsService.HighlightedChordId = 0;
                _settingsService.TrainerScaleId = 0;
                _settingsService.LastFocusSelectionId = 0;
                _settingsService.ResetZoom();
                _settingsService.ResetTrainerZoom();

                _settingsService.ScalesMigrated = false;
                _settingsService.TuningsMigrated = false;
                _settingsService.ScalePalettesMigrated = false;
                _settingsService.FretboardPalettesMigrated = false;
                _settingsService.FretboardPatternsMigrated = false;
            }

            // Opened after the reset above and before Migrate, which works on this database.
            await _database.Initialize();

            // Release notes are shown only on the first run of a new version after an earlier
            // install, and only if the service returns any entries for the previous version.
            if (VersionTracking.IsFirstLaunchForCurrentVersion && !VersionTracking.IsFirstLaunchEver)
            {
                var whatsNewInVersions = _whatsNewService.GetWhatsNewSinceVersion(new Version(VersionTracking.PreviousVersion));
                if (whatsNewInVersions.Any())
                {
                    var textSections = whatsNewInVersions
                        .Select(x => new TextSection
                        {
                            Name = $"Version {x.Version}",
                            Text = x.Description
                        })
                        .ToList();

                    await _dialogsService.ShowTextSections("What's new", textSections, "OK", true);
                }
            }

            try
            {
                // Migrate is awaited before the caches are loaded, so the services read the data
                // after seeding.
                await Migrate();
            }
            catch
            {
                var result = await _dialogsService.ShowFullscreenConfirmation(
                    "Migration error",
                    "For some reason migration to a new version has failed.\n\n" +
                    "To fix it you can choose to remove database and settings. In such case all the added custom things and settings will be removed (sorry for that).\n\n" +
                    "No matter what you chose the app will close itself after this popup.\n\n" +
                    "If you chose to Remove then the next time you launch the app it should start fine.\n\n" +
                    "If you chose to Close then you may wait for the next update and hope that it will fix it but that's very unlikely because the data and settings are most likely corrupted because of the migration fail.",
                    "Close",
                    "Remove",
                    false,
                    false);

                // A false result wipes settings and the database, which matches the dialog's
                // Remove choice.
                if (result == false)
                {
                    _settingsService.Clear();
                    _database.Remove();
                }

                // Rethrown whichever button was chosen, so startup never reaches the fretboard
                // page after a failed migration.
                throw;
            }

            // Caches are filled only after migration, and navigation to the fretboard page waits
            // for all of them.
            _adService.LoadInterstitial();
            await _scalePaletteService.LoadIntoCacheIfNeeded();
            await _fretboardPaletteService.LoadIntoCacheIfNeeded();
            await _scaleService.LoadScalesIntoCacheIfNeeded();
            await _tuningService.LoadTuningsIntoCacheIfNeeded();
            await _favoriteScaleService.LoadIntoCacheIfNeeded();

            await _navigationService.SetMainPageAsync("FretboardPage", true, null);

            IsBusy = false;
        }

        /// <summary>
        /// Each step runs only when its settings flag is false; this method reads the flags but
        /// never sets them. Fretboard patterns are handled twice under the same flag: a pre-step
        /// before any other seed, and the main step after the palettes. Keep that order when adding
        /// steps.
        /// </summary>
        private async Task Migrate()
        {
            if (!_settingsService.FretboardPatternsMigrated)
            {
                await _fretboardPatternService.PreSeedAndMigrate();
            }
            
            if (!_settingsService.ScalesMigrated)
            {
                await _scaleService.SeedAndMigrate();
            }

            if (!_settingsService.TuningsMigrated)
            {
                await _tuningService.SeedAndMigrate();
            }

            if (!_settingsService.ScalePalettesMigrated)
            {
                await _scalePaletteService.SeedAndMigrate();
            }

            if (!_settingsService.FretboardPalettesMigrated)
            {
                await _fretboardPaletteService.SeedAndMigrate();
            }

            if (!_settingsService.FretboardPatternsMigrated)
            {
                await _fretboardPatternService.SeedAndMigrate();
            }

            if (!_settingsService.FocusSelectionMigrated)
            {
                await _focusSelectionService.Migrate();
            }
        }

        /// <summary>
        /// Runs the purchase check at most once per local day, and not before the stored next-check
        /// time, except that the first launch ignores the next-check time. For example, with
        /// NextIsProCheckDate tomorrow and no first launch it returns at once. If that time has
        /// passed but LastIsProCheckDate is today, it also returns.
        /// </summary>
        private async Task CheckPurchases()
        {
            if (!_connectivityService.HasInternetConnection)
            {
                // Being offline is logged as an error and the check is skipped. No date is stored,
                // so the next start tries again.
                _telemetryService.TrackError(new Exception("No Internet connection"));
                return;
            }

            if (!VersionTracking.IsFirstLaunchEver && DateTime.UtcNow < _settingsService.NextIsProCheckDate)
            {
                return;
            }

            // LastIsProCheckDate is stored as DateTime.Today below, so this matches any earlier
            // check on the same local day.
            if (_settingsService.LastIsProCheckDate == DateTime.Today)
            {
                return;
            }

            try
            {
                var result = await _purchaseService.ProcessPurchases();
                if (result == PurchaseFlowResult.Purchased)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("Pro version granted! Thank you for buying the app. It will help to support the app and add new features. If you have any suggestions or issues please use \"Request a feature\" or \"Report a bug\" on the menu.");
                }
                else if (result == PurchaseFlowResult.Subscribed)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("Pro version granted! Thank you for buying the app. It will help to support the app and add new features. If you have any suggestions or issues please use \"Request a feature\" or \"Report a bug\" on the menu.");
                }
                else if (result == PurchaseFlowResult.PurchaseCancelled)
                {
                    // The flow reports that Pro is no longer held, and the user is told where to
                    // restore it.
                    await _dialogsService.ShowMessage("Free version", "Pro version was removed! If you are sure you should have Pro version please try to Restore purchases in Settings or on Upgrade page.", "OK", true);
                }

                // Stored only when the flow finishes without throwing, so a failed check is
                // retried on the next start.
                _settingsService.LastIsProCheckDate = DateTime.Today;
            }
            catch (Exception ex)
            {
                _telemetryService.TrackError(ex);
            }
        }
    }
}
