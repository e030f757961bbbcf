/*
 * Backs the tuning picker screen: it loads tuning categories from the tuning service, lays them
 * out in three display columns, and turns taps and context-menu choices into navigation and
 * settings changes. LoadTunings runs on first arrival and again after a tuning is added, edited or
 * removed. It also stores the custom category that the add-limit check and OnNavigatedFrom later
 * read. The select, remove and return-to-screen handlers set two flags and a default tuning.
 * OnNavigatedFrom reads them on back navigation to decide which "tuning" parameter the previous
 * screen receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels
{
    internal class SelectTuningPageViewModel : BaseViewModel
    {
        private readonly ITuningService _tuningService;
        private readonly ISettingsService _settingsService;
        private readonly IDialogsService _dialogsService;
        private readonly IPurchaseService _purchaseService;
        private readonly IFretboardPatternService _fretboardPatternService;
        private IEnumerable<TuningCategoryGroup> _tuningCategoriesGroups;
        /// <summary>
        /// Set by LoadTunings, which also appends the add-button entry to its list, so it is null
        /// until the first load finishes.
        /// </summary>
        private TuningCategory _customTuningCategory;
        /// <summary>
        /// Set when the currently selected tuning was edited on the edit screen; makes
        /// OnNavigatedFrom return the reloaded copy.
        /// </summary>
        private bool _selectedTuningNeedsRefresh;
        private Tuning _defaultTuning;
        /// <summary>
        /// Set after the selected tuning is removed, so OnNavigatedFrom returns _defaultTuning to
        /// the previous screen.
        /// </summary>
        private bool _returnDefaultTuning;
        public LockDelayAsyncCommand CloseCommand { get; }
        public LockDelayAsyncCommand<Tuning> SelectTuningCommand { get; }
        public LockDelayAsyncCommand<Tuning> OpenContextMenuCommand { get; }
        public override string ScreenName => "Select tuning";
        public IEnumerable<TuningCategoryGroup> TuningCategoriesGroups
        {
            get => _tuningCategoriesGroups;
            set => SetProperty(ref _tuningCategoriesGroups, value);
        }
        /// <summary>
        /// Persisted straight to settings rather than a backing field, then raises the change and
        /// records the new value in telemetry.
        /// </summary>
        public bool ShowOctaves
        {
            get => _settingsService.ShowTuningOctaves;
            set
            {
                _settingsService.ShowTuningOctaves = value;
                RaisePropertyChanged();
                _telemetryService.TrackProperty("ShowTuningOctaves", value.ToString());
            }
        }
        public NotesType NotesType { get; private set; }

        public SelectTuningPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ITuningService tuningService, ISettingsService settingsService, IDialogsService dialogsService, IPurchaseService purchaseService, IFretboardPatternService fretboardPatternService)
            : base(navigationService, telemetryService)
        {
            _tuningService = tuningService;
            _settingsService = settingsService;
            _dialogsService = dialogsService;
            _purchaseService = purchaseService;
            _fretboardPatternService = fretboardPatternService;

            // All three commands are built with the same 250 value passed to
            // LockDelayAsyncCommand.
            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
            SelectTuningCommand = new LockDelayAsyncCommand<Tuning>(ExecuteSelectTuningCommand, 250);
            OpenContextMenuCommand = new LockDelayAsyncCommand<Tuning>(ExecuteOpenContextMenuCommand, 250);
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            NotesType = _settingsService.NotesType;
            // Starts busy so CloseCommand is ignored until the first LoadTunings has finished.
            IsBusy = true;
        }

        /// <summary>
        /// Async void, so LoadTunings is not awaited by the navigation caller.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.NavigationMode == NavigationMode.Back)
            {
                // Returning from a screen without this parameter skips the reload and keeps the
                // current list.
                if (parameters.TryGetValue("tuningAddedOrModified", out int tuningId))
                {
                    // really selected tuning was modified
                    if (_settingsService.SelectedTuningId == tuningId)
                        _selectedTuningNeedsRefresh = true;

                    await LoadTunings();
                }
            }
            else // just open screen
                await LoadTunings();
        }

        /// <summary>
        /// Runs when leaving this screen; only back navigation carries a result.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            
            /// Because user can edit selected tuning in another screen it`s neccessary to inform the previous screen about this. Therefore in the navigation parameters new object of the edited tuning is placed
            if (parameters.NavigationMode == NavigationMode.Back) // previous screen = back screen
            {
                if (_selectedTuningNeedsRefresh)
                {
                    // Searches only the custom category as rebuilt by the latest LoadTunings;
                    // First throws if the selected id is not in it.
                    var selectedTuning = _customTuningCategory.Tunings.First(x => x.Id == _settingsService.SelectedTuningId);
                    parameters.Add("tuning", selectedTuning);
                }

                if (_returnDefaultTuning)
                {
                    parameters.Add("tuning", _defaultTuning);
                }
            }
        }

        private async Task ExecuteCloseCommand()
        {
            // Blocks leaving while tunings are still loading, including the initial busy state set
            // in Initialize.
            if (IsBusy) return;

            await _navigationService.GoBackAsync(null);
        }

        private async Task ExecuteSelectTuningCommand(Tuning tuning)
        {
            // For pro users LoadTunings has already cleared IsPro on every tuning, so this branch
            // is reached only by free users.
            if (tuning.IsPro && !_purchaseService.IsPro)
            {
                NavigationParameters navigationParameters = new()
                {
                   { "message", $"This tuning is not available in the free version of the app. Please upgrade to get access to all pro tunings and to be able to add unlimited number of custom tunings" },
                   { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", navigationParameters);
            }
            else if (tuning.Name == "+ Add custom tuning")
            {
                // The count includes the add-button placeholder, so a free user with no custom
                // tunings has count 1 and may add one, while one existing custom tuning gives
                // count 2 and leads to the upgrade popup.
                if (_purchaseService.IsPro || _customTuningCategory.Tunings.Count() < 2)
                {
                    _telemetryService.TrackAction("AddTuning");
                    await _navigationService.NavigateAsync("AddOrEditTuningPage", null);
                }
                else
                {
                    NavigationParameters navigationParameters = new()
                    {
                       { "message", $"Only 1 custom tuning can be added in the free version of the app. Please upgrade to be able to create unlimited number of custom tunings and unlock all pro tunings" },
                       { NavigatedFromScreenName, ScreenName }
                    };
                    await _navigationService.NavigateAsync("UpgradePopup", navigationParameters);
                }
            }
            else // tuning is selected
            {
                _telemetryService.TrackProperty("TuningSelected", $"{tuning.StringNotes.Serialize()}");

                // single navigation parameter is used - thus return just selected tuning
                NavigationParameters newParameters = new NavigationParameters()
                {
                    { "tuning", tuning }
                };
            
                // The chosen tuning is returned directly in newParameters, so the edit and removal
                // results must not also be added in OnNavigatedFrom.
                _selectedTuningNeedsRefresh = false;
                _returnDefaultTuning = false;

                // only force trainer to use whole tuning when different aumount of strings
                if (_settingsService.SelectedTuningId != 0)
                {
                    // For example, switching from a 6-string guitar tuning to a 4-string bass
                    // tuning sets the trainer range to strings 1 through 4; equal counts keep the
                    // user's range.
                    if ((await _tuningService.GetTuning(_settingsService.SelectedTuningId)).StringNotes.Count() != tuning.StringNotes.Count())
                    {
                        _settingsService.TrainerStartString = 1;
                        _settingsService.TrainerEndString = tuning.StringNotes.Count();
                    }
                }

                // Selected patterns, focused frets and the last focus selection belong to the old
                // tuning, so they are cleared before the new id is stored.
                _settingsService.CleanSelectedPatternIds();
                
                _settingsService.SelectedTuningId = tuning.Id;
                _settingsService.FocusedFretLocations = null; // clean previous focused (if different tuning selected)
                _settingsService.LastFocusSelectionId = 0;
                
                await _navigationService.GoBackAsync(newParameters);
            }
        }

        private async Task ExecuteOpenContextMenuCommand(Tuning tuning)
        {
            // Edit and Remove are always offered, while creating a tuning from this one is offered
            // only to pro users.
            List<string> actions = new() { "Edit", "Remove" };

            if (_purchaseService.IsPro)
                actions.Add("Add new");

            string action = await _dialogsService.ShowActionList(actions, true);

            // Any other result, such as the list being dismissed, matches no branch and does
            // nothing.
            if (action == "Edit")
            {
                _telemetryService.TrackAction("EditTuning");
                NavigationParameters navigationParameters = new NavigationParameters()
                {
                    {"tuning", tuning}
                };
                await _navigationService.NavigateAsync("AddOrEditTuningPage", navigationParameters);
            }
            else if (action == "Remove")
            {
                if (!await _dialogsService.ShowConfirmation("Remove", $"Are you sure you want to remove \"{tuning.Name}\" tuning?", "YES", "NO", true, true))
                    return;

                _telemetryService.TrackAction("RemoveTuning");

                // if the tuning being removed is selected also remove association to that tuning
                if (_settingsService.SelectedTuningId == tuning.Id)
                {
                    _settingsService.CleanSelectedPatternIds(); 
                    _settingsService.SelectedTuningId = 0;

                    _defaultTuning = await _tuningService.GetTuningBySystemName("E STANDARD");
                    _settingsService.SelectedTuningId = _defaultTuning.Id;
                    _settingsService.FocusedFretLocations = null; // clean previous focused (if different tuning selected)
                    _settingsService.LastFocusSelectionId = 0;
                    _settingsService.TrainerStartString = 1;
                    _settingsService.TrainerEndString = _defaultTuning.StringNotes.Count();

                    // Clearing the refresh flag keeps OnNavigatedFrom from looking up the deleted
                    // tuning's id.
                    _selectedTuningNeedsRefresh = false;
                    _returnDefaultTuning = true;
                }
                
                // The settings are switched before deleting, so they never point at a removed
                // tuning id.
                await _tuningService.DeleteTuning(tuning.Id);

                // delete pattern groups and its patterns for the removed tuning
                await _fretboardPatternService.DeleteGroupsWithPatternsForTuning(tuning.Id);

                // Reloading rebuilds _customTuningCategory, which also updates the free-version
                // count used by the add check.
                await LoadTunings();
            }
            else if (action == "Add new") // selected existing tuning to be used as reference for new
            {
                _telemetryService.TrackAction("AddBasedOnExistingTuning");
                NavigationParameters navigationParameters = new NavigationParameters()
                {
                    {"referenceTuning", tuning} // when reference tuning is present then new tuning is created
                };
                await _navigationService.NavigateAsync("AddOrEditTuningPage", navigationParameters);
            }
        }

        /// <summary>
        /// Builds the list off the UI thread with Task.Run and assigns it in one step, so the bound
        /// list changes once per load.
        /// </summary>
        private async Task LoadTunings()
        {
            IsBusy = true;

            // first load data
            TuningCategoriesGroups = await Task.Run(async () =>
            {
                var tuningCategories = await _tuningService.GetTuningCategoriesWithScales();

                // sort tunings in categories
                tuningCategories.ForEach(x => x.Tunings = x.Tunings.OrderBy(s => s.Order).ToList());

                if (_purchaseService.IsPro)
                    tuningCategories.ForEach(x => x.Tunings.ForEach(s => s.IsPro = false));

                // The custom category is found by its system name and throws if it is missing; the
                // column and order switches below use its display name "Custom" instead.
                _customTuningCategory = tuningCategories.First(x => x.SystemName == "CUSTOM");

                var customTunings = _customTuningCategory.Tunings.ToList();
                customTunings.ForEach(x => x.IsCustom = true);
                // Appended after sorting, so the add button always comes last in the custom
                // category; int.MaxValue keeps it last if the list is sorted again.
                customTunings.Add(new Tuning { Name = "+ Add custom tuning", Order = int.MaxValue, IsAddButton = true });

                _customTuningCategory.Tunings = customTunings;

                // Each category becomes a CategoryTunings list, grouped by column index 0 to 2 and
                // sorted within the column. For example, column 2 holds Custom, Guitar 7 strings,
                // Regular tunings, then X strings instruments.
                var categoryGroups = tuningCategories.Select(x =>
                {
                    var categoryTunings = new CategoryTunings() { Category = x };
                    categoryTunings.AddRange(x.Tunings);
                    return categoryTunings;
                }).GroupBy(x => GetCategoryColumnByName(x.Category.Name)).OrderBy(x => x.Key).Select(x =>
                        new TuningCategoryGroup(x.OrderBy(c => GetCategoryOrderByName(c.Category.Name)).ToList())
                );

                return categoryGroups.ToList();
            });
            
            IsBusy = false;
        }

        /// <summary>
        /// Maps a category display name to its column; any name not listed throws
        /// ArgumentException, which reaches the await in LoadTunings.
        /// </summary>
        private int GetCategoryColumnByName(string name)
        {
            switch (name)
            {
                case "Bass 4 strings": return 0;
                case "Bass 5 strings": return 0;
                case "Ukulele 4 strings": return 0;
                case "Open tunings": return 0;
                case "Guitar 6 strings": return 1;
                case "Drop tunings": return 1;
                case "Guitar 7 strings": return 2;
                case "Regular tunings": return 2;
                case "X strings instruments": return 2;
                case "Custom": return 2;
                default: throw new ArgumentException("no such scale group");
            }
        }

        /// <summary>
        /// Gives a category's position within its column; the values are only compared inside the
        /// same column, so numbers repeat across columns.
        /// </summary>
        private int GetCategoryOrderByName(string name)
        {
            switch (name)
            {
                case "Bass 4 strings": return 0;
                case "Bass 5 strings": return 1;
                case "Ukulele 4 strings": return 2;
                case "Open tunings": return 3;
                case "Guitar 6 strings": return 0;
                case "Drop tunings": return 1;
                case "Custom": return 0;
                case "Guitar 7 strings": return 1;
                case "Regular tunings": return 2;
                case "X strings instruments": return 3;
                default: throw new ArgumentException("no such scale group");
            }
        }
    }
}
