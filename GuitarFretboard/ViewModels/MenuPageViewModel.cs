/*
 * Supplies the flyout menu's data and actions: a fixed list of menu entries, an app version label,
 * a dark-theme switch, a pro flag and three commands. Selecting an entry either navigates to a
 * page by name or starts a feedback action, such as a bug report or feature request by email or an
 * app store rating. Afterwards it posts CloseMenu so the hosting flyout page hides the menu. The
 * theme switch stores the choice through the settings service and swaps the merged light or dark
 * resource dictionary in the running application. Failures in the feedback actions are logged
 * through telemetry and shown in a dialog.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Resources;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using GuitarFretboard.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GuitarFretboard.ViewModels
{
    class MenuPageViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IEmailService _emailService;
        private readonly IDialogsService _dialogsService;
        private readonly IRateService _rateService;
        private readonly IPurchaseService _purchaseService;
        private IEnumerable<MenuItem> _menuItems;
        private string _appVersion;


        public override string ScreenName => "Menu";
        public IEnumerable<MenuItem> MenuItems
        {
            get { return _menuItems; }
            set { SetProperty(ref _menuItems, value); }
        }
        public string AppVersion
        {
            get { return _appVersion; }
            set { SetProperty(ref _appVersion, value); }
        }
        /// <summary>
        /// Reads the stored theme rather than a backing field, so it reflects the settings
        /// service's current value.
        /// </summary>
        public bool IsDark
        {
            get { return _settingsService.Theme == Theme.Dark; }
            set
            {
                // A request that matches the stored theme returns early, so repeated sets neither
                // swap dictionaries nor send telemetry; for example, setting true while the theme
                // is Dark stops here.
                if (_settingsService.Theme == Theme.Dark && value)
                    return;
                if (_settingsService.Theme == Theme.Light && !value)
                    return;


                if (value)
                {
                    _settingsService.Theme = Theme.Dark;
                    // Replaces the first merged AppThemeLight dictionary with a fresh
                    // AppThemeDark; if no light dictionary is merged, only the stored setting
                    // changes.
                    var resourceDictionary = Application.Current.Resources.MergedDictionaries;
                    foreach (var resourceDictionaryItem in resourceDictionary)
                    {
                        if (resourceDictionaryItem is AppThemeLight)
                        {
                            resourceDictionary.Remove(resourceDictionaryItem);
                            resourceDictionary.Add(new AppThemeDark());
                            // Leaves the loop right after changing the collection it is
                            // enumerating, so enumeration never continues over the modified
                            // collection.
                            break;
                        }
                    }
                }
                else
                {
                    // Mirrors the dark branch: it stores Light and replaces the first merged
                    // AppThemeDark with a new AppThemeLight.
                    _settingsService.Theme = Theme.Light;
                    var resourceDictionary = Application.Current.Resources.MergedDictionaries;
                    foreach (var resourceDictionaryItem in resourceDictionary)
                    {
                        if (resourceDictionaryItem is AppThemeDark)
                        {
                            resourceDictionary.Remove(resourceDictionaryItem);
                            resourceDictionary.Add(new AppThemeLight());
                            break;
                        }
                    }
                }

                // Runs only after an actual change and records the theme now stored.
                _telemetryService.TrackProperty("ThemeSelected", _settingsService.Theme.ToString());
            }
        }
        public bool IsPro => _purchaseService.IsPro;


        public LockCommand CloseMenuCommand { get; }
        public LockDelayAsyncCommand<MenuItem> MenuItemSelectedCommand { get; }
        public LockDelayAsyncCommand UpgradeToProCommand { get; }


        public MenuPageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService,
            IEmailService emailService,
            IDialogsService dialogsService,
            IRateService rateService,
            IPurchaseService purchaseService)
            : base(navigationService, telemetryService)
        {
            // _navigationService and _telemetryService, used below, come from the arguments handed
            // to the base constructor.
            this._settingsService = settingsService;
            this._emailService = emailService;
            this._dialogsService = dialogsService;
            this._rateService = rateService;
            this._purchaseService = purchaseService;


            // AppVersion is set here, before any feedback email is composed, because both email
            // bodies embed it.
            InitializeMenuItems();
            InitializeAppVersion();
            CloseMenuCommand = new LockCommand(ExecuteCloseMenuCommand);
            MenuItemSelectedCommand = new LockDelayAsyncCommand<MenuItem>(ExecuteMenuItemSelectedCommand);
            UpgradeToProCommand = new LockDelayAsyncCommand(ExecuteUpgradeToproCommand);
        }


        /// <summary>
        /// Posts the message HomePage subscribes to, which sets its IsPresented to false and hides
        /// the flyout.
        /// </summary>
        private void ExecuteCloseMenuCommand() =>
            MessagingCenter.Send<object>(this, "CloseMenu");
        private async Task ExecuteUpgradeToproCommand() =>
            await _navigationService.NavigateAsync("UpgradePage");


        /// <summary>
        /// Builds the eight fixed entries; each Action has a matching case in
        /// ExecuteMenuItemSelectedCommand, and Scale palette and Fretboard style share one icon.
        /// </summary>
        private void InitializeMenuItems()
        {
            MenuItems = new List<MenuItem>
            {
                new MenuItem
                {
                    Action = MenuAction.Trainer,
                    Name = "Trainer",
                    Icon = ImageResources.Dumbell
                },
                new MenuItem
                {
                    Action = MenuAction.Tuning,
                    Name = "Tuning",
                    Icon = ImageResources.Tuning
                },
                new MenuItem
                {
                    Action = MenuAction.ScalePalette,
                    Name = "Scale palette",
                    Icon = ImageResources.Palette
                },
                new MenuItem
                {
                    Action = MenuAction.FretboardStyle,
                    Name = "Fretboard style",
                    Icon = ImageResources.Palette
                },
                new MenuItem
                {
                    Action = MenuAction.Settings,
                    Name = "Settings",
                    Icon = ImageResources.Settings
                },
                new MenuItem
                {
                    Action = MenuAction.ReportBug,
                    Name = "Report a bug",
                    Icon = ImageResources.Bug
                },
                new MenuItem
                {
                    Action = MenuAction.RequestFeature,
                    Name = "Request a feature",
                    Icon = ImageResources.LightBulb
                },
                new MenuItem
                {
                    Action = MenuAction.RateApp,
                    Name = "Rate app",
                    Icon = ImageResources.Star
                }
            };
        }
        private void InitializeAppVersion()
        {
            // Combines the version and build strings as the version followed by the build in
            // parentheses.
            AppVersion = AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
        }
        /// <summary>
        /// Dispatches on the entry's Action: five actions navigate to a page by name and three run
        /// a feedback method; menuItem must not be null because Action is read without a check.
        /// </summary>
        private async Task ExecuteMenuItemSelectedCommand(MenuItem menuItem)
        {
            switch (menuItem.Action)
            {
                case MenuAction.Settings:
                    await _navigationService.NavigateAsync("SettingsPage");
                    break;
                case MenuAction.ReportBug:
                    await ReportBug();
                    break;
                case MenuAction.RequestFeature:
                    await RequestFeature();
                    break;
                case MenuAction.Tuning:
                    await _navigationService.NavigateAsync("SelectTuningPage");
                    break;
                case MenuAction.ScalePalette:
                    await _navigationService.NavigateAsync("SelectScalePalettePage");
                    break;
                case MenuAction.FretboardStyle:
                    await _navigationService.NavigateAsync("SelectFretboardPalettePage");
                    break;
                case MenuAction.RateApp:
                    await RateApp();
                    break;
                case MenuAction.Trainer:
                    await _navigationService.NavigateAsync("SelectTrainerGamePage");
                    break;
            }

            // Reached after any handled case, including ones that only showed an error dialog, so
            // the menu closes once the action finishes; an exception escaping a case skips this
            // step.
            ExecuteCloseMenuCommand();
        }
        private async Task RateApp()
        {
            // Tracked before the attempt, so the action is counted even when opening the store
            // fails.
            _telemetryService.TrackAction("RateApp");

            // Any exception from the rate service is caught here, logged and turned into an
            // explanatory dialog instead of propagating to the command.
            try
            {
                _rateService.RateOnAppStore();
            }
            catch (Exception exp)
            {
                _telemetryService.TrackError(exp);
                await _dialogsService.ShowMessage("Error", "Unfortunately due to an error, app can't open App Store page to rate the app. You may try to go to App Store yourself to rate the app. App reviews and ratings help the app to improve.", "OK", true);
            }
        }
        private async Task RequestFeature()
        {
            _telemetryService.TrackAction("RequestFeature");

            // The braces in the subject are literal placeholder text for the user to replace.
            var subject = "[FEATURE] {short description of a feature}";
            // The body begins with the platform name and AppVersion so each request identifies its
            // build; doubled braces in the interpolated string emit single literal braces around
            // the prompt.
            var body = $"{Device.RuntimePlatform} {AppVersion}\n" +
                       $"{{Please describe as precise as possible the feature or suggestion that you want to see in the app, thanks}}";
            var emailToAddress = new string[] { "feedback@fretboard-app.example" };

            // Only FeatureNotSupportedException is caught, which the dialog reports as the email
            // app not opening; other exceptions from SendEmail propagate to the caller.
            try
            {
                await _emailService.SendEmail(subject, body, emailToAddress);
            }
            catch (FeatureNotSupportedException exp)
            {
                _telemetryService.TrackError(exp);
                await _dialogsService.ShowMessage("Not supported", "Unfortunately app can't open email app. But you can send your request directly to feedback@fretboard-app.example", "OK", true);
            }
        }
        private async Task ReportBug()
        {
            // Follows the same flow as RequestFeature, differing only in the tracked action name,
            // the subject prefix and the multi-line prompt asking for steps, symptoms and
            // screenshots.
            _telemetryService.TrackAction("ReportBug");

            var subject = "[BUG] {short description of a bug}";
            var body = $"{Device.RuntimePlatform} {AppVersion}\n" +
                       $"{{Please specify as much information as possible about the issue you encountered\n" +
                       $"- Steps that led to the issue\n" +
                       $"- What is wrong (error message, crashed, did something unexpected, etc)\n" +
                       $"- Attach screenshots if possible}}";
            var emailToAddress = new string[] { "feedback@fretboard-app.example" };

            try
            {
                await _emailService.SendEmail(subject, body, emailToAddress);
            }
            catch (FeatureNotSupportedException exp)
            {
                _telemetryService.TrackError(exp);
                await _dialogsService.ShowMessage("Not supported", "Unfortunately app can't open email app. But you can send your request directly to feedback@fretboard-app.example", "OK", true);
            }
        }
    }
}
