/*
 * Holds the fretboard page's services, state, bindable properties and commands, and turns
 * navigation results back into that state. A first navigation runs InitializeFretboardPage, which
 * reads settings, fills in defaults, and loads the tuning, palettes, scale and chord highlight
 * before it builds the notes, markers and patterns. A later return checks the returned parameters
 * one key at a time and reruns only the steps that key affects. A change to the tuning or to the
 * number of frets goes through RebuildFretboard, and many other paths end in UpdateMarkers.
 * Persisted choices are read from ISettingsService, and several results are written back to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using MenuItem = GuitarFretboard.Models.MenuItem;

namespace GuitarFretboard.ViewModels
{
    /// <summary>
    /// Constructor, state, bindable surface, commands and navigation results of the fretboard page.
    /// The behaviour lives in the other FretboardPageViewModel parts.
    /// </summary>
    internal partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
    {
        #region Fields

        /// <summary>
        /// Shown in place of a scale name when the selection is a set of intervals with no stored
        /// scale, that is, when SelectedScaleId is 0.
        /// </summary>
        private const string SelectScaleHint = "Select scale";
        private const string NoSelectablePatternsMessage = "There are no patterns that can be selected in this key. Open the patterns menu to add or select a pattern";
        private const string OnlyOneAvailablePatternMessage = "There is only one pattern available to select in this key";

        /// <summary>
        /// Injected once by the constructor and read-only afterwards; _settingsService is where
        /// this view model reads and stores the user's persisted choices.
        /// </summary>
        private readonly ISettingsService _settingsService;
        private readonly IScaleService _scaleService;
        private readonly ITuningService _tuningService;
        private readonly IFretboardService _fretboardService;
        private readonly IScalePaletteService _scalePaletteService;
        private readonly IFretboardPaletteService _fretboardPaletteService;
        private readonly IFretboardPatternService _fretboardPatternService;
        private readonly IDialogsService _dialogsService;
        private readonly IPurchaseService _purchaseService;
        private readonly IMetronomeService _metronomeService;
        private readonly INotePlayerService _notePlayerService;
        private readonly INoteTrackPlayerService _noteTrackPlayerService;
        private readonly IHapticFeedbackService _hapticFeedbackService;
        private readonly IEmailService _emailService;
        private readonly IRateService _rateService;
        private readonly IGalleryService _galleryService;

        /// <summary>
        /// Current tuning: InitializeFretboard builds the strings from it, its instrument is loaded
        /// into the note player, and SaveZoom uses its string count as the zoom key. It is replaced
        /// when the tuning page returns one.
        /// </summary>
        private Tuning _tuning;
        /// <summary>
        /// Stays null while the selection is plain intervals; only SetScale assigns it.
        /// </summary>
        private ScaleInfo _selectedScale;
        /// <summary>
        /// Starts as an empty list, so code that runs before a scale or intervals are loaded sees
        /// no intervals instead of null. SetScale and the no-scale start path replace it.
        /// </summary>
        private List<IntervalOffset> _selectedIntervals = new();
        /// <summary>
        /// Indexed [string][fret], as ExecuteSwipeCommand reads it. It is built by
        /// InitializeFretboard and then given intervals relative to the key, and both steps are
        /// repeated together in RebuildFretboard.
        /// </summary>
        private List<List<FretboardNoteWithInterval>> _fretboardNotes;
        /// <summary>
        /// Colours used for the scale's markers; when the palette page returns a new one, only the
        /// markers are redrawn and the board is kept.
        /// </summary>
        private ScalePalette _selectedScalePalette;
        /// <summary>
        /// Backing field of FretboardPalette; RebuildFretboard applies it again to the newly built
        /// strings, bars and overlays.
        /// </summary>
        private FretboardPalette _fretboardPalette;
        private List<ScaleInfo> _favoriteScales;

        /// <summary>
        /// Chord highlight state, set by ApplyHighlightedChord and emptied by
        /// ClearHighlightedChord; RefreshNames applies the chord again when note or interval names
        /// change, so its name list follows the new naming.
        /// </summary>
        private ScaleInfo _highlightedChord;
        private IEnumerable<RelativeIntervals> _highlightedRelativeIntervals;
        private List<string> _highlightedChordIntervalsMap;
        private List<IntervalColors> _overriddenIntervalColors;

        /// <summary>
        /// Sources and rendered name lists for the interval and note labels, rebuilt by
        /// UpdateIntervalsAndNotesMap, which SetScale and RefreshNames call.
        /// </summary>
        private IEnumerable<IntervalWithEnharmonic> _intervalsForMap;
        private IEnumerable<NoteWithEnharmonic> _notesForMap;
        private List<string> _intervalsMap;
        private List<string> _notesMap;

        /// <summary>
        /// Patterns that can be switched to in the current key, each paired with an offset index.
        /// UpdateSelectedPatternIndicators and SavePattern look a pattern up here by its id.
        /// </summary>
        private List<PatternLocation> _selectablePatterns;
        /// <summary>
        /// Locations of the shown pattern, or null when no pattern is shown; on null,
        /// ExecuteSwipeCommand switches patterns instead of playing.
        /// </summary>
        private IEnumerable<FretboardLocation> _currentPattern;
        private int _minPatternFret;
        private int _maxPatternFret;
        private FretboardPattern _patternToAdd;
        private PatternItem _draggedPatternItem;
        /// <summary>
        /// Swipe caches, filled by ExecuteSwipeCommand only while they are null. Any code that
        /// changes _currentPattern must reset all three to null, or a later swipe replays the
        /// earlier pattern.
        /// </summary>
        private bool? _isCurrentPatternAChordCache;
        private List<NoteOffsetWithOctave> _swipeUpCurrentPatternNotesCache;
        private List<NoteOffsetWithOctave> _swipeDownCurrentPatternNotesCache;

        /// <summary>
        /// Presentation values that mirror settings so the page can bind to them:
        /// InitializeFretboardPage copies all of them from _settingsService, and OnNavigatedTo
        /// updates single ones when the matching result key comes back.
        /// </summary>
        private int _numberOfFrets;
        private bool _isZoomEnabled;
        private double _zoom;
        private bool _isLefty;
        private bool _canDrawFretboard;
        private List<FretboardString> _fretboardStrings;
        private IEnumerable<Marker> _markers;
        private IEnumerable<FretboardLocationOverlay> _fretLocationOverlays;
        private IEnumerable<Bar> _bars;
        private IEnumerable<int> _oneDotFrets;
        private IEnumerable<int> _twoDotFrets;
        private InlaysType _inlaysType;
        private float _fretInlayRadius;
        private int _halfStringFret;
        private bool _isFretDistanceEven;
        private float _markerSizeScale;
        private bool _showFretboardFretNumbers;
        private NotesType _notesType;
        private IntervalsType _intervalsType;
        private NoteMarkerType _noteMarkerType;

        private string _selectedScaleName;
        private string _tuningName;
        private string _highlightedChordName;
        private bool _isHighlightedIntervals;
        private bool _showSwitchScaleButtons;
        private bool _canHavePatterns;
        /// <summary>
        /// Stays null until patterns have been loaded once, which is why several methods check it
        /// before they call CleanPattern or UpdateSelectablePatternList.
        /// </summary>
        private ObservableCollection<PatternMenuItem> _patternMenuItems;
        private bool _isPatternMenuOpen;
        private bool _isPatternMenuBusy;
        private bool _isPatternSelected;
        private bool _isAddingPattern;
        private bool _isFretboardPatternsRearranging;
        private bool _isFocusing;
        /// <summary>
        /// True when settings hold a focus selection; it is recomputed at start and on every
        /// rebuild.
        /// </summary>
        private bool _isFocused;
        private string _focusInstructionMessage;
        private FocusSelectionTool _focusSelectionTool;
        private bool _isEditingLocked;
        private bool _isGhostNotesVisible;
        /// <summary>
        /// Taken from the metronome service at start, and afterwards from the metronome popup's
        /// metronomeIsPlaying result.
        /// </summary>
        private bool _isMetronomeEnabled;
        private bool _isBarreIndicatorEnabled;
        private bool _isMutedStringIndicatorEnabled;
        private bool _isMenuOpen;
        private IEnumerable<MenuItem> _menuItems;
        private string _appVersion;

        #endregion Fields

        /// <summary>
        /// Only stores the dependencies, builds the menu items and version text, and creates the
        /// commands; no settings or data are loaded until OnNavigatedTo.
        /// </summary>
        public FretboardPageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService,
            IScaleService scaleService,
            ITuningService tuningService,
            IFretboardService fretboardService,
            IScalePaletteService scalePaletteService,
            IFretboardPaletteService fretboardPaletteService,
            IFretboardPatternService fretboardPatternService,
            IDialogsService dialogsService,
            IPurchaseService purchaseService,
            IMetronomeService metronomeService,
            INotePlayerService notePlayerService,
            INoteTrackPlayerService noteTrackPlayerService,
            IHapticFeedbackService hapticFeedbackService,
            IEmailService emailService,
            IRateService rateService,
            IGalleryService galleryService)
            : base(navigationService, telemetryService)
        {
            _settingsService = settingsService;
            _scaleService = scaleService;
            _tuningService = tuningService;
            _fretboardService = fretboardService;
            _scalePaletteService = scalePaletteService;
            _fretboardPaletteService = fretboardPaletteService;
            _fretboardPatternService = fretboardPatternService;
            _dialogsService = dialogsService;
            _purchaseService = purchaseService;
            _metronomeService = metronomeService;
            _notePlayerService = notePlayerService;
            _noteTrackPlayerService = noteTrackPlayerService;
            _hapticFeedbackService = hapticFeedbackService;
            _emailService = emailService;
            _rateService = rateService;
            _galleryService = galleryService;

            InitializeMenuItems();
            // ReportBug and RequestFeature put AppVersion into the email body.
            InitializeAppVersion();

            // prepare commands
            FretboardTapCommand = new LockAsyncCommand<FretboardLocation>(ExecuteFretboardTapCommand);
            // Handlers returning void are wrapped in LockCommand and Task-returning ones in
            // LockAsyncCommand or LockDelayAsyncCommand; the generic forms pass the bound command
            // parameter to the handler.
            FretboardLongPressCommand = new LockAsyncCommand<FretboardLocation>(ExecuteFretboardLongPressCommand);
            SelectKeyCommand = new LockDelayAsyncCommand(ExecuteSelectKeyCommand);
            ChangeNoteMarkerTypeCommand = new LockCommand<NoteMarkerType>(ExecuteChangeNoteMarkerTypeCommand);
            SelectScaleCommand = new LockDelayAsyncCommand(ExecuteSelectScaleCommand);
            NextScaleCommand = new LockAsyncCommand(ExecuteNextScaleCommand);
            PreviousScaleCommand = new LockAsyncCommand(ExecitePreviousScaleCommand);
            SelectHighlightedIntervalsCommand = new LockDelayAsyncCommand(ExecuteSelectHighlightedIntervalsCommand);
            OpenInformationPageCommand = new LockDelayAsyncCommand(ExecuteOpenInformationPageCommand);
            OpenEnharmonicsSettingsCommand = new LockDelayAsyncCommand(ExecuteOpenEnharmonicsSettingsCommand);
            ShowGhostNotesCommand = new LockCommand(ExecuteShowGhostNotesCommand);
            LockEditingCommand = new LockCommand(ExecuteLockEditingCommand);
            MetronomeCommand = new LockDelayAsyncCommand(ExecuteMetronomeCommand);
            SnapshotCommand = new LockDelayAsyncCommand(ExecuteSnapshotCommand);
            ScrollArrowCommand = new LockDelayAsyncCommand(ExecuteScrollArrowCommand);

            FocusCommand = new LockCommand(ExecuteFocusCommand);
            AcceptFocusCommand = new LockCommand(ExecuteAcceptFocusCommand);
            CancelFocusCommand = new LockCommand(ExecuteCancelFocusCommand);
            ClearFocusCommand = new LockCommand(ExecuteClearFocusCommand);
            ClearFocusSelectionCommand = new LockCommand(ExecuteClearFocusSelectionCommand);
            MoveFocusSelectionCommand = new LockCommand<int>(ExecuteMoveFocusSelectionCommand);
            ChangeFocusSelectionToolCommand = new LockCommand<FocusSelectionTool>(ExecuteChangeFocusSelectionToolCommand);
            LoadFocusSelectionCommand = new LockDelayAsyncCommand(ExecuteLoadFocusSelectionCommand);
            SaveFocusSelectionCommand = new LockDelayAsyncCommand(ExecuteSaveFocusSelectionCommand);

            PatternCommand = new LockAsyncCommand(ExecutePatternCommand);
            NextPatternCommand = new LockAsyncCommand(ExecuteNextPatternCommand);
            PreviousPatternCommand = new LockAsyncCommand(ExecutePreviousPatternCommand);
            // Both swipe directions share ExecuteSwipeCommand; the lambda supplies the direction,
            // true for up and false for down.
            SwipeUpCommand = new LockAsyncCommand(() => ExecuteSwipeCommand(true));
            SwipeDownCommand = new LockAsyncCommand(() => ExecuteSwipeCommand(false));
            OpenPatternMenuCommand = new LockCommand(ExecuteOpenPatternMenuCommand);
            ClosePatternMenuCommand = new LockCommand(ExecuteClosePatternMenuCommand);
            PatternMenuSettingsCommand = new LockDelayAsyncCommand(ExecutePatternMenuSettingsCommand);
            SelectPatternCommand = new LockAsyncCommand<PatternItem>(ExecuteSelectPatternCommand);
            UnselectPatternCommand = new LockCommand<PatternItem>(ExecuteUnselectPatternCommand);
            OpenPatternContextMenuCommand = new LockAsyncCommand<PatternItem>(ExecuteOpenPatternContextMenuCommand);
            AddPatternGroupCommand = new LockAsyncCommand<AddPatternGroupItem>(ExecuteAddPatternGroupCommand);
            AddPatternCommand = new LockAsyncCommand<AddPatternItem>(ExecuteAddPatternCommand);
            AcceptPatternCommand = new LockDelayAsyncCommand(ExecuteAcceptPatternCommand);
            CancelAddingPatternCommand = new LockCommand(ExecuteCancelAddingPatternCommand);
            ScopeGroupCommand = new LockCommand<PatternGroupHeader>(ExecuteScopeGroupCommand);
            OpenPatternGroupContextMenuCommand = new LockAsyncCommand<PatternGroupHeader>(ExecuteOpenPatternGroupContextMenuCommand);
            BarreIndicatorCommand = new LockCommand(ExecuteBarreIndicatorCommand);
            MutedStringIndicatorCommand = new LockCommand(ExecuteMutedStringIndicatorCommand);
            PatternDragStartingCommand = new LockCommand<PatternItem>(ExecutePatternDragStartingCommand);
            PatternDropCompletedCommand = new LockCommand<PatternItem>(ExecutePatternDropCompletedCommand);
            PatternDragLeaveCommand = new LockCommand<PatternItem>(ExecutePatternDragLeaveCommand);
            PatternDragOverCommand = new LockCommand<PatternItem>(ExecutePatternDragOverCommand);
            PatternDropCommand = new LockAsyncCommand<PatternItem>(ExecutePatternDropCommand);
            AddPatternDragLeaveCommand = new LockCommand<AddPatternItem>(ExecuteAddPatternDragLeaveCommand);
            AddPatternDragOverCommand = new LockCommand<AddPatternItem>(ExecuteAddPatternDragOverCommand);
            AddPatternDropCommand = new LockAsyncCommand<AddPatternItem>(ExecuteAddPatternDropCommand);

            MenuCommand = new LockCommand(ExecuteMenuCommand);
            MenuItemSelectedCommand = new LockDelayAsyncCommand<MenuItem>(ExecuteMenuItemSelectedCommand);
            UpgradeCommand = new LockDelayAsyncCommand(ExecuteUpgradeCommand);
        }

        #region Events

        /// <summary>
        /// Asks the page to scroll so that the frets from the first to the second argument are centred.
        /// </summary>
        public event Action<int, int> CenterFretsRangeRequested;

        /// <summary>
        /// Markers, overlays, strings and bars are changed in place, so the page must redraw the fretboard.
        /// </summary>
        public event Action FretboardRefreshRequested;

        /// <summary>
        /// Set by the page: draws the fretboard as a PNG for the given options.
        /// </summary>
        public Func<SnapshotOptions, byte[]> SnapshotRequested { get; set; }

        #endregion Events

        #region Commands

        /// <summary>
        /// Get-only and assigned once in the constructor, so bindings read each command once and no
        /// PropertyChanged is ever needed for them.
        /// </summary>
        public LockAsyncCommand<FretboardLocation> FretboardTapCommand { get; }
        public LockAsyncCommand<FretboardLocation> FretboardLongPressCommand { get; }
        public LockDelayAsyncCommand SelectKeyCommand { get; }
        public LockCommand<NoteMarkerType> ChangeNoteMarkerTypeCommand { get; }
        public LockDelayAsyncCommand SelectScaleCommand { get; }
        public LockAsyncCommand NextScaleCommand { get; }
        public LockAsyncCommand PreviousScaleCommand { get; }
        public LockDelayAsyncCommand SelectHighlightedIntervalsCommand { get; }
        public LockDelayAsyncCommand OpenInformationPageCommand { get; }
        public LockDelayAsyncCommand OpenEnharmonicsSettingsCommand { get; }
        public LockCommand ShowGhostNotesCommand { get; }
        public LockCommand LockEditingCommand { get; }
        public LockDelayAsyncCommand MetronomeCommand { get; }
        public LockDelayAsyncCommand SnapshotCommand { get; }
        public LockDelayAsyncCommand ScrollArrowCommand { get; }

        public LockCommand FocusCommand { get; }
        public LockCommand AcceptFocusCommand { get; }
        public LockCommand CancelFocusCommand { get; }
        public LockCommand ClearFocusCommand { get; }
        public LockCommand ClearFocusSelectionCommand { get; }
        public LockCommand<int> MoveFocusSelectionCommand { get; }
        public LockCommand<FocusSelectionTool> ChangeFocusSelectionToolCommand { get; }
        public LockDelayAsyncCommand LoadFocusSelectionCommand { get; }
        public LockDelayAsyncCommand SaveFocusSelectionCommand { get; }

        public LockAsyncCommand PatternCommand { get; }
        public LockAsyncCommand NextPatternCommand { get; }
        public LockAsyncCommand PreviousPatternCommand { get; }
        public LockAsyncCommand SwipeUpCommand { get; }
        public LockAsyncCommand SwipeDownCommand { get; }
        public LockCommand OpenPatternMenuCommand { get; }
        public LockCommand ClosePatternMenuCommand { get; }
        public LockDelayAsyncCommand PatternMenuSettingsCommand { get; }
        public LockAsyncCommand<PatternItem> SelectPatternCommand { get; }
        public LockCommand<PatternItem> UnselectPatternCommand { get; }
        public LockAsyncCommand<PatternItem> OpenPatternContextMenuCommand { get; }
        public LockAsyncCommand<AddPatternGroupItem> AddPatternGroupCommand { get; }
        public LockAsyncCommand<AddPatternItem> AddPatternCommand { get; }
        public LockDelayAsyncCommand AcceptPatternCommand { get; }
        public LockCommand CancelAddingPatternCommand { get; }
        public LockCommand<PatternGroupHeader> ScopeGroupCommand { get; }
        public LockAsyncCommand<PatternGroupHeader> OpenPatternGroupContextMenuCommand { get; }
        public LockCommand BarreIndicatorCommand { get; }
        public LockCommand MutedStringIndicatorCommand { get; }
        public LockCommand<PatternItem> PatternDragStartingCommand { get; }
        public LockCommand<PatternItem> PatternDropCompletedCommand { get; }
        public LockCommand<PatternItem> PatternDragLeaveCommand { get; }
        public LockCommand<PatternItem> PatternDragOverCommand { get; }
        public LockAsyncCommand<PatternItem> PatternDropCommand { get; }
        public LockCommand<AddPatternItem> AddPatternDragLeaveCommand { get; }
        public LockCommand<AddPatternItem> AddPatternDragOverCommand { get; }
        public LockAsyncCommand<AddPatternItem> AddPatternDropCommand { get; }

        public LockCommand MenuCommand { get; }
        public LockDelayAsyncCommand<MenuItem> MenuItemSelectedCommand { get; }
        public LockDelayAsyncCommand UpgradeCommand { get; }

        #endregion Commands

        #region Presentation properties

        public override string ScreenName => "Fretboard";

        /// <summary>
        /// Like most properties below, NumberOfFrets stores through SetProperty, so assigning an
        /// equal value raises no PropertyChanged and the binding does not update.
        /// </summary>
        public int NumberOfFrets
        {
            get => _numberOfFrets;
            set => SetProperty(ref _numberOfFrets, value);
        }

        public bool IsZoomEnabled
        {
            get => _isZoomEnabled;
            set => SetProperty(ref _isZoomEnabled, value);
        }

        public double Zoom
        {
            get => _zoom;
            set => SetProperty(ref _zoom, value);
        }

        public bool IsLefty
        {
            get => _isLefty;
            set => SetProperty(ref _isLefty, value);
        }

        public bool CanDrawFretboard
        {
            get => _canDrawFretboard;
            set => SetProperty(ref _canDrawFretboard, value);
        }

        public List<FretboardString> FretboardStrings
        {
            get => _fretboardStrings;
            set => SetProperty(ref _fretboardStrings, value);
        }

        public IEnumerable<Marker> Markers
        {
            get => _markers;
            set => SetProperty(ref _markers, value);
        }

        public IEnumerable<FretboardLocationOverlay> FretLocationOverlays
        {
            get => _fretLocationOverlays;
            set => SetProperty(ref _fretLocationOverlays, value);
        }

        public IEnumerable<Bar> Bars
        {
            get => _bars;
            set => SetProperty(ref _bars, value);
        }

        public IEnumerable<int> OneDotFrets
        {
            get => _oneDotFrets;
            set => SetProperty(ref _oneDotFrets, value);
        }

        public IEnumerable<int> TwoDotFrets
        {
            get => _twoDotFrets;
            set => SetProperty(ref _twoDotFrets, value);
        }

        public FretboardPalette FretboardPalette
        {
            get => _fretboardPalette;
            set => SetProperty(ref _fretboardPalette, value);
        }

        public InlaysType InlaysType
        {
            get => _inlaysType;
            set => SetProperty(ref _inlaysType, value);
        }

        public float FretInlayRadius
        {
            get => _fretInlayRadius;
            set => SetProperty(ref _fretInlayRadius, value);
        }

        public int HalfStringFret
        {
            get => _halfStringFret;
            set => SetProperty(ref _halfStringFret, value);
        }

        public bool IsFretDistanceEven
        {
            get => _isFretDistanceEven;
            set => SetProperty(ref _isFretDistanceEven, value);
        }

        public float MarkerSizeScale
        {
            get => _markerSizeScale;
            set => SetProperty(ref _markerSizeScale, value);
        }

        public bool ShowFretboardFretNumbers
        {
            get => _showFretboardFretNumbers;
            set => SetProperty(ref _showFretboardFretNumbers, value);
        }

        /// <summary>
        /// SelectedRootNoteName is computed from NotesType, so a real change also notifies that
        /// name; assigning the same value raises neither notification.
        /// </summary>
        public NotesType NotesType
        {
            get => _notesType;
            set
            {
                if (SetProperty(ref _notesType, value))
                    RaisePropertyChanged(nameof(SelectedRootNoteName));
            }
        }

        public IntervalsType IntervalsType
        {
            get => _intervalsType;
            set => SetProperty(ref _intervalsType, value);
        }

        public NoteMarkerType NoteMarkerType
        {
            get => _noteMarkerType;
            set => SetProperty(ref _noteMarkerType, value);
        }

        /// <summary>
        /// Not stored: it is read from the key in settings on every get, so a key or naming change
        /// must raise PropertyChanged for this name explicitly, as RefreshNames does.
        /// </summary>
        public string SelectedRootNoteName => NotesType.GetNameForNote(_settingsService.Key);

        public string SelectedScaleName
        {
            get => _selectedScaleName;
            set => SetProperty(ref _selectedScaleName, value);
        }

        public string TuningName
        {
            get => _tuningName;
            set => SetProperty(ref _tuningName, value);
        }

        public string HighlightedChordName
        {
            get => _highlightedChordName;
            set => SetProperty(ref _highlightedChordName, value);
        }

        public bool IsHighlightedIntervals
        {
            get => _isHighlightedIntervals;
            set => SetProperty(ref _isHighlightedIntervals, value);
        }

        public bool ShowSwitchScaleButtons
        {
            get => _showSwitchScaleButtons;
            set => SetProperty(ref _showSwitchScaleButtons, value);
        }

        public bool CanHavePatterns
        {
            get => _canHavePatterns;
            set => SetProperty(ref _canHavePatterns, value);
        }

        public ObservableCollection<PatternMenuItem> PatternMenuItems
        {
            get => _patternMenuItems;
            set => SetProperty(ref _patternMenuItems, value);
        }

        public bool IsPatternMenuOpen
        {
            get => _isPatternMenuOpen;
            set => SetProperty(ref _isPatternMenuOpen, value);
        }

        public bool IsPatternMenuBusy
        {
            get => _isPatternMenuBusy;
            set => SetProperty(ref _isPatternMenuBusy, value);
        }

        public bool IsPatternSelected
        {
            get => _isPatternSelected;
            set => SetProperty(ref _isPatternSelected, value);
        }

        public bool IsAddingPattern
        {
            get => _isAddingPattern;
            set => SetProperty(ref _isAddingPattern, value);
        }

        public bool IsFretboardPatternsRearranging
        {
            get => _isFretboardPatternsRearranging;
            set => SetProperty(ref _isFretboardPatternsRearranging, value);
        }

        public bool IsFocusing
        {
            get => _isFocusing;
            set => SetProperty(ref _isFocusing, value);
        }

        public bool IsFocused
        {
            get => _isFocused;
            set => SetProperty(ref _isFocused, value);
        }

        public string FocusInstructionMessage
        {
            get => _focusInstructionMessage;
            set => SetProperty(ref _focusInstructionMessage, value);
        }

        /// <summary>
        /// The result of SetProperty is ignored here, so the three tool flags are notified on every
        /// assignment, even when the tool did not change.
        /// </summary>
        public FocusSelectionTool FocusSelectionTool
        {
            get => _focusSelectionTool;
            set
            {
                SetProperty(ref _focusSelectionTool, value);
                RaisePropertyChanged(nameof(IsFocusSelectionNoteTool));
                RaisePropertyChanged(nameof(IsFocusSelectionFretTool));
                RaisePropertyChanged(nameof(IsFocusSelectionStringTool));
            }
        }

        /// <summary>
        /// Computed from FocusSelectionTool and notified only by its setter.
        /// </summary>
        public bool IsFocusSelectionNoteTool => FocusSelectionTool == FocusSelectionTool.Note;
        public bool IsFocusSelectionFretTool => FocusSelectionTool == FocusSelectionTool.Fret;
        public bool IsFocusSelectionStringTool => FocusSelectionTool == FocusSelectionTool.String;

        public bool IsEditingLocked
        {
            get => _isEditingLocked;
            set => SetProperty(ref _isEditingLocked, value);
        }

        public bool IsGhostNotesVisible
        {
            get => _isGhostNotesVisible;
            set => SetProperty(ref _isGhostNotesVisible, value);
        }

        public bool IsMetronomeEnabled
        {
            get => _isMetronomeEnabled;
            set => SetProperty(ref _isMetronomeEnabled, value);
        }

        public bool IsBarreIndicatorEnabled
        {
            get => _isBarreIndicatorEnabled;
            set => SetProperty(ref _isBarreIndicatorEnabled, value);
        }

        public bool IsMutedStringIndicatorEnabled
        {
            get => _isMutedStringIndicatorEnabled;
            set => SetProperty(ref _isMutedStringIndicatorEnabled, value);
        }

        public bool IsMenuOpen
        {
            get => _isMenuOpen;
            set => SetProperty(ref _isMenuOpen, value);
        }

        public IEnumerable<MenuItem> MenuItems
        {
            get => _menuItems;
            set => SetProperty(ref _menuItems, value);
        }

        public string AppVersion
        {
            get => _appVersion;
            set => SetProperty(ref _appVersion, value);
        }

        /// <summary>
        /// Read from the purchase service on every get. It has no backing field, so a purchase
        /// reaches bindings only through an explicit RaisePropertyChanged for IsPro.
        /// </summary>
        public bool IsPro => _purchaseService.IsPro;

        #endregion Presentation properties

        #region Overrides

        /// <summary>
        /// IsBusy stays set until OnNavigatedTo has built the fretboard.
        /// </summary>
        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            IsBusy = true;
        }

        /// <summary>
        /// async void is needed because it overrides a void method, so nothing awaits this method
        /// and an exception from an awaited step does not go back to the caller. On a return, each
        /// result key is checked in the order written, and several keys can be applied in a single
        /// visit.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.NavigationMode == NavigationMode.New)
            {
                // A first navigation builds the whole page and returns without treating its
                // parameters as results.
                await InitializeFretboardPage();
                return;
            }

            // settings page
            if (parameters.TryGetValue("isLefty", out bool isLefty))
                IsLefty = isLefty;
            // isLefty and isZoomEnabled carry the new value itself. Most keys below are bare flags
            // whose bool is discarded, and the new value is read back from _settingsService
            // instead.
            if (parameters.TryGetValue("isZoomEnabled", out bool isZoomEnabled))
                IsZoomEnabled = isZoomEnabled;
            if (parameters.TryGetValue("markerSizeScaleChanged", out bool _))
                MarkerSizeScale = _settingsService.MarkerSizeScale;
            if (parameters.TryGetValue("showFretboardFretNumbersChanged", out bool _))
                ShowFretboardFretNumbers = _settingsService.ShowFretboardFretNumbers;
            if (parameters.TryGetValue("isFretDistanceEvenChanged", out bool _))
                IsFretDistanceEven = _settingsService.IsFretsDistanceEven;
            if (parameters.TryGetValue("halfStringFretChanged", out bool _))
                HalfStringFret = _settingsService.HalfStringFret;
            if (parameters.TryGetValue("zoomChanged", out bool _))
                ApplyZoom();
            if (parameters.TryGetValue("fretboardDotsChanged", out bool _))
            {
                OneDotFrets = _settingsService.OneDotFrets;
                TwoDotFrets = _settingsService.TwoDotFrets;
            }
            if (parameters.TryGetValue("isAllStringsSameGaugesChanged", out bool _))
            {
                // The strings list keeps its reference, so SetProperty would not notice the gauge
                // change; RefreshFretboard makes the page redraw.
                UpdateFretboardStringsGauges(FretboardStrings);
                RefreshFretboard();
            }
            if (parameters.TryGetValue("noteMarkerCircle", out bool _))
                UpdateMarkers();
            // A new fret count changes every string's row of notes, so the whole board and its
            // patterns are rebuilt, not just the property.
            if (parameters.TryGetValue("numberOfFretsChanged", out bool _))
            {
                NumberOfFrets = _settingsService.NumberOfFrets;
                await RebuildFretboard();
            }
            if (parameters.TryGetValue("notesTypeChanged", out bool _))
            {
                NotesType = _settingsService.NotesType;
                // Entries that are PatternItem are renamed for the new NotesType; entries of other
                // types fail the as-cast and are skipped, and a null menu skips the whole step.
                PatternMenuItems?.ForEach(x => (x as PatternItem)?.UpdateName(NotesType));
                RefreshNames();
            }
            if (parameters.TryGetValue("intervalsTypeChanged", out bool _))
            {
                // RefreshNames then rebuilds the maps, the chord highlight and the markers with
                // the new interval naming.
                IntervalsType = _settingsService.IntervalsType;
                RefreshNames();
            }

            // enharmonics settings popup
            if (parameters.TryGetValue("isCorrectIntervalsEnharmonicsChanged", out bool _)
                || parameters.TryGetValue("isCorrectNotesEnharmonicsChanged", out bool _))
                RefreshNames();

            // tuning page
            if (parameters.TryGetValue("tuning", out Tuning tuning))
            {
                // The note player is reloaded with the new tuning's instrument, and then the board
                // is rebuilt for its strings.
                _tuning = tuning;
                TuningName = tuning.Name;
                _notePlayerService.Load(tuning.Instrument);
                await RebuildFretboard();
            }

            // palette pages
            if (parameters.TryGetValue("scalePalette", out ScalePalette scalePalette))
            {
                // For a new scale palette only the markers are redrawn; strings, bars and overlays
                // keep their colours.
                _selectedScalePalette = scalePalette;
                UpdateMarkers();
            }
            if (parameters.TryGetValue("fretboardPalette", out FretboardPalette fretboardPalette))
            {
                // ApplyFretboardPalette recolours the existing strings, bars and overlays in
                // place, and UpdateMarkers then redraws the markers.
                ApplyFretboardPalette(fretboardPalette);
                UpdateMarkers();
            }
            if (parameters.TryGetValue("inlaysTypeChanged", out bool _))
                InlaysType = _settingsService.InlaysType;
            if (parameters.TryGetValue("fretInlayRadiusChanged", out bool _))
                FretInlayRadius = _settingsService.FretInlayRadius;

            // scale page and information page
            if (parameters.TryGetValue("clearHighlightedChord", out bool _))
            {
                ClearHighlightedChord();
                UpdateMarkers();
            }
            // "highlightChord" is sent with null when the highlighted chord was changed or removed.
            if (parameters.ContainsKey("highlightChord"))
            {
                // If the key is present but its value does not come back as a
                // ScaleStartingOnParentInterval, as with null, the highlight is cleared; if the
                // key is absent, this block is skipped and the highlight stays.
                if (parameters.TryGetValue("highlightChord", out ScaleStartingOnParentInterval highlightChord))
                    ApplyHighlightedChord(highlightChord.ParentInterval, highlightChord.Scale);
                else
                    ClearHighlightedChord();
                UpdateMarkers();
            }
            if (parameters.TryGetValue("note", out NoteWithEnharmonic note))
            {
                // SelectKey is awaited first, so the markers are rebuilt for the new key.
                await SelectKey(note);
                UpdateMarkers();
            }
            if (parameters.TryGetValue("scale", out ScaleInfo scale))
            {
                // The stored pattern selection is dropped and any shown pattern removed before the
                // new scale is applied, so LoadPatterns starts for this scale with nothing
                // selected.
                _settingsService.CleanSelectedPatternIds();
                if (PatternMenuItems != null)
                    CleanPattern();
                _settingsService.SelectedScaleId = scale.Id;
                SetScale(scale);
                UpdateMarkers();
                await LoadPatterns();
            }
            // The favourite scales changed, so the scale switch buttons are built again from them.
            if (parameters.TryGetValue("refreshFavoriteScales", out bool _))
                await InitializeScaleSwitchButtons();
            // Same key as ConstantsService.ParamRefreshFretboard; only the markers are rebuilt.
            if (parameters.TryGetValue("refreshFretboard", out bool _))
                UpdateMarkers();

            // highlighted intervals popup
            if (parameters.TryGetValue("highlightedIntervals", out List<IntervalOffset> highlightedIntervals)
                && parameters.TryGetValue("highlightColor", out Color highlightColor))
            {
                // Reached only when both the interval list and the colour came back; either one
                // alone is ignored.
                _settingsService.HighlightedIntervals = highlightedIntervals;
                _settingsService.HighlightedIntervalsColor = highlightColor;
                SetIsHighlightedIntervals();
                UpdateMarkers();
            }
            if (parameters.TryGetValue("overrideNoteColorSettingsChanged", out bool _))
            {
                // Override colour settings changed, so colours are recomputed for the current
                // intervals before the highlight flag and markers are rebuilt.
                SetOverriddenIntervalsColors(_selectedIntervals);
                SetIsHighlightedIntervals();
                UpdateMarkers();
            }

            // focus selection popup
            if (parameters.TryGetValue("focusSelection", out IEnumerable<FretboardLocation> focusSelection))
            {
                // A focus selection saved under another key is moved from focusSelectionKey to the
                // current key, for example from a selection saved in A to one used in C. A
                // selection with no stored key, or with the same key, is applied as it was saved.
                var key = _settingsService.Key.ToOffset();
                if (parameters.TryGetValue("focusSelectionKey", out NoteOffset focusSelectionKey) && focusSelectionKey != key)
                    focusSelection = MoveLocationsToNewRoot(focusSelectionKey, key, focusSelection);
                ApplyFretboardLocationOverlaysVisibilty(focusSelection);
                RefreshFretboard();
            }

            // pattern popups
            if (parameters.TryGetValue("patternToAddOrUpdate", out FretboardPattern pattern))
                await SavePattern(pattern);
            // The switchable pattern list is rebuilt from the existing menu; before the first load
            // there is no menu and nothing to rebuild.
            if (parameters.TryGetValue("isLocationBaseOrderWhilePatternSwitchChanged", out bool _) && PatternMenuItems != null)
                UpdateSelectablePatternList(PatternMenuItems);
            if (parameters.TryGetValue("isMutedStringIndicatorEnabledChanged", out bool _)
                || parameters.TryGetValue("isBarreIndicatorEnabledChanged", out bool _))
            {
                // The indicator flags belong to the selected pattern;
                // UpdateSelectedPatternIndicators applies them again unless no pattern is selected
                // or a pattern is being added.
                UpdateSelectedPatternIndicators();
                UpdateMarkers();
            }
            if (parameters.TryGetValue("showPatternOutsideNotesChanged", out bool _)
                || parameters.TryGetValue("showPatternOutsideOverlaidChordBadgesChanged", out bool _)
                || parameters.TryGetValue("outsidePatternMarkerBlendWithFretboardColorChanged", out bool _))
                UpdateMarkers();
            // The group order changed, so the patterns are initialised again instead of only
            // re-sorted.
            if (parameters.TryGetValue("isCustomPatternGroupOnTopChanged", out bool _))
                await InitializePatterns();

            // metronome popup
            if (parameters.TryGetValue("metronomeIsPlaying", out bool metronomeIsPlaying))
                IsMetronomeEnabled = metronomeIsPlaying;
        }

        #endregion Overrides

        /// <summary>
        /// Loads the stored tuning, palettes, scale or intervals, chord highlight, focus and patterns,
        /// and builds the fretboard from them.
        /// </summary>
        private async Task InitializeFretboardPage()
        {
            // Plain presentation values are set from settings first, before any await, so bindings
            // get their values before the slower loading below.
            NotesType = _settingsService.NotesType;
            IntervalsType = _settingsService.IntervalsType;
            NoteMarkerType = _settingsService.NoteMarkerType;
            NumberOfFrets = _settingsService.NumberOfFrets;
            IsLefty = _settingsService.IsLefty;
            IsZoomEnabled = _settingsService.IsZoomEnabled;
            MarkerSizeScale = _settingsService.MarkerSizeScale;
            ShowFretboardFretNumbers = _settingsService.ShowFretboardFretNumbers;
            InlaysType = _settingsService.InlaysType;
            FretInlayRadius = _settingsService.FretInlayRadius;
            IsFretDistanceEven = _settingsService.IsFretsDistanceEven;
            HalfStringFret = _settingsService.HalfStringFret;
            OneDotFrets = _settingsService.OneDotFrets;
            TwoDotFrets = _settingsService.TwoDotFrets;
            IsEditingLocked = _settingsService.IsEditingLocked;
            IsGhostNotesVisible = _settingsService.IsGhostNotesVisible;
            IsMetronomeEnabled = _metronomeService.IsPlaying;
            FocusSelectionTool = _settingsService.FocusSelectionTool;
            // For example, the Fret tool gives the frets text, String gives the strings text, and
            // any other tool value, including Note, gives the notes text.
            FocusInstructionMessage = FocusSelectionTool == FocusSelectionTool.Fret ? "Select frets you want to focus on" : FocusSelectionTool == FocusSelectionTool.String ? "Select strings you want to focus on" : "Select notes you want to focus on";
            // ExecuteAcceptFocusCommand stores either null or a non-empty list.
            IsFocused = _settingsService.FocusedFretLocations != null;

            // Must run before the Get calls below, so on a new database the tuning, scale and
            // palette ids read there are no longer 0.
            await SelectDefaultsIfNeeded();

            // _tuning is needed by InitializeFretboard below and by SaveZoom later, so it is
            // loaded before the board is built.
            _tuning = await _tuningService.GetTuning(_settingsService.SelectedTuningId);
            TuningName = _tuning.Name;
            _notePlayerService.Load(_tuning.Instrument);
            ApplyZoom();
            // ApplyFretboardPalette below walks FretboardStrings, Bars and FretLocationOverlays,
            // so the board is built before any palette is applied.
            InitializeFretboard(NumberOfFrets, _tuning);
            // Intervals are assigned to the new notes relative to the stored key; RebuildFretboard
            // repeats this step every time it rebuilds the notes.
            _fretboardService.ApplyInvervals<FretboardNoteWithInterval>(_fretboardNotes, _settingsService.Key.ToOffset());

            _selectedScalePalette = await _scalePaletteService.GetScalePalette(_settingsService.SelectedScalePaletteId);
            ApplyFretboardPalette(await _fretboardPaletteService.GetFretboardPalette(_settingsService.SelectedFretboardPaletteId));

            if (_settingsService.SelectedScaleId != 0)
            {
                SetScale(await _scaleService.GetScale(_settingsService.SelectedScaleId));
            }
            else
            {
                SelectedScaleName = SelectScaleHint;
                // ToList makes a separate list, so later changes to _selectedIntervals do not
                // alter the list object the settings returned.
                _selectedIntervals = _settingsService.SelectedIntervals.ToList();
                UpdateIntervalsAndNotesMap();
                SetOverriddenIntervalsColors(_selectedIntervals);
                SetIsHighlightedIntervals();
            }

            if (_settingsService.HighlightedChordId != 0)
            {
                // If a stored chord id no longer loads (null), it is skipped: no highlight is
                // shown, and the stored id is left unchanged.
                var chord = await _scaleService.GetScale(_settingsService.HighlightedChordId);
                if (chord != null)
                    ApplyHighlightedChord(_settingsService.HighlightedChordStatingParentInterval, chord);
            }

            await InitializeScaleSwitchButtons();

            // Set only after the tuning, palettes and scale are loaded, so the page does not draw
            // the board before they are in place.
            CanDrawFretboard = true;
            UpdateMarkers();

            // Patterns load last, and IsBusy is cleared only after they finish.
            await InitializePatterns();

            IsBusy = false;
        }

        /// <summary>
        /// A new database (first start, or after a reset) has nothing selected: the standard tuning,
        /// the major scale and the first system palettes are selected. A scale id of 0 with stored
        /// intervals is a user's own interval selection and is kept.
        /// </summary>
        private async Task SelectDefaultsIfNeeded()
        {
            // Each BySystemName result is dereferenced directly, so rows with these system names
            // must exist; "E STANDARD" and "IONIAN" are seeded by SeedDataService.
            if (_settingsService.SelectedTuningId == 0)
                _settingsService.SelectedTuningId = (await _tuningService.GetTuningBySystemName("E STANDARD")).Id;
            // Only null counts as nothing selected: an empty interval list with scale id 0 is kept
            // as the user's selection.
            if (_settingsService.SelectedScaleId == 0 && _settingsService.SelectedIntervals == null)
                _settingsService.SelectedScaleId = (await _scaleService.GetScaleBySystemName("IONIAN")).Id;
            if (_settingsService.SelectedScalePaletteId == 0)
                _settingsService.SelectedScalePaletteId = (await _scalePaletteService.GetScalePaletteBySystemName("RAINBOW")).Id;
            if (_settingsService.SelectedFretboardPaletteId == 0)
                _settingsService.SelectedFretboardPaletteId = (await _fretboardPaletteService.GetFretboardPaletteBySystemName("DARK WOOD")).Id;
        }

        /// <summary>
        /// The tuning or the number of frets changed: notes, markers, overlays, strings and bars are
        /// rebuilt, and the patterns are loaded again because their locations depend on both.
        /// </summary>
        private async Task RebuildFretboard()
        {
            ApplyZoom();
            // The tuning and settings pages clear the stored focus when they change the fretboard.
            IsFocused = _settingsService.FocusedFretLocations != null;
            // A shown pattern is removed before the notes are replaced, because its locations
            // refer to the old board.
            if (PatternMenuItems != null)
                CleanPattern();
            InitializeFretboard(NumberOfFrets, _tuning);
            // The newly built notes are given their intervals for the key again, the same step
            // InitializeFretboardPage takes after building.
            _fretboardService.ApplyInvervals<FretboardNoteWithInterval>(_fretboardNotes, _settingsService.Key.ToOffset());
            // The rebuilt strings, bars and overlays get their colours from the current palette
            // again.
            ApplyFretboardPalette(_fretboardPalette);
            UpdateMarkers();
            await LoadPatterns();
        }

        /// <summary>
        /// Stores the palette for binding and copies its colours onto the existing strings,
        /// muted-string crosses, bars and overlays. Because these objects are changed in place,
        /// every caller follows it with UpdateMarkers. Its members are read directly, so the
        /// palette must not be null.
        /// </summary>
        private void ApplyFretboardPalette(FretboardPalette fretboardPalette)
        {
            FretboardPalette = fretboardPalette;

            UpdateFretboardStringsColors(FretboardStrings, fretboardPalette.StringColors);
            FretboardStrings.ForEach(x => x.MutedCrossColor = fretboardPalette.MutedStringIndicatorColor);
            Bars.ForEach(x => x.Color = fretboardPalette.BarColor);
            FretLocationOverlays.ForEach(x => x.Color = fretboardPalette.FretMarkerColor);
        }

        /// <summary>
        /// Keeps the scale, its name, the intervals and settings in step: the scale's offsets
        /// become the selected intervals, are written to settings, and the maps, overridden colours
        /// and highlight flag are recomputed from them. SelectedScaleId is not written here;
        /// callers that change the scale store it themselves.
        /// </summary>
        private void SetScale(ScaleInfo scale)
        {
            _selectedScale = scale;
            SelectedScaleName = scale.Name;
            _selectedIntervals = scale.IntervalOffsets.ToList();
            _settingsService.SelectedIntervals = _selectedIntervals;
            UpdateIntervalsAndNotesMap();
            SetOverriddenIntervalsColors(_selectedIntervals);
            SetIsHighlightedIntervals();
        }

        /// <summary>
        /// Note and interval names changed: maps, chord name and marker texts are rebuilt.
        /// </summary>
        private void RefreshNames()
        {
            RaisePropertyChanged(nameof(SelectedRootNoteName));
            UpdateIntervalsAndNotesMap();
            if (_highlightedChord != null)
                ApplyHighlightedChord(_settingsService.HighlightedChordStatingParentInterval, _highlightedChord);
            UpdateMarkers();
        }

        /// <summary>
        /// Applies the selected pattern's barre and muted-string flags to the shown locations. Id 0
        /// means no pattern is selected, and nothing is changed while a pattern is being added.
        /// </summary>
        private void UpdateSelectedPatternIndicators()
        {
            if (_settingsService.SelectedFretboardPatternId == 0 || IsAddingPattern)
                return;

            // Precondition: a selected pattern id is present in _selectablePatterns, because First
            // needs a match.
            var selectedPattern = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId).PatternItem.Pattern;
            UpdateBarre(_currentPattern, selectedPattern.IsBarreIndicatorEnabled);
            UpdateMutedStrings(_currentPattern, selectedPattern.IsMutedStringIndicatorEnabled);
        }

        /// <summary>
        /// The pattern comes back from AddOrEditFretboardPatternPopup: it is stored, the editor is
        /// closed, and the reloaded pattern is shown on the fretboard.
        /// </summary>
        private async Task SavePattern(FretboardPattern pattern)
        {
            // An id of 0 marks a new pattern, which is added; any other id updates the stored
            // pattern. Telemetry records which of the two happened.
            if (pattern.Id == 0)
            {
                await _fretboardPatternService.AddPattern(pattern);
                _telemetryService.TrackAction("PatternAdded");
            }
            else
            {
                await _fretboardPatternService.UpdatePattern(pattern);
                _telemetryService.TrackAction("PatternEdited");
            }

            // The editor's overlays are hidden and adding mode ends before the patterns are
            // reloaded, so LoadPatterns runs with no pattern shown.
            ApplyFretboardLocationOverlaysVisibility(false);
            IsAddingPattern = false;
            CleanPattern();

            await LoadPatterns();

            // After reloading, the saved pattern is shown at offset index 0. If it is not
            // selectable in this key, or no list was loaded, the board stays without a pattern.
            var patternLocation = _selectablePatterns?.FirstOrDefault(x => x.PatternItem.Pattern.Id == pattern.Id && x.OffsetIndex == 0);
            if (patternLocation != null)
                SetFretboardPattern(patternLocation);

            UpdateMarkers();
        }

        public void SaveZoom()
        {
            // Zoom is stored per number of strings.
            _settingsService.SetZoomForNumberOfStrings(_tuning.StringNotes.Count(), Zoom);
        }

        private async Task ExecuteSelectKeyCommand()
        {
            // SelectNotePopup returns the key as "note", which OnNavigatedTo applies.
            await _navigationService.NavigateAsync("SelectNotePopup");
        }

        /// <summary>
        /// Also written to settings so that the next start restores it, and the markers are rebuilt
        /// in the new style.
        /// </summary>
        private void ExecuteChangeNoteMarkerTypeCommand(NoteMarkerType noteMarkerType)
        {
            NoteMarkerType = noteMarkerType;
            _settingsService.NoteMarkerType = noteMarkerType;
            UpdateMarkers();
            _telemetryService.TrackProperty("NoteMarkerType", noteMarkerType.ToString());
        }

        private async Task ExecuteSnapshotCommand()
        {
            // The popup completes this source; awaiting its task keeps the command running until
            // the popup is closed.
            var taskCompletionSource = new TaskCompletionSource<SnapshotOptions>();

            await _navigationService.NavigateAsync("SnapshotPopup", new NavigationParameters
            {
                { "taskCompletionSource", taskCompletionSource },
                { "title", $"{SelectedRootNoteName} {SelectedScaleName}" },
            });

            // null when the popup was closed without saving
            var snapshotOptions = await taskCompletionSource.Task;
            // SnapshotRequested is set by the page; without it there is nothing to draw, so the
            // command ends without a message.
            if (snapshotOptions == null || SnapshotRequested == null)
                return;

            _telemetryService.TrackProperty("SnapshotArea", snapshotOptions.Type.ToString());

            try
            {
                var image = SnapshotRequested(snapshotOptions);
                // The file name uses local time in yyyyMMdd_HHmmss form with a 24-hour clock, so
                // names sort by time.
                await _galleryService.SaveImage(image, $"Fretboard_{DateTime.Now:yyyyMMdd_HHmmss}.png");
                await _dialogsService.ShowMessage("Success", "Snapshot was saved to the gallery", "OK", true);
            }
            catch (Exception e)
            {
                // A failure while drawing or saving is tracked and its message shown, and it does
                // not escape the command.
                _telemetryService.TrackError(e);
                await _dialogsService.ShowMessage("Error", e.Message, "OK", true);
            }
        }

        private void ExecuteMenuCommand()
        {
            IsMenuOpen = !IsMenuOpen;
        }

        /// <summary>
        /// With play by swipe on and a pattern selected, a swipe plays the pattern: up from the lowest note,
        /// down from the highest; a chord (one note a string) is strummed, other patterns go note by note.
        /// Otherwise a swipe switches to the next or previous pattern.
        /// </summary>
        private async Task ExecuteSwipeCommand(bool up)
        {
            if (!_settingsService.IsPlayBySwipeEnabled || _currentPattern == null)
            {
                await (up ? ExecuteNextPatternCommand() : ExecutePreviousPatternCommand());
                return;
            }

            // A deferred query: it runs only when the cache for this direction is still empty.
            var notes = _currentPattern
                .Select(x => _fretboardNotes[x.String][x.Fret])
                .Select(x => new NoteOffsetWithOctave { Note = x.Note, Octave = x.Octave });
            // Pitch order is Octave * 12 + note offset. For example, offset 4 in octave 2 scores
            // 28 and offset 0 in octave 3 scores 36, so the first plays earlier on an up swipe.
            // OrderBy is stable, so equal scores keep their location order.
            var sequence = up
                ? _swipeUpCurrentPatternNotesCache ??= notes.OrderBy(x => x.Octave * 12 + (int)x.Note).ToList()
                : _swipeDownCurrentPatternNotesCache ??= notes.OrderByDescending(x => x.Octave * 12 + (int)x.Note).ToList();
            // A chord means every string has exactly one location: six locations on six strings is
            // a chord, while two locations on one string make the pattern play note by note.
            _isCurrentPatternAChordCache ??= _currentPattern.GroupBy(x => x.String).All(x => x.Count() == 1);

            var bpm = _isCurrentPatternAChordCache == true ? _settingsService.SwipeChordStrumBpm : _settingsService.SwipePlayNotesSequentiallyBpm;
            // 60000 / bpm is the milliseconds in one beat, in integer division; 120 bpm gives 500
            // and 7 bpm gives 8571. Both tempo settings are assumed to be above 0.
            _noteTrackPlayerService.PlaySequentually(sequence, 60000 / bpm);
        }

        private async Task ExecuteUpgradeCommand()
        {
            await _navigationService.NavigateAsync("UpgradePage");
        }

        private async Task ExecuteMenuItemSelectedCommand(MenuItem menuItem)
        {
            // An action with no case falls through the switch and only closes the menu.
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

            // The menu closes only after the awaited navigation or action has finished.
            IsMenuOpen = false;
        }
    }
}
