/*
 * Backs the scale picker page. It builds a menu of three columns holding group headers, scale rows
 * and add buttons, taken either from every scale category or from one of four saved search types,
 * and lets the user select, favorite, reorder, edit and remove scales. LoadScales builds the full
 * menu off the UI thread and keeps references to the favorites column and the custom-scales
 * column, so later changes patch those collections in place instead of reloading. Changes made
 * while the page is open are recorded in flags and handed to the previous page as navigation
 * parameters on back navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels
{
    /// <summary>
    /// View model for the scale selection screen, driven by navigation callbacks and bound commands
    /// rather than by direct calls.
    /// </summary>
    internal class SelectScalePageViewModel : BaseViewModel
    {
        #region -- Public properties --
        /// <summary>
        /// One entry per menu column. After LoadScales the first entry is the favorites column and
        /// the third holds the custom scales; search results always supply exactly three columns,
        /// or none when nothing matched.
        /// </summary>
        public IEnumerable<ScaleMenu> ScalesMenu
        {
            get => _scalesMenu;
            set => SetProperty(ref _scalesMenu, value);
        }
        /// <summary>
        /// While true, tapping a scale adds it to favorites instead of selecting it, and the
        /// context menu is suppressed. Close, search and add-custom commands leave this mode first.
        /// </summary>
        public bool AddFavoriteMode
        {
            get => _addFavoriteMode;
            set => SetProperty(ref _addFavoriteMode, value);
        }
        /// <summary>
        /// Set only by the search methods, and only when the service returned no categories. A back
        /// navigation while it is true clears the saved search.
        /// </summary>
        public bool NoResults
        {
            get => _noResults;
            set => SetProperty(ref _noResults, value);
        }
        /// <summary>
        /// True only for the duration of a drop, while the favorites are being renumbered and
        /// saved.
        /// </summary>
        public bool IsFavoriteScalesRearranging
        {
            get => _isScalesRearranging;
            set => SetProperty(ref _isScalesRearranging, value);
        }
        /// <summary>
        /// Tap and navigation commands are built with 250 as their second argument; the drag
        /// feedback commands are built with 0.
        /// </summary>
        public LockDelayAsyncCommand CloseCommand { get; }
        public LockDelayAsyncCommand<ScaleItem> SelectScaleCommand { get; }
        public LockDelayAsyncCommand<ScaleWithRootItem> SelectScaleWithRootCommand { get; }
        public LockDelayAsyncCommand<ScaleItem> OpenContextMenuCommand { get; }
        public LockDelayAsyncCommand ShowScaleIntervalsCommand { get; }
        public LockDelayAsyncCommand AddCustomScaleCommand { get; }
        public LockDelayAsyncCommand AddFavoriteScaleCommand { get; }
        public LockDelayAsyncCommand SearchCommand { get; }
        public LockDelayAsyncCommand ClearSearchCommand { get; }
        public LockCommand<ScaleItem> ScaleDragStartingCommand { get; }
        public LockCommand<ScaleItem> ScaleDropCompletedCommand { get; }
        public LockCommand<ScaleItem> ScaleDragOverCommand { get; }
        public LockCommand<ScaleItem> ScaleDragLeaveCommand { get; }
        public LockDelayAsyncCommand<ScaleItem> ScaleDropCommand { get; }
        public LockCommand<AddFavoriteScaleItem> AddFavoriteScaleDragOverCommand { get; }
        public LockCommand<AddFavoriteScaleItem> AddFavoriteScaleDragLeaveCommand { get; }
        public LockDelayAsyncCommand<AddFavoriteScaleItem> AddFavoriteScaleDropCommand { get; }
        public override string ScreenName => "Select scale";
        public bool ShowScaleIntervals
        {
            get => _showScaleIntervals;
            set => SetProperty(ref _showScaleIntervals, value);
        }
        /// <summary>
        /// Read straight from settings, so it raises no change notification by itself; the code
        /// calls RaisePropertyChanged after changing the underlying setting.
        /// </summary>
        public bool IsSearchResults => _settingsService.IsScaleSearchApplied;
        public NotesType NotesType => _settingsService.NotesType;
        #endregion

        #region -- Constructor --
        public SelectScalePageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            IScaleService scaleService,
            ISettingsService settingsService,
            IDialogsService dialogsService,
            IPurchaseService purchaseService,
            IFavoriteScaleService favoriteScaleService,
            IFretboardPatternService fretboardPatternService,
            IHapticFeedbackService hapticFeedbackService)
            : base(navigationService, telemetryService)
        {
            _scaleService = scaleService;
            _settingsService = settingsService;
            _dialogsService = dialogsService;
            _purchaseService = purchaseService;
            _favoriteScaleService = favoriteScaleService;
            _fretboardPatternService = fretboardPatternService;
            _hapticFeedbackService = hapticFeedbackService;

            // The handler bodies are private methods further down, so each command only wires a
            // view event to one of them.
            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
            SelectScaleCommand = new LockDelayAsyncCommand<ScaleItem>(ExecuteSelectScaleCommand, 250);
            SelectScaleWithRootCommand = new LockDelayAsyncCommand<ScaleWithRootItem>(ExecuteSelectScaleWithRootCommand, 250);
            OpenContextMenuCommand = new LockDelayAsyncCommand<ScaleItem>(ExecuteOpenContextMenuCommand, 250);
            ShowScaleIntervalsCommand = new LockDelayAsyncCommand(ExecuteShowScaleIntervalsCommand, 250);
            AddCustomScaleCommand = new LockDelayAsyncCommand(ExecuteAddCustomScaleCommand, 250);
            AddFavoriteScaleCommand = new LockDelayAsyncCommand(ExecuteAddFavoriteScaleCommand, 250);
            SearchCommand = new LockDelayAsyncCommand(ExecuteSearchCommand, 250);
            ClearSearchCommand = new LockDelayAsyncCommand(ExecuteClearSearchCommand, 250);
            ScaleDragStartingCommand = new LockCommand<ScaleItem>(ExecuteScaleDragStartingCommand, 0);
            ScaleDropCompletedCommand = new LockCommand<ScaleItem>(ExecuteScaleDropCompletedCommand, 0);
            ScaleDragOverCommand = new LockCommand<ScaleItem>(ExecuteScaleDragOverCommand, 0);
            ScaleDragLeaveCommand = new LockCommand<ScaleItem>(ExecuteScaleDragLeaveCommand, 0);
            ScaleDropCommand = new LockDelayAsyncCommand<ScaleItem>(ExecuteScaleDropCommand, 250);
            AddFavoriteScaleDragOverCommand = new LockCommand<AddFavoriteScaleItem>(ExecuteAddFavoriteScaleDragOverCommand, 0);
            AddFavoriteScaleDragLeaveCommand = new LockCommand<AddFavoriteScaleItem>(ExecuteAddFavoriteScaleDragLeaveCommand, 0);
            AddFavoriteScaleDropCommand = new LockDelayAsyncCommand<AddFavoriteScaleItem>(ExecuteAddFavoriteScaleDropCommand, 250);
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// Copies the saved intervals toggle into the bindable property and shows the busy state
        /// early, before OnNavigatedTo has finished loading the menu.
        /// </summary>
        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            ShowScaleIntervals = _settingsService.ShowScaleIntervals;
            IsBusy = true;
        }
        /// <summary>
        /// On back navigation, turns the flags collected during this visit into parameters for the
        /// previous page. The two "scale" entries cannot both be added, because RemoveScale sets
        /// _returnDefaultScale and clears _selectedScaleNeedsRefresh, and a scale modification does
        /// the reverse.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (parameters.NavigationMode == NavigationMode.Back)
            {
                // A search that found nothing is discarded here, so the next visit opens with the
                // full list instead of an empty result.
                if (NoResults)
                {
                    _settingsService.IsScaleSearchApplied = false;
                    _settingsService.CleanScaleSearchParameters();
                }
                if (_highlightChordModifiedOrRemoved)
                {
                    parameters.Add("highlightChord", null);
                }
                if (_selectedScaleNeedsRefresh)
                {
                    parameters.Add("scale", _selectedScaleToRefresh);
                }
                if (_favoritesWereChanged)
                {
                    parameters.Add("refreshFavoriteScales", true);
                }
                if (_returnDefaultScale)
                {
                    parameters.Add("scale", _defaultScale);
                }
            }
        }
        /// <summary>
        /// Back navigation means a child page or popup has returned: an added or modified scale, or
        /// a request to reapply the search. Any other navigation is a fresh open, which reads the
        /// mode parameters and then either reruns the saved search or loads every scale.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.NavigationMode == NavigationMode.Back)
            {
                // The new scale is marked custom, given its intervals text and inserted just
                // before the AddScaleItem, so it appears as the last row of the custom group.
                if (parameters.TryGetValue<ScaleInfo>("scaleAdded", out var newScale))
                {
                    newScale.IsCustom = true;

                    UpdateScaleIntervalsString(newScale, _settingsService.IntervalsType);

                    var lastCustomScaleMenuItem = _menuWithCustomScales.First(x => x is AddScaleItem);
                    var customScaleIndex = _menuWithCustomScales.IndexOf(lastCustomScaleMenuItem);
                    _menuWithCustomScales.Insert(customScaleIndex, new ScaleItem { Scale = newScale });
                }

                if (parameters.TryGetValue<ScaleInfo>("scaleModified", out var modifiedScale))
                {
                    // If the edited scale was the highlighted chord, the highlight is cleared here
                    // and reported back to the previous page through OnNavigatedFrom.
                    if (_settingsService.HighlightedChordId == modifiedScale.Id)
                    {
                        _settingsService.HighlightedChordId = 0;
                        _highlightChordModifiedOrRemoved = true;
                    }
                    if (_settingsService.SelectedScaleId == modifiedScale.Id)
                    {
                        // The custom-menu instance is the one returned to the previous page. A
                        // favorite row holds a copy, so only this instance carries the edited
                        // values.
                        _selectedScaleToRefresh = ((ScaleItem)_menuWithCustomScales.First(x => x is ScaleItem item && item.Scale.Id == _settingsService.SelectedScaleId)).Scale;
                        _selectedScaleNeedsRefresh = true;
                        _returnDefaultScale = false;
                    }
                    if (_menuWithFavorites.Any(x => x is ScaleItem item && item.Scale.Id == modifiedScale.Id))
                    {
                        _favoritesWereChanged = true;
                    }

                    UpdateScaleIntervalsString(modifiedScale, _settingsService.IntervalsType);

                    // Matches with == rather than by Id, then raises the name and intervals
                    // notifications so the row redraws without rebuilding the menu.
                    var scaleMenuCustomScale = (ScaleItem)_menuWithCustomScales.First(x => x is ScaleItem item && item.Scale == modifiedScale);
                    scaleMenuCustomScale.RaiseNameUpdated();
                    scaleMenuCustomScale.RaiseIntervalsStringUpdated();

                    // Favorite rows hold copies made by ScaleInfo.Copy, so the edited fields are
                    // copied across by hand before their notifications are raised.
                    var scaleMenuFavoriteScale = (ScaleItem)_menuWithFavorites.FirstOrDefault(x => x is ScaleItem item && item.Scale.IsFavorite && item.Scale.Id == modifiedScale.Id);
                    if (scaleMenuFavoriteScale != null)
                    {
                        scaleMenuFavoriteScale.Scale.Name = modifiedScale.Name;
                        scaleMenuFavoriteScale.Scale.Intervals = modifiedScale.Intervals;
                        scaleMenuFavoriteScale.Scale.IntervalOffsets = modifiedScale.IntervalOffsets;
                        scaleMenuFavoriteScale.Scale.IntervalsString = modifiedScale.IntervalsString;

                        scaleMenuFavoriteScale.RaiseNameUpdated();
                        scaleMenuFavoriteScale.RaiseIntervalsStringUpdated();
                    }
                }
                // The search is rerun only if the search flag in settings is still set. The
                // IsSearchResults notification is raised either way, so a search cleared in the
                // popup is also reflected.
                if (parameters.TryGetValue<bool>("applySearch", out var applySearch) && applySearch)
                {
                    RaisePropertyChanged(nameof(IsSearchResults));
                    if (_settingsService.IsScaleSearchApplied)
                    {
                        await ApplySearch(_settingsService.ScaleSearchType);
                    }
                }
            }
            else
            {
                // Select-only mode hides the add buttons and context actions, and makes a
                // selection return the scale to the caller instead of changing the saved
                // selection.
                if (parameters.TryGetValue<bool>("onlySelectionMode", out var onlySelectionMode))
                {
                    _selectOnlyMode = onlySelectionMode;
                }
                if (parameters.TryGetValue<object>("returnBackObject", out var returnBackObject))
                {
                    _returnBackObject = returnBackObject;
                }
                // A search saved in settings outlives the page, so reopening the page shows the
                // last search results instead of the full list.
                if (_settingsService.IsScaleSearchApplied)
                {
                    await ApplySearch(_settingsService.ScaleSearchType);
                }
                else
                {
                    await LoadScales();
                }
            }
        }
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// Dispatches on the saved search type and reads that type's criteria from settings. A type
        /// other than the four listed leaves the menu unchanged.
        /// </summary>
        private async Task ApplySearch(ScaleSearchType scaleSearchType)
        {
            NoResults = false;

            if (scaleSearchType == ScaleSearchType.Name)
            {
                await SearchByName(_settingsService.ScaleSearchByNameText);
            }
            else if (scaleSearchType == ScaleSearchType.Intervals)
            {
                await SearchByIntervalOffsets(_settingsService.ScaleSearchByIntervalsSelectedIntervalOffsets);
            }
            else if (scaleSearchType == ScaleSearchType.IntervalsExact)
            {
                await SearchByIntervals(_settingsService.ScaleSearchByExactIntervalsSelectedIntervals);
            }
            else if (scaleSearchType == ScaleSearchType.Notes)
            {
                await SearchByNoteOffsets(_settingsService.ScaleSearchByNotesSelectedNoteOffsets, _settingsService.ScaleSearchByNotesCanHaveMoreNotes);
            }
        }
        /// <summary>
        /// Persists the toggle value that the view has already bound into ShowScaleIntervals, then
        /// records it in telemetry.
        /// </summary>
        private async Task ExecuteShowScaleIntervalsCommand()
        {
            _settingsService.ShowScaleIntervals = ShowScaleIntervals;

            _telemetryService.TrackProperty("ShowScaleIntervals", ShowScaleIntervals.ToString());
        }
        /// <summary>
        /// With add-favorite mode on, the first close only leaves that mode and a second close
        /// navigates back.
        /// </summary>
        private async Task ExecuteCloseCommand()
        {
            if (AddFavoriteMode)
            {
                AddFavoriteMode = false;
                return;
            }
            await _navigationService.GoBackAsync(null);
        }
        private async Task ExecuteSelectScaleCommand(ScaleItem scaleItem)
        {
            var scale = scaleItem.Scale;
            // Pro scales that are not favorites are gated for free users: an upgrade popup opens
            // instead of a selection, and the popup is told which screen sent it.
            if (scale.IsProAndNotFavorite && !_purchaseService.IsPro)
            {
                var navParams = new NavigationParameters
                {
                    { "message", "This scale is not available in the free version of the app. Please upgrade to get access to all pro scales and to be able to add unlimited number of custom scales" },
                    { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", navParams);
            }
            else
            {
                if (AddFavoriteMode)
                {
                    // Checks for duplicates against the favorites column by scale Id, because each
                    // favorite row holds a copy of the scale, not the same instance.
                    if (_menuWithFavorites.Any(x => x is ScaleItem item && item.Scale.IsFavorite && item.Scale.Id == scale.Id))
                    {
                        await _dialogsService.ShowMessage("Error", "This scale is already in your Favorite list", "OK", true);
                    }
                    else
                    {
                        if (!scale.IsCustom)
                        {
                            _telemetryService.TrackProperty("FavoriteAdded", scale.SystemName);
                        }

                        // The Id and Order of the new row are read from this FavoriteScale object
                        // after Add has been awaited. The row is then inserted before the
                        // AddFavoriteScaleItem, so it becomes the last favorite.
                        var favoriteScale = new FavoriteScale { ScaleId = scale.Id };
                        await _favoriteScaleService.Add(favoriteScale);

                        AddFavoriteMode = false;
                        _favoritesWereChanged = true;

                        var newFavoriteScale = scaleItem.Scale.Copy();
                        newFavoriteScale.IsFavorite = true;
                        newFavoriteScale.FavoriteScaleId = favoriteScale.Id;
                        newFavoriteScale.Order = favoriteScale.Order;

                        var lastCustomScaleMenuItem = _menuWithFavorites.First(x => x is AddFavoriteScaleItem);
                        var customScaleIndex = _menuWithFavorites.IndexOf(lastCustomScaleMenuItem);
                        _menuWithFavorites.Insert(customScaleIndex, new ScaleItem { Scale = newFavoriteScale });
                    }
                }
                else
                {
                    await SelectScale(scale);
                }
            }
        }
        /// <summary>
        /// Same pro gate as the plain selection, used for note search results, where each row also
        /// carries a root note. The root is forwarded so the caller can show the scale from that
        /// note.
        /// </summary>
        private async Task ExecuteSelectScaleWithRootCommand(ScaleWithRootItem scaleWithRoot)
        {
            var scale = scaleWithRoot.Scale;
            if (scale.IsProAndNotFavorite && !_purchaseService.IsPro)
            {
                var navParams = new NavigationParameters
                {
                    { "message", "This scale is not available in the free version of the app. Please upgrade to get access to all pro scales and to be able to add unlimited number of custom scales" },
                    { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", navParams);
            }
            else
            {
                await SelectScale(scale, scaleWithRoot.Root);
            }
        }
        /// <summary>
        /// The actions offered depend on the row: favorites get "Remove from favorites", plus Edit
        /// and Remove when custom; custom non-favorites get Edit and Remove; all other rows get
        /// nothing. In select-only mode IsFavorite and IsCustom are never set, so no action list
        /// appears there.
        /// </summary>
        private async Task ExecuteOpenContextMenuCommand(ScaleItem scaleItem)
        {
            if (AddFavoriteMode)
            {
                return;
            }
            var scale = scaleItem.Scale;
            if (scale.IsFavorite)
            {
                var actions = new List<string> { "Remove from favorites" };
                if (scale.IsCustom)
                {
                    actions.Add("Edit");
                    actions.Add("Remove");
                }

                var action = await _dialogsService.ShowActionList(actions, true);
                if (action == "Remove from favorites")
                {
                    _telemetryService.TrackAction("FavoriteRemoved");
                    await _favoriteScaleService.Delete(scale.FavoriteScaleId);

                    _favoritesWereChanged = true;
                    // Removes the tapped favorite row; any row for the same scale in the custom
                    // group stays.
                    _menuWithFavorites.Remove(scaleItem);
                }
                else if (action == "Edit")
                {
                    await EditScale(scale);
                }
                else if (action == "Remove")
                {
                    await RemoveScale(scale);
                }
            }
            else
            {
                if (scale.IsCustom)
                {
                    var action = await _dialogsService.ShowActionList(new[] { "Edit", "Remove" }, true);
                    if (action == "Edit")
                    {
                        await EditScale(scale);
                    }
                    else if (action == "Remove")
                    {
                        await RemoveScale(scale);
                    }
                }
            }
        }
        /// <summary>
        /// The first tap enters add-favorite mode. Further taps while in that mode only show a
        /// hint, and the mode ends through Close, a successful add, search or add-custom.
        /// </summary>
        private async Task ExecuteAddFavoriteScaleCommand()
        {
            if (AddFavoriteMode)
            {
                await _dialogsService.ShowMessage("Information", "Select a scale/chord that you want to add to Favorites", "OK", true);
            }
            else
            {
                AddFavoriteMode = true;
            }
        }
        /// <summary>
        /// Both branches open the add flow. The first one also leaves add-favorite mode so a later
        /// tap selects normally.
        /// </summary>
        private async Task ExecuteAddCustomScaleCommand()
        {
            if (AddFavoriteMode)
            {
                AddFavoriteMode = false;
                await AddCustomScale();
            }
            else
            {
                await AddCustomScale();
            }
        }
        private async Task ExecuteSearchCommand()
        {
            if (AddFavoriteMode)
            {
                AddFavoriteMode = false;
            }
            await _navigationService.NavigateAsync("FindScalePopup", null);
        }
        /// <summary>
        /// Clears the saved search in settings and notifies the view, then rebuilds the full menu,
        /// which also refreshes the favorites and custom column references.
        /// </summary>
        private async Task ExecuteClearSearchCommand()
        {
            _settingsService.IsScaleSearchApplied = false;
            _settingsService.CleanScaleSearchParameters();
            RaisePropertyChanged(nameof(IsSearchResults));

            await LoadScales();
        }
        /// <summary>
        /// Remembers the dragged row for the later drop handlers and gives haptic feedback. The
        /// row's IsBeingDragged flag drives its visual state until the drop completes.
        /// </summary>
        private void ExecuteScaleDragStartingCommand(ScaleItem item)
        {
            item.IsBeingDragged = true;
            _draggableScaleItem = item;
            _hapticFeedbackService.PerformLongPress();
        }
        private void ExecuteScaleDropCompletedCommand(ScaleItem item)
        {
            item.IsBeingDragged = false;
        }
        private void ExecuteScaleDragOverCommand(ScaleItem item)
        {
            item.IsDraggedOver = true;
        }
        private void ExecuteScaleDragLeaveCommand(ScaleItem item)
        {
            item.IsDraggedOver = false;
        }
        /// <summary>
        /// Moves the dragged favorite so it lands just before the row it was dropped on, saves the
        /// new order, and forgets the dragged row.
        /// </summary>
        private async Task ExecuteScaleDropCommand(ScaleItem item)
        {
            IsFavoriteScalesRearranging = true;

            item.IsDraggedOver = false;
            await MoveFavoriteScales(_menuWithFavorites, _draggableScaleItem, item, FavoriteGroupSystemName);
            _draggableScaleItem = null;

            _favoritesWereChanged = true;
            IsFavoriteScalesRearranging = false;
        }
        private void ExecuteAddFavoriteScaleDragOverCommand(AddFavoriteScaleItem item)
        {
            item.IsDraggedOver = true;
        }
        private void ExecuteAddFavoriteScaleDragLeaveCommand(AddFavoriteScaleItem item)
        {
            item.IsDraggedOver = false;
        }
        /// <summary>
        /// Dropping on the add-favorite button, which follows the last favorite, moves the dragged
        /// favorite to the end of the group.
        /// </summary>
        private async Task ExecuteAddFavoriteScaleDropCommand(AddFavoriteScaleItem item)
        {
            IsFavoriteScalesRearranging = true;

            item.IsDraggedOver = false;
            await MoveFavoriteScales(_menuWithFavorites, _draggableScaleItem, item, FavoriteGroupSystemName);
            _draggableScaleItem = null;

            _favoritesWereChanged = true;
            IsFavoriteScalesRearranging = false;
        }

        /// <summary>
        /// In select-only mode the scale, and the caller's returnBackObject if one was passed in,
        /// go back without changing settings. Otherwise the selection is saved, pattern and
        /// highlight ids are reset, and the previous page is told to clear its highlighted chord.
        /// Any pending refresh or default-scale return is cancelled, because this scale now
        /// replaces it.
        /// </summary>
        private async Task SelectScale(ScaleInfo scale, NoteWithEnharmonic root = null)
        {
            if (_selectOnlyMode)
            {
                var ps = new NavigationParameters
                {
                    { "scale", scale }
                };
                if (_returnBackObject != null)
                {
                    ps.Add("returnBackObject", _returnBackObject);
                }
                await _navigationService.GoBackAsync(ps);
            }
            else
            {
                _telemetryService.TrackProperty("ScaleSelected", scale.Intervals.Serialize());

                var parameters = new NavigationParameters
                {
                    { "scale", scale },
                    { "clearHighlightedChord", true }
                };
                if (root != null)
                {
                    parameters.Add("note", root);
                }
                _selectedScaleToRefresh = null;
                _selectedScaleNeedsRefresh = false;
                _returnDefaultScale = false;
                _settingsService.CleanSelectedPatternIds();
                _settingsService.SelectedScaleId = scale.Id;
                _settingsService.HighlightedChordId = 0;
                await _navigationService.GoBackAsync(parameters);
            }
        }
        private async Task AddCustomScale()
        {
            // Free users may keep one custom scale. Any custom row already in the custom column
            // sends them to the upgrade popup instead of the editor.
            if (!_purchaseService.IsPro && _menuWithCustomScales.Count(x => x is ScaleItem item && item.Scale.IsCustom) > 0)
            {
                var navParams = new NavigationParameters
                {
                    { "message", "Only 1 custom scale can be added in the free version of the app. Please upgrade to be able to create unlimited number of custom scales and unlock all pro scales" },
                    { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", navParams);
            }
            else
            {
                _telemetryService.TrackAction("AddScale");
                await _navigationService.NavigateAsync("AddOrEditScalePage", null);
            }
        }
        /// <summary>
        /// A favorite row holds a copy, so the custom-menu instance is sent to the editor instead.
        /// The scaleModified handler later finds that same instance again with ==.
        /// </summary>
        private async Task EditScale(ScaleInfo scale)
        {
            _telemetryService.TrackAction("EditScale");

            if (scale.IsFavorite)
            {
                scale = ((ScaleItem)_menuWithCustomScales.First(x => x is ScaleItem item && item.Scale.Id == scale.Id)).Scale;
            }
            var parameters = new NavigationParameters
            {
                { "scale", scale }
            };
            await _navigationService.NavigateAsync("AddOrEditScalePage", parameters);
        }
        /// <summary>
        /// After confirmation the steps run in this order: remove the favorite record, fall back to
        /// the IONIAN scale if this scale was selected, clear the trainer reference, delete the
        /// scale and its pattern groups, then drop its rows from both columns.
        /// </summary>
        private async Task RemoveScale(ScaleInfo scaleInfo)
        {
            var confirm = await _dialogsService.ShowConfirmation("Remove", $"Are you sure you want to remove \"{scaleInfo.Name}\" scale?", "YES", "NO", true, true);
            if (!confirm)
            {
                return;
            }
            _telemetryService.TrackAction("RemoveScale");

            var scaleFavoriteMenuItem = (ScaleItem)_menuWithFavorites.FirstOrDefault(x => x is ScaleItem item && item.Scale.IsFavorite && item.Scale.Id == scaleInfo.Id);
            if (scaleFavoriteMenuItem != null)
            {
                await _favoriteScaleService.Delete(scaleFavoriteMenuItem.Scale.FavoriteScaleId);
                _favoritesWereChanged = true;
            }
            if (_settingsService.SelectedScaleId == scaleInfo.Id)
            {
                _selectedScaleToRefresh = null;
                _selectedScaleNeedsRefresh = false;
                _returnDefaultScale = true;
                _settingsService.CleanSelectedPatternIds();
                _settingsService.SelectedScaleId = 0;
                // The selected id is cleared before the lookup and set to the default scale's id
                // afterwards. OnNavigatedFrom later returns that default scale to the previous
                // page.
                _defaultScale = await _scaleService.GetScaleBySystemName("IONIAN");
                _settingsService.SelectedScaleId = _defaultScale.Id;
                _settingsService.HighlightedChordId = 0;
                _highlightChordModifiedOrRemoved = true;
            }
            if (_settingsService.TrainerScaleId == scaleInfo.Id)
            {
                _settingsService.TrainerScaleId = 0;
            }
            await _scaleService.DeleteScale(scaleInfo.Id);
            await _fretboardPatternService.DeleteGroupsWithPatternsForScale(scaleInfo.Id);

            // May find no row when the scale is not a favorite. Only the custom column is required
            // to contain the scale.
            var scaleMenuFavoriteScale = _menuWithFavorites.FirstOrDefault(x => x is ScaleItem item && item.Scale.Id == scaleInfo.Id);
            _menuWithFavorites.Remove(scaleMenuFavoriteScale);

            var scaleMenuCustomScale = _menuWithCustomScales.First(x => x is ScaleItem item && item.Scale.Id == scaleInfo.Id);
            _menuWithCustomScales.Remove(scaleMenuCustomScale);
        }

        /// <summary>
        /// Builds the full menu on a worker thread. Every category gets its intervals text, custom
        /// and favorite rows are flagged outside select-only mode, a synthetic Favorite category is
        /// appended, and the categories are laid out by column and in-column order.
        /// </summary>
        private async Task LoadScales()
        {
            NoResults = false;
            IsBusy = true;

            ScalesMenu = await Task.Run(async () =>
            {
                var scaleCategories = await _scaleService.GetScaleCategoriesWithScales();

                var intervalsType = _settingsService.IntervalsType;
                scaleCategories.ForEach(x =>
                {
                    x.Scales.ForEach(s =>
                    {
                        UpdateScaleIntervalsString(s, intervalsType);
                    });
                });

                // The custom category is looked up by system name, and the layout below places it
                // by display name, where "Custom" maps to column 2.
                var customScaleCategory = scaleCategories.First(x => x.SystemName == "CUSTOM");

                if (!_selectOnlyMode)
                {
                    customScaleCategory.Scales.ForEach(x => x.IsCustom = true);
                }
                var favoriteScales = await _favoriteScaleService.GetAll();
                var favoriteScaleCategoryScales = new List<ScaleInfo>();
                // Each favorite record is joined to its scale by ScaleId, then the pairs are
                // sorted by the record's Order. For example, records with orders 2, 0 and 1 give
                // rows in the order 0, 1, 2. Each row is a copy carrying the favorite's own Id and
                // Order.
                if (favoriteScales.Any())
                {
                    var scales = new List<(ScaleInfo scale, FavoriteScale favorite)>();
                    foreach (var category in scaleCategories)
                    {
                        foreach (var scale in category.Scales)
                        {
                            if (favoriteScales.Any(x => x.ScaleId == scale.Id))
                            {
                                scales.Add((scale, favoriteScales.First(x => x.ScaleId == scale.Id)));
                            }
                        }
                    }
                    favoriteScaleCategoryScales = scales.OrderBy(fso => fso.favorite.Order)
                        .Select(fso =>
                        {
                            var scaleInfo = fso.scale.Copy();
                            scaleInfo.FavoriteScaleId = fso.favorite.Id;
                            scaleInfo.Order = fso.favorite.Order;

                            if (!_selectOnlyMode)
                            {
                                scaleInfo.IsFavorite = true;
                            }
                            return scaleInfo;
                        }).ToList();
                }

                var favoriteScaleCategory = new ScaleCategory { Name = "Favorite", IsSystem = true, SystemName = FavoriteGroupSystemName, Scales = favoriteScaleCategoryScales };
                scaleCategories.Add(favoriteScaleCategory);

                // For pro users every IsPro flag is cleared, so the free-version gate in the
                // select commands never triggers.
                if (_purchaseService.IsPro)
                {
                    scaleCategories.ForEach(x =>
                    {
                        x.Scales.ForEach(s => s.IsPro = false);
                    });
                }

                // Categories are grouped by column number and the groups sorted, so the favorites
                // column comes first and the custom column third. Inside a column, each category
                // adds a header, its scales, and outside select-only mode an add button after the
                // custom and favorite groups.
                return scaleCategories
                        .GroupBy(x => GetCategoryColumnByName(x.Name))
                        .OrderBy(x => x.Key)
                        .Select(x =>
                        {
                            var scalesMenu = new ScaleMenu();
                            foreach (var category in x.OrderBy(c => GetCategoryOrderByName(c.Name)))
                            {
                                scalesMenu.Add(new ScaleGroupItem { Category = category });
                                foreach (var s in category.Scales)
                                {
                                    scalesMenu.Add(new ScaleItem { Scale = s });
                                }
                                if (!_selectOnlyMode)
                                {
                                    if (category == customScaleCategory)
                                    {
                                        scalesMenu.Add(new AddScaleItem());
                                    }
                                    else if (category == favoriteScaleCategory)
                                    {
                                        scalesMenu.Add(new AddFavoriteScaleItem());
                                    }
                                }
                            }
                            return scalesMenu;
                        })
                        .ToList();
            });

            // These two references are the collections that later edits, favorites and drags
            // change in place; they are only reassigned here.
            _menuWithFavorites = ScalesMenu.ElementAt(0);
            _menuWithCustomScales = ScalesMenu.ElementAt(2);

            IsBusy = false;
        }
        /// <summary>
        /// Runs a name search off the UI thread and lays out the results with GetScaleMenu.
        /// NoResults is set only when the service returns no categories, because otherwise three
        /// columns always come back.
        /// </summary>
        private async Task SearchByName(string name)
        {
            IsBusy = true;

            var scalesMenu = await Task.Run(async () =>
            {
                var scaleCategories = await _scaleService.GetScaleCategoriesWithScalesByName(name);
                return GetScaleMenu(scaleCategories);
            });
            ScalesMenu = scalesMenu;
            if (!ScalesMenu.Any())
            {
                NoResults = true;
            }

            IsBusy = false;
        }
        private async Task SearchByIntervalOffsets(IEnumerable<IntervalOffset> intervalOffsets)
        {
            IsBusy = true;

            var scalesMenu = await Task.Run(async () =>
            {
                var scaleCategories = await _scaleService.GetScaleCategoriesWithScalesByIntervalOffsets(intervalOffsets);
                return GetScaleMenu(scaleCategories);
            });
            ScalesMenu = scalesMenu;
            if (!ScalesMenu.Any())
            {
                NoResults = true;
            }

            IsBusy = false;
        }
        private async Task SearchByIntervals(IEnumerable<IntervalWithEnharmonic> intervals)
        {
            IsBusy = true;

            var scalesMenu = await Task.Run(async () =>
            {
                var scaleCategories = await _scaleService.GetScaleCategoriesWithScalesByIntervals(intervals);
                return GetScaleMenu(scaleCategories);
            });
            ScalesMenu = scalesMenu;
            if (!ScalesMenu.Any())
            {
                NoResults = true;
            }

            IsBusy = false;
        }
        /// <summary>
        /// Unlike the other searches, each result carries a root note, and the rows are built here
        /// as ScaleWithRootItem entries instead of through GetScaleMenu.
        /// </summary>
        private async Task SearchByNoteOffsets(IEnumerable<NoteOffset> noteOffsets, bool canHaveMoreNotes)
        {
            IsBusy = true;

            ScalesMenu = await Task.Run(async () =>
            {
                var scaleCategoriesWithRoot = await _scaleService.GetScaleCategoriesWithScalesByNoteOffsets(noteOffsets, canHaveMoreNotes);
                if (!scaleCategoriesWithRoot.Any())
                {
                    return new List<ScaleMenu>();
                }

                var intervalsType = _settingsService.IntervalsType;
                scaleCategoriesWithRoot.ForEach(x =>
                {
                    x.ScalesWithRoot.ForEach(s =>
                    {
                        UpdateScaleIntervalsString(s.Scale, intervalsType);
                        if (_purchaseService.IsPro)
                        {
                            s.Scale.IsPro = false;
                        }
                    });
                });

                // Three columns are always created and filled by column number, so a column
                // without results stays empty and the positions stay fixed.
                var scalesMenu = new List<ScaleMenu> { new ScaleMenu(), new ScaleMenu(), new ScaleMenu() };
                scaleCategoriesWithRoot
                    .GroupBy(x => GetCategoryColumnByName(x.Category.Name))
                        .OrderBy(x => x.Key)
                        .ForEach(x =>
                        {
                            var menu = scalesMenu[x.Key];
                            foreach (var category in x.OrderBy(c => GetCategoryOrderByName(c.Category.Name)))
                            {
                                menu.Add(new ScaleGroupItem { Category = category.Category });

                                foreach (var scaleWithRoot in category.ScalesWithRoot)
                                {
                                    // A scale becomes one row per note returned for its root,
                                    // including the root itself, each row labelled in the current
                                    // notes naming style.
                                    foreach (var root in scaleWithRoot.Root.ToNoteWithEnharmonic().ListEnharmonicEquivalentsIncludingSourceNote())
                                    {
                                        menu.Add(new ScaleWithRootItem { Root = root, RootNoteName = NotesType.GetNameForNote(root), Scale = scaleWithRoot.Scale });
                                    }
                                }
                            }
                        });

                return scalesMenu;
            });
            await _scaleService.GetScaleCategoriesWithScalesByNoteOffsets(noteOffsets, canHaveMoreNotes);

            if (!ScalesMenu.Any())
            {
                NoResults = true;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Shared by the name and interval searches. It sets the intervals text, clears pro flags
        /// for pro users, and fills three fixed columns, adding no add buttons and no favorite
        /// group. An empty input gives an empty list so callers can detect no results.
        /// </summary>
        private List<ScaleMenu> GetScaleMenu(IEnumerable<ScaleCategory> scaleCategories)
        {
            if (!scaleCategories.Any())
            {
                return new List<ScaleMenu>();
            }

            var intervalsType = _settingsService.IntervalsType;
            scaleCategories.ForEach(x =>
            {
                x.Scales.ForEach(s =>
                {
                    UpdateScaleIntervalsString(s, intervalsType);
                    if (_purchaseService.IsPro)
                    {
                        s.IsPro = false;
                    }
                });
            });

            var scalesMenu = new List<ScaleMenu> { new ScaleMenu(), new ScaleMenu(), new ScaleMenu() };
            scaleCategories
                .GroupBy(x => GetCategoryColumnByName(x.Name))
                    .OrderBy(x => x.Key)
                    .ForEach(x =>
                    {
                        var menu = scalesMenu[x.Key];
                        foreach (var category in x.OrderBy(c => GetCategoryOrderByName(c.Name)))
                        {
                            menu.Add(new ScaleGroupItem { Category = category });
                            foreach (var scale in category.Scales)
                            {
                                menu.Add(new ScaleItem { Scale = scale });
                            }
                        }
                    });

            return scalesMenu;
        }
        /// <summary>
        /// Joins the display names of the intervals with single spaces. A scale with null or no
        /// intervals gets a null string.
        /// </summary>
        private void UpdateScaleIntervalsString(ScaleInfo scale, IntervalsType intervalsType)
        {
            if (scale.Intervals != null && scale.Intervals.Any())
            {
                scale.IntervalsString = string.Join(" ", scale.Intervals.Select(i => _settingsService.IntervalsType.GetNameForInterval(i)));
            }
            else
            {
                scale.IntervalsString = null;
            }
        }
        /// <summary>
        /// Saves the new favorite order first, then moves the visible row, so the collection
        /// changes only after the background work is done. Dropping a row onto itself does nothing.
        /// </summary>
        private async Task MoveFavoriteScales(ObservableCollection<SelectScaleMenuItem> menu, ScaleItem sourceItem, SelectScaleMenuItem targetItem, string groupSystemName)
        {
            var indexToMoveFrom = menu.IndexOf(sourceItem);
            var indexToMoveIn = menu.IndexOf(targetItem);
            if (indexToMoveIn == indexToMoveFrom)
            {
                return;
            }
            await Task.Run(async () =>
            {
                // The group's scales are read from the menu as it stands before the move, and the
                // dragged scale is taken out before the insert position is worked out.
                var favoriteScaleCategoryScales = GetCategoryScales(menu, groupSystemName);
                favoriteScaleCategoryScales.Remove(sourceItem.Scale);

                var favoriteScaleGroupItem = menu.First(x => x is ScaleGroupItem item && item.Category.SystemName == groupSystemName);
                var favoriteScaleGroupItemIndex = menu.IndexOf(favoriteScaleGroupItem);
                // Converts a menu index into a position in the group's scale list. For example, if
                // the group header is at 0 and the drop target is at 4, the scale goes at list
                // position 3, or 2 when the scale is moved down from above the target.
                var insertIndex = indexToMoveIn - favoriteScaleGroupItemIndex - 1 - (indexToMoveFrom < indexToMoveIn ? 1 : 0);

                // An index past the end of the shortened list is appended. For example, with the
                // header at 0, favorites at 1 to 3 and the add button at 4, dragging row 1 onto 4
                // gives 4 - 0 - 1 - 1 = 2, which is past the last index 1, so the scale goes last.
                if (insertIndex > favoriteScaleCategoryScales.Count - 1)
                {
                    favoriteScaleCategoryScales.Add(sourceItem.Scale);
                }
                else
                {
                    favoriteScaleCategoryScales.Insert(insertIndex, sourceItem.Scale);
                }

                await UpdateAndSaveFavoriteScalesOrder(favoriteScaleCategoryScales);
            });

            // Moving down targets one slot above the drop row, because removing the source shifts
            // the rows below it up. For example, from 1 onto 4 calls Move(1, 3), so the row lands
            // just before the target.
            menu.Move(indexToMoveFrom, indexToMoveFrom < indexToMoveIn ? indexToMoveIn - 1 : indexToMoveIn);
        }
        /// <summary>
        /// Renumbers the favorites from 0 in list order and saves one update per favorite, keeping
        /// each record's Id and scale link.
        /// </summary>
        private async Task UpdateAndSaveFavoriteScalesOrder(List<ScaleInfo> favoriteScale)
        {
            var order = 0;
            foreach (var scale in favoriteScale)
            {
                await _favoriteScaleService.Update(new FavoriteScale { Id = scale.FavoriteScaleId, ScaleId = scale.Id, Order = order });
                order++;
            }
        }
        /// <summary>
        /// Collects the scales after the named group's header, stopping at the first add button or
        /// the next header, so only that group's scale rows are returned. A missing header throws
        /// from First.
        /// </summary>
        private List<ScaleInfo> GetCategoryScales(ObservableCollection<SelectScaleMenuItem> items, string categorySystemName)
        {
            var scales = new List<ScaleInfo>();

            var categoryItem = items.First(x => x is ScaleGroupItem item && item.Category.SystemName == categorySystemName);
            var endIndex = items.Count;
            for (var i = items.IndexOf(categoryItem) + 1; i < endIndex; i++)
            {
                if (items[i] is AddFavoriteScaleItem
                    || items[i] is AddScaleItem
                    || items[i] is ScaleGroupItem)
                {
                    break;
                }

                if (items[i] is ScaleItem scaleItem)
                {
                    scales.Add(scaleItem.Scale);
                }
            }

            return scales;
        }
        /// <summary>
        /// Maps a category display name to its menu column; any other name throws
        /// ArgumentException, which fails the menu build. Column 0 holds Favorite, Miscellaneous
        /// and Exotic; column 1 holds the mode families, Bebop and 9th chords; column 2 holds the
        /// chord groups, Melodic minor modes and Custom.
        /// </summary>
        private int GetCategoryColumnByName(string name)
        {
            return name switch
            {
                "Favorite" => 0,
                "Miscellaneous" => 0,
                "Exotic" => 0,
                "Major modes" => 1,
                "Harmonic minor modes" => 1,
                "Bebop" => 1,
                "9th chords" => 1,
                "Triads" => 2,
                "7th chords" => 2,
                "Melodic minor modes" => 2,
                "Miscellaneous chords" => 2,
                "Custom" => 2,
                _ => throw new ArgumentException("no such scale group")
            };
        }
        /// <summary>
        /// Gives each category's position within its column; the numbers are only compared inside
        /// one column. For example, column 2 is ordered Custom, Triads, 7th chords, Melodic minor
        /// modes, Miscellaneous chords. Unknown names throw just as in the column mapping.
        /// </summary>
        private int GetCategoryOrderByName(string name)
        {
            return name switch
            {
                "Favorite" => 0,
                "Miscellaneous" => 1,
                "Exotic" => 2,
                "Major modes" => 0,
                "Harmonic minor modes" => 1,
                "Bebop" => 2,
                "9th chords" => 3,
                "Custom" => 0,
                "Triads" => 1,
                "7th chords" => 2,
                "Melodic minor modes" => 3,
                "Miscellaneous chords" => 4,
                _ => throw new ArgumentException("no such scale group")
            };
        }
        #endregion

        /// <summary>
        /// System name given to the synthetic favorites category. It is used to find that
        /// category's header when reading and reordering favorites.
        /// </summary>
        private const string FavoriteGroupSystemName = "FAVORITE";

        private readonly IScaleService _scaleService;
        private readonly ISettingsService _settingsService;
        private readonly IDialogsService _dialogsService;
        private readonly IPurchaseService _purchaseService;
        private readonly IFavoriteScaleService _favoriteScaleService;
        private readonly IFretboardPatternService _fretboardPatternService;
        private readonly IHapticFeedbackService _hapticFeedbackService;
        private IEnumerable<ScaleMenu> _scalesMenu;
        /// <summary>
        /// The first column of the full menu. Favorite additions, removals and reorders change it
        /// in place.
        /// </summary>
        private ObservableCollection<SelectScaleMenuItem> _menuWithFavorites;
        /// <summary>
        /// The third column of the full menu, where custom scales are inserted, edited and removed,
        /// and where the free-version limit is counted.
        /// </summary>
        private ObservableCollection<SelectScaleMenuItem> _menuWithCustomScales;
        /// <summary>
        /// Together with the next four fields, these are collected during the visit and turned into
        /// return parameters by OnNavigatedFrom.
        /// </summary>
        private bool _highlightChordModifiedOrRemoved;
        private bool _selectedScaleNeedsRefresh;
        private ScaleInfo _selectedScaleToRefresh;
        private bool _addFavoriteMode;
        private bool _favoritesWereChanged;
        private ScaleInfo _defaultScale;
        private bool _returnDefaultScale;
        private bool _showScaleIntervals;
        private bool _noResults;
        private bool _selectOnlyMode;
        /// <summary>
        /// Set when a drag starts and cleared after either kind of drop. Both drop handlers read it
        /// as the row being moved.
        /// </summary>
        private ScaleItem _draggableScaleItem;
        private bool _isScalesRearranging;
        /// <summary>
        /// Passed in on a fresh open and handed back unchanged with the selected scale in
        /// select-only mode.
        /// </summary>
        private object _returnBackObject;
    }
}
