/*
 * Builds the application: disables image fade and delay in the shared image-loading configuration,
 * merges a light or dark style dictionary chosen from saved settings, then publishes safe-area
 * insets as keyed Thickness resources.
 */
using FFImageLoading.Config;
using GuitarFretboard.Models;
using GuitarFretboard.Resources.Styles;
using GuitarFretboard.Services;

namespace GuitarFretboard
{
    public partial class App : Application
    {
        private readonly ISafeAreaService _safeAreaService;
        private double _horizontalSafePadding;
        private double _topPadding;

        public App(ISettingsService settingsService, IConfiguration imageLoadingConfiguration, ISafeAreaService safeAreaService)
        {
            InitializeComponent();

            imageLoadingConfiguration.FadeAnimationEnabled = false;
            imageLoadingConfiguration.DelayInMs = 0;
            _safeAreaService = safeAreaService;

            // Only Light and Dark merge a dictionary; any other Theme value adds none.
            switch (settingsService.Theme)
            {
                case Theme.Light:
                    Resources.MergedDictionaries.Add(new Resources.Styles.AppThemeLight());
                    break;

                case Theme.Dark:
                    Resources.MergedDictionaries.Add(new Resources.Styles.AppThemeDark());
                    break;
            }

            InitializeSafeAreaPadding();
        }

        private void InitializeSafeAreaPadding()
        {
            // The wider side inset pads both sides so content stays centred; for example, Left 44
            // and Right 0 give 44 on each side.
            _horizontalSafePadding = Math.Max(_safeAreaService.Left, _safeAreaService.Right);
            _topPadding = _safeAreaService.Top;

            Resources["SafeAreaMargin"] = new Thickness(_horizontalSafePadding, _topPadding, _horizontalSafePadding, _safeAreaService.Bottom);
            Resources["SafeAreaLeftPadding"] = new Thickness(_safeAreaService.Left, 0, 0, 0);
        }
    }
}
