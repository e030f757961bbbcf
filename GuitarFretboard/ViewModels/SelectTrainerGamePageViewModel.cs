/*
 * Backs the trainer hub page, holding the game list, the option lists and the per-game flags that
 * decide which option panels the page shows. Most simple options read and write the settings
 * service directly, while the note, interval, scale and range choices live in fields and option
 * lists until Start copies them back to settings. Forward navigation restores those choices from
 * settings; back navigation only accepts the answer of a scale or note picker, routed by the
 * "returnBackObject" tag its command sent. Start relies on the values OnNavigatedTo sets, such as
 * the chord progression and the note range objects. It then persists the choices and opens the
 * page named in GameKeys with one parameter bag shared by every game.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels;

/// <summary>
/// The trainer hub: the game list and the options of the selected game. Start opens the game's
/// page with the options as the navigation parameters its view model reads, and stores them.
/// </summary>
internal class SelectTrainerGamePageViewModel : BaseViewModel
{
    /// <summary>
    /// Deserialized once into 17 note options, with both spellings of each black key kept as
    /// separate entries, so C# and Db can be selected independently.
    /// </summary>
    private const string NoteOptionsNames = "C C# Db D D# Eb E F F# Gb G G# Ab A A# Bb B";
    /// <summary>
    /// Gives 15 interval options, with the spellings #2/b3, #4/b5 and #5/b6 as separate entries;
    /// CreateIntervalOptions parses it anew on each call.
    /// </summary>
    private const string IntervalOptionsNames = "1 b2 2 #2 b3 3 4 #4 b5 5 #5 b6 6 b7 7";

    /// <summary>
    /// The keys as MauiProgram.RegisterPages spells them.
    /// </summary>
    private static readonly Dictionary<TrainerGameType, string> GameKeys = new()
    {
        { TrainerGameType.IdentifyNote, "FretboardTrainerIdentifyNotePage" },
        { TrainerGameType.FindNote, "FretboardTrainerFindNotePage" },
        { TrainerGameType.FindNoteOnFret, "FretboardTrainerFindNoteOnFretPage" },
        { TrainerGameType.FindNoteOnString, "FretboardTrainerFindNoteOnStringPage" },
        { TrainerGameType.FindAllNotes, "FretboardTrainerFindAllNotesPage" },
        { TrainerGameType.FindAllNotesGuidedByString, "FretboardTrainerFindAllNotesGuidedByStringPage" },
        { TrainerGameType.FindAllNotesGuidedByFret, "FretboardTrainerFindAllNotesGuidedByFretPage" },
        { TrainerGameType.FindAllNotesStartGuidedByString, "FretboardTrainerFindAllNotesStartGuidedByStringPage" },
        { TrainerGameType.FindAllNotesStartGuidedByFret, "FretboardTrainerFindAllNotesStartGuidedByFretPage" },
        { TrainerGameType.IdentifyInterval, "FretboardTrainerIdentifyIntervalPage" },
        { TrainerGameType.FindInterval, "FretboardTrainerFindIntervalPage" },
        { TrainerGameType.FindIntervalOnFret, "FretboardTrainerFindIntervalOnFretPage" },
        { TrainerGameType.FindIntervalOnString, "FretboardTrainerFindIntervalOnStringPage" },
        { TrainerGameType.ScaleNotes, "FretboardTrainerFindScaleNotesPage" },
        { TrainerGameType.ScaleIntervals, "FretboardTrainerFindScaleIntervalsPage" },
        { TrainerGameType.IdentifyNoteEarTraining, "EarTrainerIdentifyNotePage" },
        { TrainerGameType.IdentifyIntervalEarTraining, "EarTraininaIdentifyIntervalPage" },
        { TrainerGameType.IdentifyIntervalWithFixedRootEarTraining, "EarTrainingIdentifyIntervalWithFixedRootPage" },
        { TrainerGameType.MelodyIntervalRelativeToPreviousNote, "MelodyTrainerIntervalRelativeToPreviousNotePage" },
        { TrainerGameType.MelodyIntervalRelativeToRoot, "MelodyTrainerIntervalRelativeToRootPage" },
        { TrainerGameType.MelodyNotes, "MelodyTrainerNotesPage" },
        { TrainerGameType.MelodyDirectionWithInterval, "MelodyTrainerDirectionWithIntervalPage" },
    };

    /// <summary>
    /// The chords played before a melody: "degree:chord intervals" each, degrees from the root.
    /// </summary>
    private static readonly List<RomanNumeralsChordProgression> ChordProgressions =
    [
        ChordProgression(RomanNumeralsChordProgressionType.MajorTonicChord, "I", "1:1 3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.MinorTonicChord, "i", "1:1 b3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Major, "I IV V I", "1:1 3 5", "4:1 3 5", "5:1 3 5", "1:1 3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Minor, "i iv v i", "1:1 b3 5", "4:1 b3 5", "5:1 b3 5", "1:1 b3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Dorian, "i IV i", "1:1 b3 5", "4:1 3 5", "1:1 b3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Phrygian, "i bII i", "1:1 b3 5", "b2:1 3 5", "1:1 b3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Lydian, "I II I", "1:1 3 5", "2:1 3 5", "1:1 3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Mixolydian, "I bVII I", "1:1 3 5", "b7:1 3 5", "1:1 3 5"),
        ChordProgression(RomanNumeralsChordProgressionType.Locrian, "i° bII i°", "1:1 b3 b5", "b2:1 3 5", "1:1 b3 b5"),
    ];

    /// <summary>
    /// Injected services; the settings service is both the source the page restores from and the
    /// store that Start writes back to.
    /// </summary>
    private readonly ISettingsService _settingsService;
    private readonly IPurchaseService _purchaseService;
    private readonly IDialogsService _dialogsService;
    private readonly IScaleService _scaleService;
    private readonly ITuningService _tuningService;

    /// <summary>
    /// Set only through SelectedGame, whose setter refreshes the note range and the panel flags.
    /// </summary>
    private TrainerGame _selectedGame;
    /// <summary>
    /// Stays at the maximum until OnNavigatedTo has awaited the selected tuning and counted its
    /// strings.
    /// </summary>
    private int _numberOfStrings = AppConstants.MaxNumberOfStrings;
    /// <summary>
    /// Holds the scale chosen for the scale games; it may remain null if neither lookup in
    /// OnNavigatedTo finds one, and Start then stores id 0.
    /// </summary>
    private ScaleInfo _scale;
    private NoteWithEnharmonic _scaleKey;
    /// <summary>
    /// Only a label for the melody interval set; the intervals themselves live in
    /// IntervalsExclusiveByOffsetOptions and are filled together with it by SelectMelodyScale.
    /// </summary>
    private string _melodyScaleName;
    private RomanNumeralsChordProgression _selectedChordProgression;
    /// <summary>
    /// Replaced with new objects on every game change, not edited in place, so bindings see a
    /// property change.
    /// </summary>
    private NoteRangeValue _noteRangeStartNoteValue;
    private NoteRangeValue _noteRangeEndNoteValue;

    public SelectTrainerGamePageViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        IPurchaseService purchaseService,
        IDialogsService dialogsService,
        IScaleService scaleService,
        ITuningService tuningService)
        : base(navigationService, telemetryService)
    {
        // The base constructor receives the navigation and telemetry services; the other five are
        // kept here for the commands and properties below.
        _settingsService = settingsService;
        _purchaseService = purchaseService;
        _dialogsService = dialogsService;
        _scaleService = scaleService;
        _tuningService = tuningService;

        // Every async command here gets the same 250 argument; the two-argument LockCommand
        // handlers run synchronously.
        CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
        SelectGameCommand = new LockDelayAsyncCommand<TrainerGame>(ExecuteSelectGameCommand, 250);
        StartCommand = new LockDelayAsyncCommand(ExecuteStartCommand, 250);
        // A plain toggle with no limit, so any number of notes, including none, can end up
        // selected.
        SelectNoteCommand = new LockCommand<NoteWithEnharmonicSelectable>(x => x.IsSelected = !x.IsSelected);
        // Restores the default note set from settings, not the last saved selection that
        // OnNavigatedTo uses.
        ResetNoteSelectionCommand = new LockCommand(() => SelectNotes(_settingsService.TrainerDefaultSelectedNoteOptions.DeserializeNotesWithEnharmonics()));
        SelectIntervalCommand = new LockCommand<IntervalWithEnharmonicSelectable>(x => x.IsSelected = !x.IsSelected);
        // Resets only IntervalsOptions; the melody list in IntervalsExclusiveByOffsetOptions keeps
        // its selection.
        ResetIntervalSelectionCommand = new LockCommand(() => SelectIntervals(IntervalsOptions, _settingsService.TrainerDefaultSelectedIntervalsOptions.DeserializeIntervalsWithEnharmonics()));
        SelectIntervalExclusiveByOffsetCommand = new LockCommand<IntervalWithEnharmonicSelectable>(ExecuteSelectIntervalExclusiveByOffsetCommand);
        // A preset: selects exactly these seven intervals in the melody list, clears the rest, and
        // sets MelodyScaleName to the matching label.
        SelectMajorScaleIntervalsExclusiveByOffsetCommand = new LockCommand(() => SelectMelodyScale("Ionian (Major)", "1 2 3 4 5 6 7".DeserializeIntervalsWithEnharmonics()));
        SelectMinorScaleIntervalsExclusiveByOffsetCommand = new LockCommand(() => SelectMelodyScale("Aeolian (Natural Minor)", "1 2 b3 4 5 b6 b7".DeserializeIntervalsWithEnharmonics()));
        // The "returnBackObject" tag comes back with the picker's answer, and OnNavigatedTo uses
        // it to tell this request apart from SelectScaleCommand, which opens the same page.
        SelectMelodyScaleCommand = new LockDelayAsyncCommand(() => _navigationService.NavigateAsync("SelectScalePage", new NavigationParameters { { "onlySelectionMode", true }, { "returnBackObject", nameof(MelodyScaleName) } }), 250);
        SelectScaleCommand = new LockDelayAsyncCommand(() => _navigationService.NavigateAsync("SelectScalePage", new NavigationParameters { { "onlySelectionMode", true }, { "returnBackObject", nameof(Scale) } }), 250);
        // The chosen note comes back as "note" and is applied to ScaleKey only when this tag
        // returns with it.
        SelectScaleKeyCommand = new LockDelayAsyncCommand(() => _navigationService.NavigateAsync("SelectNotePopup", new NavigationParameters { { "returnBackObject", nameof(ScaleKey) } }), 250);
        SelectChordProgressionCommand = new LockDelayAsyncCommand(ExecuteSelectChordProgressionCommand, 250);
        // The three direction commands each write both settings flags, so exactly one of the three
        // IsInterval… properties reads true afterwards.
        SelectIntervalAscendingCommand = new LockCommand(() => SetIntervalDirection(true, false));
        SelectIntervalDescendingCommand = new LockCommand(() => SetIntervalDirection(false, true));
        SelectIntervalAscendingAndDescendingCommand = new LockCommand(() => SetIntervalDirection(true, true));

        // The order of categories is significant: IsFretboardGame reads index 0 and IsMelodyGame
        // reads index 2. A true third argument marks a game as Pro, so IsLocked blocks it for free
        // users.
        TrainerGameCategories =
        [
            Category("Fretboard",
                Game(TrainerGameType.IdentifyNote, "Identify note"),
                Game(TrainerGameType.FindNote, "Find note"),
                Game(TrainerGameType.FindNoteOnFret, "Find note on fret", true),
                Game(TrainerGameType.FindNoteOnString, "Find note on string", true),
                Game(TrainerGameType.FindAllNotes, "Find all notes", true),
                Game(TrainerGameType.FindAllNotesGuidedByString, "Find all notes guided by string", true),
                Game(TrainerGameType.FindAllNotesGuidedByFret, "Find all notes guided by fret", true),
                Game(TrainerGameType.FindAllNotesStartGuidedByString, "Find all notes, start guided by string", true),
                Game(TrainerGameType.FindAllNotesStartGuidedByFret, "Find all notes, start guided by fret", true),
                Game(TrainerGameType.IdentifyInterval, "Identify interval"),
                Game(TrainerGameType.FindInterval, "Find interval"),
                Game(TrainerGameType.FindIntervalOnFret, "Find interval on fret", true),
                Game(TrainerGameType.FindIntervalOnString, "Find interval on string", true),
                Game(TrainerGameType.ScaleNotes, "Find scale notes", true),
                Game(TrainerGameType.ScaleIntervals, "Find scale intervals", true)),
            Category("Ear",
                Game(TrainerGameType.IdentifyNoteEarTraining, "Identify note"),
                Game(TrainerGameType.IdentifyIntervalEarTraining, "Identify interval"),
                Game(TrainerGameType.IdentifyIntervalWithFixedRootEarTraining, "Identify interval with fixed root", true)),
            // Free users play these as counted demo melodies (MelodyTrainerBaseViewModel).
            Category("Melody",
                Game(TrainerGameType.MelodyNotes, "Notes"),
                Game(TrainerGameType.MelodyIntervalRelativeToRoot, "Interval relative to root"),
                Game(TrainerGameType.MelodyIntervalRelativeToPreviousNote, "Interval relative to previous note"),
                Game(TrainerGameType.MelodyDirectionWithInterval, "Direction with interval")),
        ];

        // Note names use the settings' NotesType as it is at construction time; every option
        // starts visible and unselected until OnNavigatedTo applies the saved selection.
        NoteOptions = NoteOptionsNames.DeserializeNotesWithEnharmonics()
            .Select(x => new NoteWithEnharmonicSelectable { Note = x, IsVisible = true, Name = _settingsService.NotesType.GetNameForNote(x) })
            .ToList();
        // Two calls build two separate lists of option objects, so selecting an interval in one
        // list never selects it in the other.
        IntervalsOptions = CreateIntervalOptions();
        // This second list is the melody set, where ExecuteSelectIntervalExclusiveByOffsetCommand
        // allows only one spelling per offset.
        IntervalsExclusiveByOffsetOptions = CreateIntervalOptions();
    }

    /// <summary>
    /// Also sent as the NavigatedFromScreenName value to the upgrade popup and to the game pages.
    /// </summary>
    public override string ScreenName => "Select trainer game";

    public LockDelayAsyncCommand CloseCommand { get; }
    public LockDelayAsyncCommand<TrainerGame> SelectGameCommand { get; }
    public LockDelayAsyncCommand StartCommand { get; }
    public LockCommand<NoteWithEnharmonicSelectable> SelectNoteCommand { get; }
    public LockCommand ResetNoteSelectionCommand { get; }
    public LockCommand<IntervalWithEnharmonicSelectable> SelectIntervalCommand { get; }
    public LockCommand ResetIntervalSelectionCommand { get; }
    public LockCommand<IntervalWithEnharmonicSelectable> SelectIntervalExclusiveByOffsetCommand { get; }
    public LockCommand SelectMajorScaleIntervalsExclusiveByOffsetCommand { get; }
    public LockCommand SelectMinorScaleIntervalsExclusiveByOffsetCommand { get; }
    public LockDelayAsyncCommand SelectMelodyScaleCommand { get; }
    public LockDelayAsyncCommand SelectScaleCommand { get; }
    public LockDelayAsyncCommand SelectScaleKeyCommand { get; }
    public LockDelayAsyncCommand SelectChordProgressionCommand { get; }
    public LockCommand SelectIntervalAscendingCommand { get; }
    public LockCommand SelectIntervalDescendingCommand { get; }
    public LockCommand SelectIntervalAscendingAndDescendingCommand { get; }

    /// <summary>
    /// Built once in the constructor; the setter of SelectedGame walks all of its games to move the
    /// selection mark.
    /// </summary>
    public List<TrainerGameCategory> TrainerGameCategories { get; }

    /// <summary>
    /// Every option panel on the page depends on this value through the GameHas… properties.
    /// </summary>
    public TrainerGame SelectedGame
    {
        get => _selectedGame;
        set
        {
            // SetProperty returns false when the same game is assigned again, so re-selecting a
            // game neither resets its note range nor raises the flags.
            if (!SetProperty(ref _selectedGame, value))
                return;
            // Marks the chosen game and clears the mark on all others, across every category.
            TrainerGameCategories.SelectMany(x => x.Games).ForEach(x => x.IsSelected = x == value);
            // The ear trainers and the melody trainer keep their own note range.
            NoteRangeStartNoteValue = new(IsMelodyGame ? _settingsService.MelodyTrainerNoteRangeStart : _settingsService.TrainerNoteRangeStart);
            // Both ends are reloaded from settings on every change, so slider edits made before
            // switching games are lost unless Start has stored them. For example, moving the range
            // and then picking another game and back shows the saved range again.
            NoteRangeEndNoteValue = new(IsMelodyGame ? _settingsService.MelodyTrainerNoteRangeEnd : _settingsService.TrainerNoteRangeEnd);
            // These computed flags change only through SelectedGame, so they are raised here by
            // name; a new flag must be added to this list or its panel will not update.
            foreach (var name in new[] { nameof(IsFretboardGame), nameof(GameHasNotesSelection), nameof(GameHasIntervalsSelection), nameof(GameHasMaxAnswerOptionsSelection),
                         nameof(GameHasNumberOfNotesSelection), nameof(GameHasIntervalsExclusiveByOffsetSelection), nameof(GameHasChordProgressionTypeSelection),
                         nameof(GameHasNoteRangeSelection), nameof(GameHasScaleSelection), nameof(GameHasAnswerTimeoutSelection) })
                RaisePropertyChanged(name);
        }
    }

    /// <summary>
    /// Depends on the Fretboard category being first in TrainerGameCategories.
    /// </summary>
    public bool IsFretboardGame => TrainerGameCategories[0].Games.Contains(SelectedGame);
    /// <summary>
    /// Depends on the Melody category being third; this drives the note range slots, the root note
    /// and several panel flags.
    /// </summary>
    private bool IsMelodyGame => TrainerGameCategories[2].Games.Contains(SelectedGame);
    /// <summary>
    /// The note games: every fretboard game that asks for a single note, plus the ear game that
    /// identifies a note.
    /// </summary>
    public bool GameHasNotesSelection => IsGame(TrainerGameType.IdentifyNote, TrainerGameType.FindNote, TrainerGameType.FindNoteOnFret, TrainerGameType.FindNoteOnString,
        TrainerGameType.FindAllNotes, TrainerGameType.FindAllNotesGuidedByString, TrainerGameType.FindAllNotesGuidedByFret, TrainerGameType.FindAllNotesStartGuidedByString,
        TrainerGameType.FindAllNotesStartGuidedByFret, TrainerGameType.IdentifyNoteEarTraining);
    /// <summary>
    /// Includes the fixed-root ear game, which does not get the note range panel in
    /// GameHasNoteRangeSelection.
    /// </summary>
    public bool GameHasIntervalsSelection => IsGame(TrainerGameType.IdentifyInterval, TrainerGameType.FindInterval, TrainerGameType.FindIntervalOnFret,
        TrainerGameType.FindIntervalOnString, TrainerGameType.IdentifyIntervalEarTraining, TrainerGameType.IdentifyIntervalWithFixedRootEarTraining);
    // The direction game always offers two answers (its view model sets them).
    public bool GameHasMaxAnswerOptionsSelection => IsGame(TrainerGameType.IdentifyNote, TrainerGameType.IdentifyInterval, TrainerGameType.IdentifyNoteEarTraining,
        TrainerGameType.IdentifyIntervalEarTraining, TrainerGameType.IdentifyIntervalWithFixedRootEarTraining, TrainerGameType.MelodyNotes,
        TrainerGameType.MelodyIntervalRelativeToRoot, TrainerGameType.MelodyIntervalRelativeToPreviousNote);
    /// <summary>
    /// The three melody-only panels share one test.
    /// </summary>
    public bool GameHasNumberOfNotesSelection => IsMelodyGame;
    public bool GameHasIntervalsExclusiveByOffsetSelection => IsMelodyGame;
    public bool GameHasChordProgressionTypeSelection => IsMelodyGame;
    /// <summary>
    /// The melody games plus two of the three ear games; the fixed-root ear game is not included.
    /// </summary>
    public bool GameHasNoteRangeSelection => IsMelodyGame || IsGame(TrainerGameType.IdentifyNoteEarTraining, TrainerGameType.IdentifyIntervalEarTraining);
    public bool GameHasScaleSelection => IsGame(TrainerGameType.ScaleNotes, TrainerGameType.ScaleIntervals);
    /// <summary>
    /// Melody games hide the answer timeout panel, but Start still sends the timeout values for
    /// every game.
    /// </summary>
    public bool GameHasAnswerTimeoutSelection => !IsMelodyGame;

    public List<NoteWithEnharmonicSelectable> NoteOptions { get; }
    public int MaxNoteNameNumberOfOptions => 6;
    public List<IntervalWithEnharmonicSelectable> IntervalsOptions { get; }
    public int MaxIntervalsNameNumberOfOptions => 5;
    public List<IntervalWithEnharmonicSelectable> IntervalsExclusiveByOffsetOptions { get; }
    public int MaxIntervalsExclusiveByOffsetOptions => 5;

    /// <summary>
    /// Clamped so the start never passes the end: with EndFret 12, setting 15 stores 12. Only
    /// StartFret is raised, so a binding sees the clamped value when it reads back.
    /// </summary>
    public int StartFret { get => _settingsService.TrainerStartFret; set { _settingsService.TrainerStartFret = Math.Min(value, EndFret); RaisePropertyChanged(); } }
    /// <summary>
    /// Clamped the other way: with StartFret 5, setting 3 stores 5.
    /// </summary>
    public int EndFret { get => _settingsService.TrainerEndFret; set { _settingsService.TrainerEndFret = Math.Max(value, StartFret); RaisePropertyChanged(); } }
    public int NumberOfFrets => _settingsService.NumberOfFrets;
    // Strings are counted from 1 here and in the settings; the games index them from 0.
    public int StartString { get => _settingsService.TrainerStartString; set { _settingsService.TrainerStartString = Math.Min(value, EndString); RaisePropertyChanged(); } }
    /// <summary>
    /// Clamped so the end never falls below StartString, as with the frets; neither bound is
    /// checked against NumberOfStrings here.
    /// </summary>
    public int EndString { get => _settingsService.TrainerEndString; set { _settingsService.TrainerEndString = Math.Max(value, StartString); RaisePropertyChanged(); } }
    /// <summary>
    /// Local only, never written to settings; OnNavigatedTo derives it from the tuning each time
    /// the page is opened forward.
    /// </summary>
    public int NumberOfStrings { get => _numberOfStrings; set => SetProperty(ref _numberOfStrings, value); }
    public bool IsAnswerTimeoutEnabled { get => _settingsService.IsTrainerAnswerTimeoutEnabled; set { _settingsService.IsTrainerAnswerTimeoutEnabled = value; RaisePropertyChanged(); } }
    public int AnswerTimeout { get => _settingsService.TrainerAnswerTimeout; set { _settingsService.TrainerAnswerTimeout = value; RaisePropertyChanged(); } }
    public int MaxAnswerOptions { get => _settingsService.TrainerMaxAnswerOptions; set { _settingsService.TrainerMaxAnswerOptions = value; RaisePropertyChanged(); } }
    public int NumberOfNotes { get => _settingsService.TrainerNumberOfNotes; set { _settingsService.TrainerNumberOfNotes = value; RaisePropertyChanged(); } }

    /// <summary>
    /// Derived from the two settings flags: ascending alone, descending alone, or both. If both
    /// flags are false, all three read false. Assigning false is ignored, so these behave like
    /// radio buttons that can only be switched on.
    /// </summary>
    public bool IsIntervalAscending { get => _settingsService.IsTrainerIntervalAscending && !_settingsService.IsTrainerIntervalDescending; set { if (value) SetIntervalDirection(true, false); } }
    public bool IsIntervalDescending { get => !_settingsService.IsTrainerIntervalAscending && _settingsService.IsTrainerIntervalDescending; set { if (value) SetIntervalDirection(false, true); } }
    public bool IsIntervalAscendingAndDescending { get => _settingsService.IsTrainerIntervalAscending && _settingsService.IsTrainerIntervalDescending; set { if (value) SetIntervalDirection(true, true); } }

    /// <summary>
    /// Raises ScaleName as well, since the page shows the name rather than the object.
    /// </summary>
    public ScaleInfo Scale { get => _scale; set { if (SetProperty(ref _scale, value)) RaisePropertyChanged(nameof(ScaleName)); } }
    public string ScaleName => Scale?.Name;
    public NoteWithEnharmonic ScaleKey { get => _scaleKey; set { if (SetProperty(ref _scaleKey, value)) RaisePropertyChanged(nameof(ScaleKeyName)); } }
    /// <summary>
    /// Null when no key is set; otherwise the name follows the current NotesType setting.
    /// </summary>
    public string ScaleKeyName => ScaleKey == null ? null : _settingsService.NotesType.GetNameForNote(ScaleKey);
    /// <summary>
    /// Set either by the major or minor presets, or by a scale returned from SelectScalePage.
    /// </summary>
    public string MelodyScaleName { get => _melodyScaleName; set => SetProperty(ref _melodyScaleName, value); }
    /// <summary>
    /// Must come from ChordProgressions; Start reads its Type without a null check.
    /// </summary>
    public RomanNumeralsChordProgression SelectedChordProgression { get => _selectedChordProgression; set => SetProperty(ref _selectedChordProgression, value); }

    public NoteRangeValue NoteRangeStartNoteValue { get => _noteRangeStartNoteValue; set => SetProperty(ref _noteRangeStartNoteValue, value); }
    public NoteRangeValue NoteRangeEndNoteValue { get => _noteRangeEndNoteValue; set => SetProperty(ref _noteRangeEndNoteValue, value); }
    /// <summary>
    /// The slider's range, counted in semitones from the lowest supported note.
    /// </summary>
    public int NoteRangeMinValue => 0;
    /// <summary>
    /// Computed the same way as NoteRangeValue's constructor, so the highest supported note maps
    /// exactly onto this maximum.
    /// </summary>
    public int NoteRangeMaxValue => AppConstants.LowestSupportedNote.NumberOfNotesToIncluded(AppConstants.HighestSupportedNote) - 1;

    /// <summary>
    /// Runs as async void, so the tuning and scale loads below finish after the method has returned
    /// control to the page.
    /// </summary>
    public override async void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // A return from a picker must not reload settings, because that would discard the unsaved
        // selections the user is editing.
        if (parameters.NavigationMode == NavigationMode.Back)
        {
            // Answers of SelectScalePage and SelectNotePopup, opened by the select commands.
            parameters.TryGetValue("returnBackObject", out string returnBackObject);
            // The scale is applied only to the slot named by the tag, so one picker page serves
            // both the scale games and the melody set.
            if (parameters.TryGetValue("scale", out ScaleInfo scale) && returnBackObject == nameof(Scale))
                Scale = scale;
            else if (scale != null && returnBackObject == nameof(MelodyScaleName))
                SelectMelodyScale(scale.Name, scale.Intervals);
            // A note returned without the ScaleKey tag is ignored.
            if (parameters.TryGetValue("note", out NoteWithEnharmonic note) && returnBackObject == nameof(ScaleKey))
                ScaleKey = note;
            // Back navigation stops here, so the restore steps below run only on forward
            // navigation.
            return;
        }

        // Restores the saved selections into the existing option objects; options missing from the
        // saved lists become unselected.
        SelectNotes(_settingsService.TrainerSelectedNoteOptions);
        SelectIntervals(IntervalsOptions, _settingsService.TrainerSelectedIntervalsOptions);
        SelectIntervals(IntervalsExclusiveByOffsetOptions, _settingsService.TrainerSelectedIntervalsExclusiveByOffset);
        MelodyScaleName = _settingsService.MelodyTrainerMelodyScaleName;
        // First throws unless the saved progression type is one of the nine in ChordProgressions.
        SelectedChordProgression = ChordProgressions.First(x => x.Type == _settingsService.TrainerChordProgressionType);
        ScaleKey = _settingsService.TrainerScaleKey;
        // Assigned after the other restores; its setter loads the note range for the game's kind
        // and raises every panel flag. The saved type must match a game in the categories, or
        // First throws.
        SelectedGame = TrainerGameCategories.SelectMany(x => x.Games).First(x => x.Type == _settingsService.SelectedTrainerGameType);

        // Counts the strings of the selected tuning; until this await completes, NumberOfStrings
        // keeps its default maximum.
        NumberOfStrings = (await _tuningService.GetTuning(_settingsService.SelectedTuningId)).StringNotes.Count();
        // When no scale has the saved id, the result is null and the scale with system name
        // "IONIAN" is used instead.
        Scale = await _scaleService.GetScale(_settingsService.TrainerScaleId) ?? await _scaleService.GetScaleBySystemName("IONIAN");
    }

    /// <summary>
    /// False when no game is selected, so all type-based flags read false before OnNavigatedTo
    /// runs.
    /// </summary>
    private bool IsGame(params TrainerGameType[] types) => SelectedGame != null && types.Contains(SelectedGame.Type);

    /// <summary>
    /// Locked only when both conditions hold: the game is Pro and the user has not purchased Pro.
    /// </summary>
    private bool IsLocked(TrainerGame game) => game.IsPro && !_purchaseService.IsPro;

    private async Task ShowUpgradePopup(TrainerGame game)
    {
        // The message names the blocked game, and the popup is told which screen opened it.
        await _navigationService.NavigateAsync("UpgradePopup", new NavigationParameters
        {
            { "message", $"\"{game.Name}\" is not available in the free version of the app. Please upgrade to get access to all trainer games" },
            { NavigatedFromScreenName, ScreenName }
        });
    }

    private async Task ExecuteCloseCommand()
    {
        await _navigationService.GoBackAsync();
    }

    private async Task ExecuteSelectGameCommand(TrainerGame game)
    {
        // A locked game is neither selected nor stored; only the upgrade popup is shown.
        if (IsLocked(game))
        {
            await ShowUpgradePopup(game);
            return;
        }

        SelectedGame = game;
        // Stored immediately, so reopening the page restores this game even if Start is never
        // pressed.
        _settingsService.SelectedTrainerGameType = game.Type;
    }

    private async Task ExecuteStartCommand()
    {
        // Checked again here because SelectedGame can come from settings rather than from a click
        // that was checked on the way in.
        if (IsLocked(SelectedGame))
        {
            await ShowUpgradePopup(SelectedGame);
            return;
        }

        // Each collection keeps the order of its option list, not the order of selection.
        var notes = NoteOptions.Where(x => x.IsSelected).Select(x => x.Note).ToList();
        var intervals = IntervalsOptions.Where(x => x.IsSelected).Select(x => x.Interval).ToList();
        var melodyIntervals = IntervalsExclusiveByOffsetOptions.Where(x => x.IsSelected).Select(x => x.Interval).ToList();
        // Converts the slider positions back to notes; both range objects must already have been
        // created by the SelectedGame setter.
        var startNote = NoteRangeStartNoteValue.ToNote();
        var endNote = NoteRangeEndNoteValue.ToNote();

        // All choices are saved before navigating, so the next forward visit restores exactly what
        // was sent to the game.
        _settingsService.TrainerSelectedNoteOptions = notes;
        _settingsService.TrainerSelectedIntervalsOptions = intervals;
        _settingsService.TrainerSelectedIntervalsExclusiveByOffset = melodyIntervals;
        _settingsService.MelodyTrainerMelodyScaleName = MelodyScaleName;
        _settingsService.TrainerChordProgressionType = SelectedChordProgression.Type;
        _settingsService.TrainerScaleKey = ScaleKey;
        // With no scale selected, id 0 is stored, and the next visit falls back to IONIAN unless a
        // scale has id 0.
        _settingsService.TrainerScaleId = Scale?.Id ?? 0;
        // Writes the range back to the same pair of settings the SelectedGame setter read it from,
        // keeping the melody range apart from the others.
        if (IsMelodyGame)
        {
            _settingsService.MelodyTrainerNoteRangeStart = startNote;
            _settingsService.MelodyTrainerNoteRangeEnd = endNote;
        }
        else
        {
            _settingsService.TrainerNoteRangeStart = startNote;
            _settingsService.TrainerNoteRangeEnd = endNote;
        }

        // Every game receives the same bag and reads only its own keys. Strings are shifted to
        // zero-based here, so StartString 1 is sent as 0. The root note comes from the melody
        // setting for melody games and from the key note otherwise.
        var parameters = new NavigationParameters
        {
            { "startFret", StartFret },
            { "endFret", EndFret },
            { "startString", StartString - 1 },
            { "endString", EndString - 1 },
            { "isAnswerTimeoutEnabled", IsAnswerTimeoutEnabled },
            { "answerTimeout", AnswerTimeout },
            { "nextQuestionOnlyOnCorrectAnswer", _settingsService.NextQuestionOnlyOnCorrectAnswer },
            { "showWrongAnswerOnTheFretboard", _settingsService.TrainerShowWrongAnswerOnTheFretboard },
            { "notes", notes },
            { "intervals", intervals },
            { "scale", Scale },
            { "scaleKey", ScaleKey },
            { "isIntervalAscending", _settingsService.IsTrainerIntervalAscending },
            { "isIntervalDescending", _settingsService.IsTrainerIntervalDescending },
            { "isIntervalAscendingFromRoot", _settingsService.IsIntervalAscendingFromRoot },
            { "isIntervalDescendingFromRoot", _settingsService.IsIntervalDescendingFromRoot },
            { "startNote", startNote },
            { "endNote", endNote },
            { "rootNote", IsMelodyGame ? _settingsService.MelodyTrainerRootNote : _settingsService.TrainerKeyNote },
            { "intervalsExclusiveByOffset", melodyIntervals },
            { "numberOfNotes", NumberOfNotes },
            { "isMelodyRandomRhythm", _settingsService.IsMelodyTrainerRandomRhythm },
            { "isRandomRoot", _settingsService.IsTrainerRandomRoot },
            { "isStartOnRoot", _settingsService.IsTrainerStartOnRoot },
            { "isNextNoteOnlyWhenCurrentAnswered", _settingsService.IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectly },
            { "additionalLabelType", _settingsService.MelodyTrainerAdditionalLabelType },
            { "chordProgression", SelectedChordProgression },
            { NavigatedFromScreenName, ScreenName }
        };
        // MelodyTrainerDirectionWithIntervalPageViewModel adds its own count of answers.
        if (GameHasMaxAnswerOptionsSelection)
            parameters.Add("maxAnswerOptions", MaxAnswerOptions);

        // Every game listed in the categories has an entry in GameKeys, so this lookup finds the
        // page name.
        await _navigationService.NavigateAsync(GameKeys[SelectedGame.Type], parameters);
    }

    private async Task ExecuteSelectChordProgressionCommand()
    {
        // The dialog shows the progression names, which are unique, so a returned name matches
        // exactly one entry; a null result leaves the selection unchanged.
        var name = await _dialogsService.ShowActionList(ChordProgressions.Select(x => x.Name).ToList());
        if (name != null)
            SelectedChordProgression = ChordProgressions.First(x => x.Name == name);
    }

    /// <summary>
    /// A melody takes one interval per offset, so choosing one drops the other spelling.
    /// </summary>
    private void ExecuteSelectIntervalExclusiveByOffsetCommand(IntervalWithEnharmonicSelectable option)
    {
        // Clears every other option with the same offset before toggling, so selecting #4
        // deselects b5. Deselecting an option leaves no spelling of that offset selected.
        IntervalsExclusiveByOffsetOptions.Where(x => x != option && x.Interval.ToOffset() == option.Interval.ToOffset()).ForEach(x => x.IsSelected = false);
        option.IsSelected = !option.IsSelected;
    }

    private void SelectMelodyScale(string name, IEnumerable<IntervalWithEnharmonic> intervals)
    {
        // Replaces the whole melody set: intervals outside the scale are deselected, not merely
        // added to.
        SelectIntervals(IntervalsExclusiveByOffsetOptions, intervals);
        MelodyScaleName = name;
    }

    private void SetIntervalDirection(bool ascending, bool descending)
    {
        // Both flags are always written together, so the three derived properties stay mutually
        // exclusive.
        _settingsService.IsTrainerIntervalAscending = ascending;
        _settingsService.IsTrainerIntervalDescending = descending;
        // The derived properties have no backing fields, so all three must be raised for the
        // bindings to refresh.
        RaisePropertyChanged(nameof(IsIntervalAscending));
        RaisePropertyChanged(nameof(IsIntervalDescending));
        RaisePropertyChanged(nameof(IsIntervalAscendingAndDescending));
    }

    private void SelectNotes(IEnumerable<NoteWithEnharmonic> notes)
    {
        // An option matches only when both note and enharmonic match, so a saved C# does not
        // select Db. Options with no match are deselected.
        NoteOptions.ForEach(x => x.IsSelected = notes.Any(n => n.Note == x.Note.Note && n.Enharmonic == x.Note.Enharmonic));
    }

    private static void SelectIntervals(List<IntervalWithEnharmonicSelectable> options, IEnumerable<IntervalWithEnharmonic> intervals)
    {
        // Matching follows the same rule as SelectNotes, comparing interval and enharmonic; it is
        // static because it works on whichever of the two lists it is given.
        options.ForEach(x => x.IsSelected = intervals.Any(i => i.Interval == x.Interval.Interval && i.Enharmonic == x.Interval.Enharmonic));
    }

    private List<IntervalWithEnharmonicSelectable> CreateIntervalOptions()
    {
        // Display names follow the IntervalsType setting as it is at construction time.
        return IntervalOptionsNames.DeserializeIntervalsWithEnharmonics()
            .Select(x => new IntervalWithEnharmonicSelectable { Interval = x, Name = _settingsService.IntervalsType.GetNameForInterval(x) })
            .ToList();
    }

    /// <summary>
    /// Games default to free unless isPro is passed.
    /// </summary>
    private static TrainerGame Game(TrainerGameType type, string name, bool isPro = false) => new() { Type = type, Name = name, IsPro = isPro };

    private static TrainerGameCategory Category(string name, params TrainerGame[] games) => new() { Name = name, Games = games.ToList() };

    /// <summary>
    /// Each chord string is split at ':' into a degree and an interval list; for example, "b2:1 3
    /// 5" gives offset b2 with intervals 1, 3 and 5. The name doubles as the key that
    /// ExecuteSelectChordProgressionCommand matches on.
    /// </summary>
    private static RomanNumeralsChordProgression ChordProgression(RomanNumeralsChordProgressionType type, string name, params string[] chords) => new()
    {
        Type = type,
        Name = name,
        Chords = chords.Select(x => x.Split(':')).Select(x => new RomanNumeralsChord
        {
            IntervalOffset = x[0].DeserializeIntervalOffset(),
            Intervals = x[1].DeserializeIntervalsWithEnharmonics()
        }).ToList()
    };

    /// <summary>
    /// A note of the range as its slider shows it: Value counts semitones from the lowest supported
    /// note, IsAlt spells a black key with a flat instead of a sharp.
    /// </summary>
    public class NoteRangeValue : BindableBase
    {
        /// <summary>
        /// Stored as a double because the range slider binds to it; ToNote truncates it to whole
        /// semitones.
        /// </summary>
        private double _value;
        private bool _isAlt;

        public NoteRangeValue(NoteWithEnharmonicAndOctave note)
        {
            // Counts the notes from the lowest supported note up to this one, minus one, so the
            // lowest note maps to the slider's minimum of 0.
            _value = AppConstants.LowestSupportedNote.NumberOfNotesToIncluded(note) - 1;
            // A flat spelling sets IsAlt, so ToNote can return the same spelling later.
            _isAlt = note.Enharmonic < 0;
        }

        public double Value { get => _value; set => SetProperty(ref _value, value); }
        public bool IsAlt { get => _isAlt; set => SetProperty(ref _isAlt, value); }

        public NoteWithEnharmonicAndOctave ToNote()
        {
            // Steps (int)Value semitones up from the lowest supported note, dropping any fraction:
            // 7.9 becomes 7.
            var offset = AppConstants.LowestSupportedNote.ToNoteOffsetWithOctave().GetNoteOffsetWithOctaveAtDistance((int)Value);
            var note = offset.Note.ToNoteWithEnharmonic();
            // Only a sharp is respelled, and only when IsAlt is set; natural notes keep their
            // spelling either way.
            if (IsAlt && note.Enharmonic == 1)
                note = note.GetEnharmonicEquivalents().First(x => x.Enharmonic == -1);
            // The octave comes from the semitone offset and is not changed by the respelling.
            return new NoteWithEnharmonicAndOctave { Note = note.Note, Enharmonic = note.Enharmonic, Octave = offset.Octave };
        }
    }
}
