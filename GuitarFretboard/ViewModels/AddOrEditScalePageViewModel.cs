/*
 * View model for a page that creates a custom scale or edits an existing one. On forward
 * navigation it builds groups of interval options from a fixed string, where each group holds
 * alternative spellings of one slot. When a "scale" parameter is passed, it pre-selects that
 * scale's intervals. Selections flow through GetSelectedIntervals, which orders them and feeds
 * both the resulting-notes preview and the saved interval list. Returning with a "note" parameter
 * swaps the key and refreshes the previews, and UpdateNameToCompare stamps a comparison label on
 * every option according to the chosen equivalence type.
 */
using System.Windows.Input;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels
{
    class AddOrEditScalePageViewModel : BaseViewModel
    {
        readonly IScaleService _scaleService;
        readonly IDialogsService _dialogsService;
        readonly ISettingsService _settingsService;
        readonly IFretboardPatternService _fretboardPatternService;

        #region Fields

        IntervalEquivalentType _intervalEquivalentType;
        string _name;
        /// <summary>
        /// One inner list per slot; ExecuteSelectIntervalWithEnharmonicCommand keeps at most one
        /// option selected inside each list.
        /// </summary>
        IEnumerable<IntervalWithEnharmonicSelectableList> _intervalsOptions;
        /// <summary>
        /// Null while adding a new scale. It is set from the "scale" navigation parameter when
        /// editing, or created in ExecuteAcceptCommand, and its being non-null is what marks the
        /// accept as an edit.
        /// </summary>
        ScaleInfo _scale;
        bool _isEditMode;
        /// <summary>
        /// Size of the largest option group; with the fixed option string used in OnNavigatedTo
        /// this comes out as 3, for example "b2|#1|b9".
        /// </summary>
        int _maxIntervalOptions;
        string _keyName;
        /// <summary>
        /// Root note used to turn each interval into a note name, both for the preview and for the
        /// Notes comparison labels.
        /// </summary>
        NoteWithEnharmonic _key;
        /// <summary>
        /// Entries handed to the equivalence-type action list; the chosen entry's Type is stored in
        /// settings and in IntervalEquivalentType.
        /// </summary>
        readonly IEnumerable<IntervalEquivalentTypeOption> _intervalEquivalentTypeOptions = new List<IntervalEquivalentTypeOption>
        {
            new()
            {
                Type = IntervalEquivalentType.None
            },
            new()
            {
                Type = IntervalEquivalentType.Notes
            },
            new()
            {
                Type = IntervalEquivalentType.IntervalsNumbers
            },
            new()
            {
                Type = IntervalEquivalentType.IntervalsEnglish
            },
            new()
            {
                Type = IntervalEquivalentType.IntervaslSymbols
            },
            new()
            {
                Type = IntervalEquivalentType.IntervalsSolfegeMovableDo
            },
            new()
            {
                Type = IntervalEquivalentType.IntervalsSolfegeMovableLa
            },
            new()
            {
                Type = IntervalEquivalentType.Semitones
            },
        };
        /// <summary>
        /// Chooses the ordering used by GetSelectedIntervals: grouping by PureInterval value when
        /// true, sorting by ToOffset() value when false.
        /// </summary>
        bool _addExtensionsToTheEnd;
        IEnumerable<IntervalAndNoteName> _resultingIntervalAndNotes;

        #endregion

        public AddOrEditScalePageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            IScaleService scaleService,
            IDialogsService dialogsService,
            ISettingsService settingsService,
            IFretboardPatternService fretboardPatternService)
            : base(navigationService, telemetryService)
        {
            _scaleService = scaleService;
            _dialogsService = dialogsService;
            _settingsService = settingsService;
            _fretboardPatternService = fretboardPatternService;

            SelectIntervalEquivalentTypeCommand = new LockDelayAsyncCommand(ExecuteSelectIntervalEquivalentTypeCommand);
            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand);
            AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
            SelectIntervalCommand = new LockCommand<IntervalWithEnharmonicSelectable>(ExecuteSelectIntervalWithEnharmonicCommand);
            SelectNoteCommand = new LockDelayAsyncCommand(ExecuteSelectNoteCommand);
            AddExtensionsToTheEndChangedCommand = new LockCommand(ExecuteAddExtensionsToTheEndChangedCommand);
        }

        #region Props

        public override string ScreenName => "Add or edit Scale";

        public LockDelayAsyncCommand SelectIntervalEquivalentTypeCommand { get; }

        public LockDelayAsyncCommand CloseCommand { get; }

        public LockDelayAsyncCommand AcceptCommand { get; }

        public LockCommand<IntervalWithEnharmonicSelectable> SelectIntervalCommand { get; }

        public LockDelayAsyncCommand SelectNoteCommand { get; }

        public LockCommand AddExtensionsToTheEndChangedCommand { get; }


        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsEditMode
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        public IEnumerable<IntervalWithEnharmonicSelectableList> IntervalsOptions
        {
            get => _intervalsOptions;
            set => SetProperty(ref _intervalsOptions, value);
        }

        public IntervalEquivalentType IntervalEquivalentType
        {
            get => _intervalEquivalentType;
            set => SetProperty(ref _intervalEquivalentType, value);
        }

        /// <summary>
        /// Read from settings on every access rather than cached, so it reflects the current
        /// setting.
        /// </summary>
        public IntervalsType IntervalsType => _settingsService.IntervalsType;

        public NotesType NotesType => _settingsService.NotesType;

        public int MaxIntervalOptions
        {
            get => _maxIntervalOptions;
            set => SetProperty(ref _maxIntervalOptions, value);
        }

        public string KeyName
        {
            get => _keyName;
            set => SetProperty(ref _keyName, value);
        }

        public bool AddExtensionsToTheEnd
        {
            get => _addExtensionsToTheEnd;
            set => SetProperty(ref _addExtensionsToTheEnd, value);
        }

        public IEnumerable<IntervalAndNoteName> ResultingIntervalAndNotes
        {
            get => _resultingIntervalAndNotes;
            set => SetProperty(ref _resultingIntervalAndNotes, value);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Restores the last chosen equivalence type and key from settings, then sets IsBusy, which
        /// OnNavigatedTo clears when it finishes.
        /// </summary>
        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            IntervalEquivalentType = _settingsService.AddScaleIntervalEquivalentType;
            _key = _settingsService.Key;
            KeyName = NotesType.GetNameForNote(_key);
            // Default for a new scale; OnNavigatedTo overrides it when editing, based on where the
            // scale's extensions sit.
            AddExtensionsToTheEnd = true;

            IsBusy = true;
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A back navigation keeps the existing option groups and selections and only applies a
            // newly chosen key, if one was returned.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                if (parameters.TryGetValue("note", out NoteWithEnharmonic newKey))
                {
                    _key = newKey;
                    KeyName = NotesType.GetNameForNote(newKey);

                    // Both the preview note names and the Notes comparison labels depend on _key,
                    // so both are recomputed after the key changes.
                    UpdateResultingNotes();
                    UpdateNameToCompare();
                }
            }
            else
            {
                // Each space-separated token becomes one group and "|" separates its alternatives,
                // so "b3|#2|#9" yields three selectable options while "5" yields one. Options are
                // built only on forward navigation.
                IntervalsOptions = "1 b2|#1|b9 2|bb3|9 b3|#2|#9 3|b4|b11 4|#3|11 b5|#4|#11 5 b6|#5|b13 6|bb7|13 b7|#6|#13 7"
                    .Split(" ")
                    .Select(x => new IntervalWithEnharmonicSelectableList(x.Split("|").Select(i =>
                {
                    var intervalWithEnharmonic = i.ToIntervalWithEnharmonic();

                    return new IntervalWithEnharmonicSelectable
                    {
                        Interval = intervalWithEnharmonic,
                        Name = _settingsService.IntervalsType.GetNameForInterval(intervalWithEnharmonic),
                    };
                }))).ToList();

                if (parameters.TryGetValue("scale", out ScaleInfo scale))
                {
                    _scale = scale;
                    IsEditMode = true;

                    Name = scale.Name;

                    // Matches on both interval and enharmonic, so a stored #1 selects only the #1
                    // option and not b2 or b9 in the same group.
                    IntervalsOptions.ForEach(x => x.ForEach(y => y.IsSelected =
                        scale.Intervals.Any(i => i.Interval == y.Interval.Interval && i.Enharmonic == y.Interval.Enharmonic)));
                    // Picks the ordering mode that reproduces the stored layout: true when the
                    // scale has no extensions or they all sit contiguously at the end.
                    AddExtensionsToTheEnd = AllExtensionsAtTheEndOrNoneExist(scale.Intervals);

                    var selectedIntervals = GetSelectedIntervals();
                    // Fills the preview directly from the pre-selected intervals using the current
                    // key.
                    ResultingIntervalAndNotes = selectedIntervals.Select(x => new IntervalAndNoteName
                    {
                        IntervalName = x.Name,
                        NoteName = NotesType.GetNameForNote(_key.GetNoteForInterval(x.Interval))
                    }).ToList();
                }

                // Computed after the groups exist. Max would throw on an empty sequence, but the
                // fixed string always produces groups.
                MaxIntervalOptions = IntervalsOptions.Max(x => x.Count);

                UpdateNameToCompare();
            }

            IsBusy = false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A null result means the list was dismissed, and nothing changes in that case.
        /// </summary>
        async Task ExecuteSelectIntervalEquivalentTypeCommand()
        {
            var action = await _dialogsService.ShowActionList(_intervalEquivalentTypeOptions);

            if (action is null)
            {
                return;
            }

            // Persisted so the next opening of the page starts with the same type through
            // Initialize.
            _settingsService.AddScaleIntervalEquivalentType = action.Type;
            IntervalEquivalentType = action.Type;

            // Comparison labels must be recomputed because they depend on the newly chosen type.
            UpdateNameToCompare();
        }

        /// <summary>
        /// Preview order depends on AddExtensionsToTheEnd through GetSelectedIntervals, so toggling
        /// it re-runs the preview.
        /// </summary>
        void ExecuteAddExtensionsToTheEndChangedCommand()
        {
            UpdateResultingNotes();
        }

        async Task ExecuteAcceptCommand()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                await _dialogsService.ShowMessage("Error", "Name is required");

                return;
            }

            // Whether _scale existed before this accept decides between update and add.
            var edit = _scale is not null;

            var intervals = GetSelectedIntervals().Select(x => x.Interval).ToList();

            if (edit)
            {
                // New offsets are sorted because AnyIntervalsChanged compares by position and
                // stored IntervalOffsets are kept sorted.
                var intervalsChanged = AnyIntervalsChanged(_scale.IntervalOffsets, intervals.Select(x => x.ToOffset()).OrderBy(x => x).ToList());

                if (intervalsChanged)
                {
                    // The flag is narrowed to "changed and patterns exist", so the confirmation
                    // only appears when there is something to delete.
                    intervalsChanged = await _fretboardPatternService.AnyPatternsForScale(_scale.Id);
                }

                if (intervalsChanged)
                {
                    if (!await _dialogsService.ShowConfirmation("Confirmation", 
                            "Scale intervals have been changed which makes all patterns added for this scale invalid and they will be removed.\n\nProceed?"))
                    {
                        // Declining leaves the scale unsaved and the page open.
                        return;
                    }

                    // Selected pattern ids are cleared only when the edited scale is the one
                    // currently selected, since those patterns are about to be deleted.
                    if (_settingsService.SelectedScaleId == _scale.Id)
                    {
                        _settingsService.CleanSelectedPatternIds();
                    }

                    await _fretboardPatternService.DeleteGroupsWithPatternsForScale(_scale.Id);
                }
            }

            if (!edit)
            {
                _scale = new ScaleInfo();
            }

            _scale.Name = Name;
            _scale.Intervals = intervals;
            // Stored sorted so a later edit can compare offsets positionally.
            _scale.IntervalOffsets = _scale.Intervals.Select(x => x.ToOffset()).OrderBy(x => x).ToList();

            var navigationParameters = new NavigationParameters();
            if (!edit)
            {
                await _scaleService.AddScaleIntoCustomCategory(_scale);

                // The back navigation carries the scale under "scaleAdded" or "scaleModified",
                // depending on the mode.
                navigationParameters.Add("scaleAdded", _scale);
            }
            else
            {
                await _scaleService.UpdateScale(_scale);

                navigationParameters.Add("scaleModified", _scale);
            }

            // Tracks the serialized interval list for both added and edited scales before leaving
            // the page.
            _telemetryService.TrackProperty("ScaleAddedOrEdited", _scale.Intervals.Serialize());

            await _navigationService.GoBackAsync(navigationParameters);
        }

        async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync(null);
        }

        /// <summary>
        /// Tapping a selected option clears it. Tapping an unselected one selects it and clears the
        /// other options in the same group, for example choosing #1 deselects b2 and b9.
        /// </summary>
        void ExecuteSelectIntervalWithEnharmonicCommand(IntervalWithEnharmonicSelectable selectable)
        {
            if (selectable.IsSelected)
            {
                selectable.IsSelected = false;
            }
            else
            {
                var intervalList = IntervalsOptions.First(x => x.Any(y => y == selectable));

                // Reset other selections.
                intervalList.ForEach(x => x.IsSelected = x == selectable);
            }

            UpdateResultingNotes();
        }

        async Task ExecuteSelectNoteCommand()
        {
            // Passes this page's ScreenName as the origin; a returned "note" is handled in
            // OnNavigatedTo's back branch.
            var parameters = new NavigationParameters
            {
                { NavigatedFromScreenName, ScreenName },
            };

            await _navigationService.NavigateAsync("SelectNotePopup", parameters);
        }

        /// <summary>
        /// Rebuilds the interval-name and note-name preview from the current selection and key.
        /// </summary>
        void UpdateResultingNotes()
        {
            var selectedIntervals = GetSelectedIntervals();
            ResultingIntervalAndNotes = selectedIntervals.Select(x => new IntervalAndNoteName
            {
                IntervalName = x.Name,
                NoteName = NotesType.GetNameForNote(_key.GetNoteForInterval(x.Interval))
            }).ToList();
        }

        /// <summary>
        /// Returns true when no extension exists, or when extensions form a contiguous tail. For 1,
        /// 3, 5, 9, 11, the first extension index is 3, the last is 4 (which equals Count - 1), and
        /// index 3 passes, so the result is true. For 1, 9, 3, 11, the last index is 3, but index 2
        /// is not an extension, so the result is false.
        /// </summary>
        bool AllExtensionsAtTheEndOrNoneExist(IEnumerable<IntervalWithEnharmonic> intervals)
        {
            var intervalList = intervals.ToList();

            static bool IsExtension(IntervalWithEnharmonic x) =>
                x.Interval is PureInterval.Ninth or PureInterval.Eleventh or PureInterval.Thirteenth;

            var firstIndex = intervalList.FindIndex(IsExtension);

            if (firstIndex == -1) // No extensions exists.
            {
                return true;
            }

            var lastIndex = intervalList.FindLastIndex(IsExtension);

            // An extension anywhere but the last position means the extensions cannot all be at
            // the end.
            if (lastIndex != intervalList.Count - 1)
            {
                return false;
            }

            // Stops before lastIndex, which FindLastIndex already showed is an extension.
            for (var i = firstIndex; i != lastIndex; i++)
            {
                if (!IsExtension(intervalList[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets NameToCompare on every option for the current equivalence type. A type not listed
        /// in the switch leaves the labels unchanged.
        /// </summary>
        void UpdateNameToCompare()
        {
            switch (IntervalEquivalentType)
            {
                case IntervalEquivalentType.None:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = string.Empty));

                    break;

                case IntervalEquivalentType.IntervalsNumbers:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.Numbers.GetNameForInterval(y.Interval)));

                    break;

                case IntervalEquivalentType.IntervalsEnglish:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.English.GetNameForInterval(y.Interval)));

                    break;

                case IntervalEquivalentType.IntervalsSolfegeMovableDo:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.SolfegeMovableDo.GetNameForInterval(y.Interval)));

                    break;

                case IntervalEquivalentType.IntervalsSolfegeMovableLa:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.SolfegeMovableLa.GetNameForInterval(y.Interval)));

                    break;

                case IntervalEquivalentType.IntervaslSymbols:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.Symbols.GetNameForInterval(y.Interval)));

                    break;

                case IntervalEquivalentType.Semitones:

                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.Semitones.GetNameForInterval(y.Interval)));

                    break;

                case IntervalEquivalentType.Notes:

                    // This is the only case that depends on _key, which is why a key change calls
                    // this method again.
                    IntervalsOptions.ForEach(x => x.ForEach(y => y.NameToCompare = NotesType.GetNameForNote(_key.GetNoteForInterval(y.Interval))));

                    break;
            }
        }

        /// <summary>
        /// Takes the first selected option from each group that has a selection.
        /// </summary>
        IEnumerable<IntervalWithEnharmonicSelectable> GetSelectedIntervals()
        {
            // Groups the options by the PureInterval value, orders the groups by that value, and
            // orders each group by Enharmonic.
            if (AddExtensionsToTheEnd)
            {
                return IntervalsOptions.Where(x => x.Any(y => y.IsSelected))
                    .Select(x => x.First(y => y.IsSelected))
                    .GroupBy(x => (int)x.Interval.Interval)
                    .OrderBy(x => x.Key)
                    .SelectMany(x => x.OrderBy(a => a.Interval.Enharmonic))
                    .ToList();
            }

            // Otherwise the options are ordered only by their ToOffset() value.
            return IntervalsOptions.Where(x => x.Any(y => y.IsSelected))
                .Select(x => x.First(y => y.IsSelected))
                .OrderBy(x => x.Interval.ToOffset())
                .ToList();
        }

        /// <summary>
        /// Reports a change when the counts differ or any position holds a different offset. Both
        /// lists are expected to be sorted, so the same set in a different order would also count
        /// as changed.
        /// </summary>
        bool AnyIntervalsChanged(IEnumerable<IntervalOffset> oldIntervals, List<IntervalOffset> newIntervals)
        {
            if (oldIntervals.Count() != newIntervals.Count())
            {
                return true;
            }

            for (var i = 0; i < oldIntervals.Count(); i++)
            {
                if (oldIntervals.ElementAt(i) != newIntervals[i])
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
