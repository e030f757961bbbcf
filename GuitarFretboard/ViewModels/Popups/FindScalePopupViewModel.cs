/*
 * Builds and edits the scale search form. Initialize fills the search type list, the name text,
 * the interval offset toggles, the exact-interval rows and the note toggles from the ScaleSearch*
 * settings, and names each option with the user's interval and note spellings. The select and
 * reset commands change only the option objects in memory; settings are written only when Search
 * succeeds. Search then copies every form back to settings, marks the search applied and navigates
 * back. Close navigates back without writing anything, so unsaved edits are dropped.
 */
using GuitarFretboard.Analytics;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    /// <summary>
    /// Search form of the scale menu. Search stores the form in the ScaleSearch* settings and goes
    /// back with "applySearch", which SelectScalePageViewModel reads.
    /// </summary>
    internal class FindScalePopupViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IDialogsService _dialogsService;

        public FindScalePopupViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService,
            IDialogsService dialogsService) :
            base(navigationService, telemetryService)
        {
            _settingsService = settingsService;
            _dialogsService = dialogsService;

            SelectSearchTypeCommand = new LockCommand<SelectableScaleSearchType>(ExecuteSelectSearchTypeCommand);
            SelectIntervalOffsetCommand = new LockCommand<IntervalOffsetSelectable>(ExecuteSelectIntervalOffsetCommand);
            SelectIntervalCommand = new LockCommand<IntervalWithEnharmonicSelectable>(ExecuteSelectIntervalCommand);
            SelectNoteOffsetCommand = new LockCommand<NoteOffsetSelectable>(ExecuteSelectNoteOffsetCommand);
            SearchCommand = new LockDelayAsyncCommand(ExecuteSearchCommand);
            ResetCommand = new LockCommand(ExecuteResetCommand);
            ClosePopupCommand = new LockDelayAsyncCommand(ExecuteClosePopupCommand);
        }

        /// <summary>
        /// Raised with the search type that is being left, before the new one is shown.
        /// </summary>
        public event Action<ScaleSearchType> SearchTypeIsChangingFrom;

        public override string ScreenName => "Find scale popup";

        #region commands
        public LockCommand<SelectableScaleSearchType> SelectSearchTypeCommand { get; }
        public LockCommand<IntervalOffsetSelectable> SelectIntervalOffsetCommand { get; }
        public LockCommand<IntervalWithEnharmonicSelectable> SelectIntervalCommand { get; }
        public LockCommand<NoteOffsetSelectable> SelectNoteOffsetCommand { get; }
        public LockDelayAsyncCommand SearchCommand { get; }
        public LockCommand ResetCommand { get; }
        public LockDelayAsyncCommand ClosePopupCommand { get; }
        #endregion

        #region props
        public IEnumerable<SelectableScaleSearchType> SearchTypes { get; private set; }

        public ScaleSearchType SearchType
        {
            get => _searchType;
            set => SetProperty(ref _searchType, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public IEnumerable<IntervalOffsetSelectable> IntervalOffsetsOptions { get; private set; }

        public IEnumerable<IntervalWithEnharmonicSelectableList> IntervalsOptions { get; private set; }

        /// <summary>
        /// Reads the rows built in Initialize, so it is only meaningful after Initialize has run.
        /// With the twelve rows in _intervalOptionsStr, the rows have one or three spellings, so
        /// this gives 3.
        /// </summary>
        public int MaxIntervalOptions => IntervalsOptions.Max(x => x.Count);

        /// <summary>
        /// Read live from settings on each access; Initialize uses it to name the interval options.
        /// </summary>
        public IntervalsType IntervalsType => _settingsService.IntervalsType;

        public IEnumerable<NoteOffsetSelectable> NoteOffsetsOptions { get; private set; }

        public bool CanHaveMoreNotes
        {
            get => _canHaveMoreNotes;
            set => SetProperty(ref _canHaveMoreNotes, value);
        }
        #endregion

        /// <summary>
        /// The form opens with the last search stored in settings.
        /// </summary>
        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Set before SearchTypes is built, so each entry's IsSelected compares against the
            // stored type and exactly one entry starts selected.
            SearchType = _settingsService.ScaleSearchType;
            SearchTypes = Enum.GetValues<ScaleSearchType>()
                .Select(x => new SelectableScaleSearchType { Type = x, IsSelected = x == SearchType })
                .ToList();

            SearchText = _settingsService.ScaleSearchByNameText;

            // Names follow the user's static spellings, indexed by offset; equivalents list the
            // other spellings of the same offset.
            var staticIntervals = _settingsService.StaticIntervals;
            var selectedIntervalOffsets = _settingsService.ScaleSearchByIntervalsSelectedIntervalOffsets;
            IntervalOffsetsOptions = IntervalEnumExtensions.Intervals.Select(x =>
            {
                // Treats StaticIntervals as ordered by offset, with the enum value used as the
                // index. StaticIntervals therefore needs an entry at every offset index in
                // IntervalEnumExtensions.Intervals.
                var interval = staticIntervals.ElementAt((int)x);

                return new IntervalOffsetSelectable
                {
                    Interval = x,
                    Name = IntervalsType.GetNameForInterval(interval),
                    Equivalents = string.Join("  ", interval.GetEnharmonicEquivalents().Select(i => IntervalsType.GetNameForInterval(i))),
                    IsSelected = selectedIntervalOffsets.Contains(x)
                };
            })
            .ToList();

            var selectedIntervals = _settingsService.ScaleSearchByExactIntervalsSelectedIntervals;
            // Each row string is split on the delimiter into one option per spelling. For example,
            // "b3|#2|#9" becomes a row of three options that share one semitone.
            IntervalsOptions = _intervalOptionsStr
                .Select(x => new IntervalWithEnharmonicSelectableList(x.Split(AllowedDelimiter)
                    .Select(i =>
                    {
                        var interval = i.ToIntervalWithEnharmonic();

                        return new IntervalWithEnharmonicSelectable
                        {
                            Interval = interval,
                            Name = IntervalsType.GetNameForInterval(interval),
                            IsSelected = selectedIntervals.Any(s => s.Interval == interval.Interval && s.Enharmonic == interval.Enharmonic)
                        };
                    })))
                .ToList();

            var staticNotes = _settingsService.StaticNotes;
            var selectedNoteOffsets = _settingsService.ScaleSearchByNotesSelectedNoteOffsets;
            NoteOffsetsOptions = Enum.GetValues<NoteOffset>().Select(x =>
            {
                // Uses the same index-by-enum-value rule as the intervals: StaticNotes must hold a
                // note at every NoteOffset value.
                var note = staticNotes.ElementAt((int)x);

                return new NoteOffsetSelectable
                {
                    Note = x,
                    Name = _settingsService.NotesType.GetNameForNote(note),
                    Equivalents = string.Join("  ", note.GetEnharmonicEquivalents().Where(n => Math.Abs(n.Enharmonic) <= 1).Select(n => _settingsService.NotesType.GetNameForNote(n))),
                    IsSelected = selectedNoteOffsets.Contains(x)
                };
            })
            .ToList();

            // Restores the last saved value of this toggle, which
            // ScaleSearchByNotesCanHaveMoreNotes holds between searches.
            CanHaveMoreNotes = _settingsService.ScaleSearchByNotesCanHaveMoreNotes;
        }

        private void ExecuteSelectSearchTypeCommand(SelectableScaleSearchType selectable)
        {
            // Re-tapping the current type raises no event and changes nothing.
            if (selectable.Type == SearchType)
            {
                return;
            }

            // Raised while SearchType still holds the old value, so handlers see the type being
            // left both in the argument and on the property.
            SearchTypeIsChangingFrom?.Invoke(SearchType);

            // Compares by reference, so only the tapped entry stays selected.
            SearchTypes.ForEach(x => x.IsSelected = x == selectable);
            SearchType = selectable.Type;
        }

        private void ExecuteSelectIntervalOffsetCommand(IntervalOffsetSelectable selectable)
        {
            // Interval offsets are independent toggles, so any number can be selected, including
            // none.
            selectable.IsSelected = !selectable.IsSelected;
        }

        private void ExecuteSelectIntervalCommand(IntervalWithEnharmonicSelectable selectable)
        {
            // Tapping a selected spelling clears it and leaves its row empty. Tapping an
            // unselected one selects it and clears the other spellings of its row. For example,
            // picking "#2" in the row "b3|#2|#9" deselects "b3" and "#9".
            if (selectable.IsSelected)
            {
                selectable.IsSelected = false;
            }
            else
            {
                // One spelling per row, as in SelectIntervalsPopup.
                IntervalsOptions
                    .First(x => x.Any(y => y == selectable))
                    .ForEach(x => x.IsSelected = x == selectable);
            }
        }

        private void ExecuteSelectNoteOffsetCommand(NoteOffsetSelectable selectable)
        {
            selectable.IsSelected = !selectable.IsSelected;
        }

        private void ExecuteResetCommand()
        {
            // Clears the form only in memory; SearchType and all settings stay as they are until
            // Search saves.
            SearchText = string.Empty;
            IntervalOffsetsOptions.ForEach(x => x.IsSelected = false);
            IntervalsOptions.ForEach(x => x.ForEach(y => y.IsSelected = false));
            NoteOffsetsOptions.ForEach(x => x.IsSelected = false);
            // Reset puts this toggle back to true, not to false like the other selections.
            CanHaveMoreNotes = true;
        }

        private async Task ExecuteSearchCommand()
        {
            // The search by notes tries each given note as a root, so it needs at least one.
            if (SearchType == ScaleSearchType.Notes && !NoteOffsetsOptions.Any(x => x.IsSelected))
            {
                // Returning here leaves every setting unwritten and the popup open with its
                // selections intact. The other search types are not checked, so they can be saved
                // with empty selections.
                await _dialogsService.ShowMessage("Error", "Select at least one note");

                return;
            }

            // All forms are saved whatever the search type, so switching type on a later visit
            // brings back each form's last values.
            _settingsService.ScaleSearchType = SearchType;
            _settingsService.ScaleSearchByNameText = SearchText;
            _settingsService.ScaleSearchByIntervalsSelectedIntervalOffsets = IntervalOffsetsOptions
                .Where(x => x.IsSelected)
                .Select(x => x.Interval)
                .ToList();
            // Flattens all rows. Because each row allows one spelling, this holds at most one
            // interval per semitone, so at most twelve in all.
            _settingsService.ScaleSearchByExactIntervalsSelectedIntervals = IntervalsOptions
                .SelectMany(x => x)
                .Where(x => x.IsSelected)
                .Select(x => x.Interval)
                .ToList();
            _settingsService.ScaleSearchByNotesSelectedNoteOffsets = NoteOffsetsOptions
                .Where(x => x.IsSelected)
                .Select(x => x.Note)
                .ToList();
            _settingsService.ScaleSearchByNotesCanHaveMoreNotes = CanHaveMoreNotes;
            // Set only here, on a successful search; Close leaves this flag untouched.
            _settingsService.IsScaleSearchApplied = true;

            _telemetryService.TrackProperty(AnalyticsEvents.ScaleSearchType, SearchType.ToString());

            // Navigates only after every setting is written, so the page that reads "applySearch"
            // sees the new values.
            await _navigationService.GoBackAsync(new NavigationParameters { { "applySearch", true } });
        }

        private async Task ExecuteClosePopupCommand()
        {
            await _navigationService.GoBackAsync();
        }

        #region fields
        /// <summary>
        /// Separates the spellings inside each entry of _intervalOptionsStr when Initialize splits
        /// the rows.
        /// </summary>
        private const string AllowedDelimiter = "|";

        /// <summary>
        /// Twelve rows, one per semitone, each with that semitone's spellings.
        /// </summary>
        private readonly string[] _intervalOptionsStr =
        {
            "1",
            "b2|#1|b9",
            "2|bb3|9",
            "b3|#2|#9",
            "3|b4|b11",
            "4|#3|11",
            "b5|#4|#11",
            "5",
            "b6|#5|b13",
            "6|bb7|13",
            "b7|#6|#13",
            "7",
        };

        /// <summary>
        /// Backing fields for the bindable properties; SetProperty updates them.
        /// </summary>
        private ScaleSearchType _searchType;
        private string _searchText;
        private bool _canHaveMoreNotes;
        #endregion
    }
}
