/*
 * A view model for a page that lists scale palettes in two sorted groups, system and custom, and
 * lets the user pick one, add or edit palettes in an editor page, or remove custom ones. Palettes
 * marked pro and any custom palette beyond the first are gated behind the purchase service.
 * Initialize builds the interval names and marks the page busy, and OnNavigatedTo then loads the
 * palettes. A choice is saved as the selected palette id in settings and passed back to the
 * calling page. The _selectedScalePaletteNeedsRefresh flag is set when the selected palette is
 * edited or removed, and OnNavigatedFrom reads it when the page is left by going back.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels
{
    internal class SelectScalePalettePageViewModel : BaseViewModel
    {
        private readonly IScalePaletteService _scalePaletteService;
        private readonly ISettingsService _settingsService;
        private readonly IDialogsService _dialogsService;
        private readonly IPurchaseService _purchaseService;

        private IEnumerable<ScalePalette> _palettes;
        private IEnumerable<ScalePalette> _customPalettes;
        private bool _anyCustomPalettes;

        /// <summary>
        /// True when the palette stored in settings changed while this page was open, so the
        /// calling page needs its current copy on the way back.
        /// </summary>
        private bool _selectedScalePaletteNeedsRefresh;

        public SelectScalePalettePageViewModel(INavigationService navigationService, ITelemetryService telemetryService,
            IScalePaletteService scalePaletteService, ISettingsService settingsService,
            IDialogsService dialogsService, IPurchaseService purchaseService)
            : base(navigationService, telemetryService)
        {
            _scalePaletteService = scalePaletteService;
            _settingsService = settingsService;
            _dialogsService = dialogsService;
            _purchaseService = purchaseService;

            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
            SelectScalePaletteCommand = new LockDelayAsyncCommand<ScalePalette>(ExecuteSelectScalePaletteCommand, 250);
            AddScalePaletteCommand = new LockDelayAsyncCommand(ExecuteAddScalePaletteCommand, 250);
            OpenContextMenuCommand = new LockDelayAsyncCommand<ScalePalette>(ExecuteOpenContextMenuCommand, 250);
        }

        public LockDelayAsyncCommand CloseCommand { get; }
        public LockDelayAsyncCommand<ScalePalette> SelectScalePaletteCommand { get; }
        public LockDelayAsyncCommand<ScalePalette> OpenContextMenuCommand { get; }
        public LockDelayAsyncCommand AddScalePaletteCommand { get; }
        public override string ScreenName => "Select scale palette";

        public IEnumerable<ScalePalette> Palettes
        {
            get => _palettes;
            set => SetProperty(ref _palettes, value);
        }

        public IEnumerable<ScalePalette> CustomPalettes
        {
            get => _customPalettes;
            set => SetProperty(ref _customPalettes, value);
        }

        public bool AnyCustomPalettes
        {
            get => _anyCustomPalettes;
            set => SetProperty(ref _anyCustomPalettes, value);
        }

        /// <summary>
        /// One display name per entry of StaticIntervals, in the same order, built once in
        /// Initialize from the IntervalsType in effect at that time.
        /// </summary>
        public List<string> IntervalNameMap { get; private set; }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync(null);
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            var noteType = _settingsService.IntervalsType;
            IntervalNameMap = _settingsService.StaticIntervals
                .Select(x => noteType.GetNameForInterval(x)).ToList();

            // Stays set until LoadScalePalettes, run from OnNavigatedTo, has filled both lists.
            IsBusy = true;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A first arrival, in any mode other than Back, always loads. A return only reloads
            // when the editor reports a palette id, so coming back from the upgrade popup keeps
            // the current lists.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                if (parameters.TryGetValue("scalePaletteAddedOrModified", out int paletteId))
                {
                    // If the edited palette is the one in use, its reloaded copy must be handed
                    // back when this page closes.
                    if (_settingsService.SelectedScalePaletteId == paletteId)
                        _selectedScalePaletteNeedsRefresh = true;
                    await LoadScalePalettes();
                }
            }
            else
            {
                await LoadScalePalettes();
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (parameters.NavigationMode == NavigationMode.Back)
            {
                if (_selectedScalePaletteNeedsRefresh)
                {
                    // Set after the selected custom palette was edited, or after the selected one
                    // was removed and the first system palette took its place.
                    var selectedPalette = Palettes.Concat(CustomPalettes).First(x => x.Id == _settingsService.SelectedScalePaletteId);
                    parameters.Add("scalePalette", selectedPalette);
                }
            }
        }

        /// <summary>
        /// Fetches every palette once, splits them by IsSystem, and sorts each group by Order, so
        /// Palettes.First() is always the lowest-ordered system palette.
        /// </summary>
        private async Task LoadScalePalettes()
        {
            IsBusy = true;

            var palettes = await _scalePaletteService.GetScalePalettes();

            // Clearing IsPro on every loaded palette means the pro check in
            // ExecuteSelectScalePaletteCommand never blocks a pro user.
            if (_purchaseService.IsPro)
            {
                // Allow all palettes to be selected
                palettes.ForEach(x => x.IsPro = false);
            }

            Palettes = palettes.Where(x => x.IsSystem).OrderBy(x => x.Order).ToList();

            var custom = palettes.Where(x => !x.IsSystem).OrderBy(x => x.Order).ToList();
            // This flag enforces the free limit of one custom palette in both add paths.
            AnyCustomPalettes = custom.Any();
            CustomPalettes = custom;

            IsBusy = false;
        }

        private async Task ExecuteSelectScalePaletteCommand(ScalePalette palette)
        {
            // Only a free user choosing a pro palette is stopped here. The popup opens and the
            // selection and settings stay unchanged.
            if (palette.IsPro && !_purchaseService.IsPro)
            {
                var upgradePopupParams = new NavigationParameters()
                {
                    { "message", "This scale palette is not available in the free version of the app." +
                    " Please upgrade to get access to all pro scale palettes and to be able to add unlimited number of" +
                    " custom scale palettes" },
                    { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", upgradePopupParams);
                return;
            }

            // System palettes are tracked by their SystemName. Custom palettes are tracked only as
            // a plain action.
            if (palette.IsSystem)
                _telemetryService.TrackProperty("SystemScalePaletteSelected", palette.SystemName);
            else
                _telemetryService.TrackAction("ScalePaletteSelected");

            // Cleared because the chosen palette is passed back directly, so OnNavigatedFrom does
            // not also look up and add one.
            _selectedScalePaletteNeedsRefresh = false;
            _settingsService.SelectedScalePaletteId = palette.Id;
            var navigationParams = new NavigationParameters()
            {
                { "scalePalette", palette }
            };
            await _navigationService.GoBackAsync(navigationParams);
        }

        private async Task ExecuteAddScalePaletteCommand()
        {
            // For example, a free user with no custom palettes may add one, and any later attempt
            // opens the upgrade popup instead.
            if (!_purchaseService.IsPro && AnyCustomPalettes)
            {
                await OpenUpgradePopupForAdding();
                return;
            }

            _telemetryService.TrackAction("AddScalePalette");

            // A new palette from the add button starts from the first system palette.
            var navigationParams = new NavigationParameters()
            {
                { "scalePalette", Palettes.First() },
                { "usePaletteAsBaseForNew", true }
            };
            await _navigationService.NavigateAsync("AddOrEditScalePalettePage", navigationParams);
        }

        private async Task ExecuteOpenContextMenuCommand(ScalePalette scalePalette)
        {
            // System palettes can only serve as a base for a new palette. Custom palettes can also
            // be edited or removed.
            var options = scalePalette.IsSystem ?
                new string[] { "Add new" } :
                new string[] { "Edit", "Remove", "Add new" };

            // A result that matches none of the option strings falls through every branch below,
            // and nothing happens.
            var selection = await _dialogsService.ShowActionList<string>(options, true);
            // This is the same free-tier limit as in ExecuteAddScalePaletteCommand, checked only
            // for "Add new".
            if (selection == "Add new" && !_purchaseService.IsPro && AnyCustomPalettes)
            {
                await OpenUpgradePopupForAdding();
                return;
            }

            if (selection == "Edit" || selection == "Add new")
            {
                #region Telemetry
                var telemetryString = selection == "Add new" ? "AddScalePaletteBasedOn" : "EditScalePalette";
                _telemetryService.TrackAction(telemetryString);
                #endregion

                // The usePaletteAsBaseForNew parameter is true for "Add new" and false for "Edit".
                // Both go to the same editor page with the pressed palette.
                var addScalePaletteBasedOnPageParams = new NavigationParameters()
                {
                    { "scalePalette", scalePalette },
                    { "usePaletteAsBaseForNew", selection == "Add new"}
                };
                await _navigationService.NavigateAsync("AddOrEditScalePalettePage", addScalePaletteBasedOnPageParams);
            }
            else if (selection == "Remove")
            {
                #region Telemetry
                _telemetryService.TrackAction("RemoveScalePalette");
                #endregion

                // If the selected palette is deleted, the first system palette is selected
                // instead and handed back on close.
                if (_settingsService.SelectedScalePaletteId == scalePalette.Id)
                {
                    _selectedScalePaletteNeedsRefresh = true;
                    // The selected id is moved to the first system palette before the delete, so
                    // settings never point at the removed id. The flag makes OnNavigatedFrom hand
                    // that palette back.
                    _settingsService.SelectedScalePaletteId = Palettes.First().Id;
                }

                await _scalePaletteService.DeleteScalePalette(scalePalette.Id);
                // Reloading removes the deleted palette from CustomPalettes and updates
                // AnyCustomPalettes. Removing the only custom palette therefore lifts the free add
                // limit again.
                await LoadScalePalettes();
            }
        }

        /// <summary>
        /// Shared by the add button and the context menu's "Add new". It passes this page's
        /// ScreenName under NavigatedFromScreenName so the popup receives where it was opened from.
        /// </summary>
        private async Task OpenUpgradePopupForAdding()
        {
            var upgradePopupParams = new NavigationParameters()
                {
                    { "message", "Only 1 custom scale palette can be added in the free version of the app. " +
                    "Please upgrade to be able to create unlimited number of custom scale palettes and" +
                    " unlock all pro scale palettes" },
                    { NavigatedFromScreenName, ScreenName }
                };
            await _navigationService.NavigateAsync("UpgradePopup", upgradePopupParams);
        }
    }
}
