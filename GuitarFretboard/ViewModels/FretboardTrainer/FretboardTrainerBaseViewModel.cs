/*
 * Runs the shared game loop for fretboard quiz screens: it reads navigation parameters and
 * settings, builds the fretboard note grid, markers and overlays, then repeatedly asks a question,
 * judges the answer and asks the next one. Derived trainers supply the question, correctness and
 * reveal logic through the abstract and virtual hooks, while this base class keeps the score, the
 * answer delay, sound playback and the optional countdown. Answers arrive either as chosen
 * TrainerAnswer items or as fretboard taps, and the countdown timer feeds sentinel timeout answers
 * into the same two commands. Setup in OnNavigatedTo (Initialize, masking, InitializeGame) must
 * finish before the first question is asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Constants;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using GuitarFretboard.Services.Timers;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

/// <summary>
/// Base for the quiz view models; IsFindTrainer decides whether answers come from fretboard taps or
/// from an answer list, and it routes both taps and timeouts accordingly.
/// </summary>
internal abstract class FretboardTrainerBaseViewModel : BaseViewModel
{
    /// <summary>
    /// Milliseconds the result stays revealed, passed to Task.Delay, before the next question is
    /// asked or a tapped answer is hidden.
    /// </summary>
    protected const int DelayBetweenAnswers = 600;

    protected readonly INotePlayerService _notePlayerService;
    protected readonly IDialogsService _dialogsService;
    protected readonly ISettingsService _settingsService;
    protected readonly ITimerService _timerService;
    protected readonly IFretboardService _fretboardService;
    private readonly ITuningService _tuningService;
    private readonly IScalePaletteService _scalePaletteService;
    private readonly IFretboardPaletteService _fretboardPaletteService;

    private bool _isAnswerTimeoutEnabled;
    /// <summary>
    /// Created only in Initialize when the timeout is enabled, so both timers stay null otherwise;
    /// callers use null-conditional access and also check IsAnswerTimeoutEnabled.
    /// </summary>
    private ITimer? _answerTimeoutTimer;
    private ITimer? _timeLeftTimer;
    /// <summary>
    /// Wall-clock time set after the question sound has been awaited; it drives the time left,
    /// timeout detection and the correct-answer average, so sound playback is not counted as answer
    /// time.
    /// </summary>
    private DateTime _questionAskedAt;
    private TimeSpan _timeLeft;
    private TimeSpan _averageCorrectAnswerTime;
    /// <summary>
    /// Default of 15 seconds, replaced by the answerTimeout navigation parameter, which is read as
    /// seconds.
    /// </summary>
    private TimeSpan _answerTimeOut = TimeSpan.FromSeconds(15);
    private float _timeLeftPercentage;
    /// <summary>
    /// Set when the user navigates back while the timeout is enabled; the tap and answer handlers
    /// then return at once, so a late timer callback cannot start another question.
    /// </summary>
    private bool _leftThePage;
    private int _wins;
    private int _questionNumber;
    /// <summary>
    /// Running total of response times for correct answers only; it is divided by Wins to give
    /// AverageCorrectAnswerTime.
    /// </summary>
    private TimeSpan _correctAnswersTimeSum;
    private string _question;
    private bool _isAnswerResultCorrect;
    private bool _isAnswerTimeout;
    private bool _isAnswerResultRevealed;
    private IEnumerable<TrainerAnswer> _answers;
    private int _numberOfFrets;
    private bool _isZoomEnabled;
    private double _zoom;
    private bool _isLefty;
    private bool _canDrawFretboard;
    private bool _isSoundEnabled;
    private List<FretboardString> _fretboardStrings;
    private IEnumerable<Marker> _markers;
    private IEnumerable<FretboardLocationOverlay>? _fretLocationOverlays;
    private Tuning _tuning;
    private IEnumerable<int>? _oneDotFrets;
    private IEnumerable<int>? _twoDotFrets;
    private ScalePalette _scalePalette;
    private FretboardPalette _fretboardPalette;
    private NotesType _notesType;
    private IntervalsType _intervalsType;
    private float _markerSizeScale;
    private bool _showFretboardFretNumbers;
    private InlaysType _inlaysType;
    private float _fretInlayRadius;
    private int _halfStringFret;
    private bool _isFretDistanceEven;
    /// <summary>
    /// False while a tap or answer is being handled, so ResetCommand does nothing mid-answer; it
    /// becomes true only once one of those handlers finishes.
    /// </summary>
    private bool _canReset;

    /// <summary>
    /// Marker colors are read once from application resources at construction; UpdateMarkers
    /// applies the text and success colors to every marker, and the rest are available to
    /// subclasses.
    /// </summary>
    protected Color MarkerQuestionColor { get; private set; } = (Color)Application.Current!.Resources["TrainerMarkerBackgroundQuestionColor"];
    protected Color MarkerSuccessColor { get; private set; } = (Color)Application.Current!.Resources["TrainerMarkerBackgroundSuccessColor"];
    protected Color MarkerFailColor { get; private set; } = (Color)Application.Current!.Resources["TrainerMarkerBackgroundFailColor"];
    protected Color MarkerTextColor { get; private set; } = (Color)Application.Current!.Resources["TrainerMarkerTextColor"];
    /// <summary>
    /// Inclusive bounds of the training area in frets and strings; until navigation parameters
    /// replace them, frets run from 0 to 24 and strings from 0 to 0.
    /// </summary>
    protected int StartFret { get; private set; }
    protected int EndFret { get; private set; } = 24;
    protected int StartString { get; private set; }
    protected int EndString { get; private set; }
    /// <summary>
    /// When true, a wrong answer keeps the same question and the countdown running; only a correct
    /// answer or a timeout moves on.
    /// </summary>
    protected bool NextQuestionOnlyOnCorrectAnswer { get; private set; }
    /// <summary>
    /// Note grid indexed as FretboardNotes[string][fret], filled in InitializeFretboard and read by
    /// every location query.
    /// </summary>
    protected List<List<FretboardNoteWithInterval>> FretboardNotes { get; private set; }
    public override string ScreenName => "Fretboard trainer";

    public FretboardTrainerBaseViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        ITimerService timerService,
        ITuningService tuningService,
        IFretboardService fretboardService,
        IScalePaletteService scalePaletteService,
        IFretboardPaletteService fretboardPaletteService,
        INotePlayerService notePlayerService,
        IDialogsService dialogsService)
        : base(navigationService, telemetryService)
    {
        _settingsService = settingsService;
        _timerService = timerService;
        _tuningService = tuningService;
        _fretboardService = fretboardService;
        _scalePaletteService = scalePaletteService;
        _fretboardPaletteService = fretboardPaletteService;
        _notePlayerService = notePlayerService;
        _dialogsService = dialogsService;
        // Each command wraps a private handler; the timeout timer also executes
        // FretboardTapCommand or SelectAnswerCommand directly with sentinel values.
        CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
        FretboardTapCommand = new LockAsyncCommand<FretboardLocation>(ExecuteFretboardTapCommand);
        SelectAnswerCommand = new LockAsyncCommand<TrainerAnswer>(ExecuteSelectAnswerCommand);
        SoundCommand = new LockCommand(ExecuteSoundCommand);
        ResetCommand = new LockAsyncCommand(ExecuteResetCommand);
        ReplayQuestionSoundCommand = new LockAsyncCommand(ExecuteReplayQuestionSoundCommand);
    }

    public LockDelayAsyncCommand CloseCommand { get; }
    public LockAsyncCommand<FretboardLocation> FretboardTapCommand { get; }
    public LockAsyncCommand<TrainerAnswer> SelectAnswerCommand { get; }
    public LockCommand SoundCommand { get; }
    public LockAsyncCommand ResetCommand { get; }
    public LockAsyncCommand ReplayQuestionSoundCommand { get; }

    public int Wins
    {
        get => _wins;
        set
        {
            // WinsPercentage depends on both counters, so each setter raises its change whenever
            // SetProperty reports a new value.
            if (SetProperty(ref _wins, value))
                RaisePropertyChanged(nameof(WinsPercentage));
        }
    }

    public int QuestionNumber
    {
        get => _questionNumber;
        set
        {
            if (SetProperty(ref _questionNumber, value))
                RaisePropertyChanged(nameof(WinsPercentage));
        }
    }

    /// <summary>
    /// Share of questions answered correctly, guarded against division by zero before the first
    /// question; for example 3 wins over 4 questions gives 0.75 * 100 = 75.
    /// </summary>
    public double WinsPercentage => (QuestionNumber > 0 ? (double)Wins / QuestionNumber : 0) * 100;

    public bool IsAnswerTimeoutEnabled
    {
        get => _isAnswerTimeoutEnabled;
        set => SetProperty(ref _isAnswerTimeoutEnabled, value);
    }

    public TimeSpan TimeLeft
    {
        get => _timeLeft;
        set => SetProperty(ref _timeLeft, value);
    }
    
    public float TimeLeftPercentage
    {
        get => _timeLeftPercentage;
        set => SetProperty(ref _timeLeftPercentage, value);
    }
    
    public TimeSpan AverageCorrectAnswerTime
    {
        get => _averageCorrectAnswerTime;
        set => SetProperty(ref _averageCorrectAnswerTime, value);
    }

    public string Question
    {
        get => _question;
        set => SetProperty(ref _question, value);
    }

    public IEnumerable<TrainerAnswer> Answers
    {
        get => _answers;
        set => SetProperty(ref _answers, value);
    }

    public bool IsAnswerResultCorrect
    {
        get => _isAnswerResultCorrect;
        set => SetProperty(ref _isAnswerResultCorrect, value);
    }

    public bool IsAnswerTimeout
    {
        get => _isAnswerTimeout;
        set => SetProperty(ref _isAnswerTimeout, value);
    }

    public bool IsAnswerResultRevealed
    {
        get => _isAnswerResultRevealed;
        set => SetProperty(ref _isAnswerResultRevealed, value);
    }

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
    
    public bool IsSoundEnabled
    {
        get => _isSoundEnabled;
        set => SetProperty(ref _isSoundEnabled, value);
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

    public IEnumerable<FretboardLocationOverlay>? FretLocationOverlays
    {
        get => _fretLocationOverlays;
        set => SetProperty(ref _fretLocationOverlays, value);
    }

    public IEnumerable<int>? OneDotFrets
    {
        get => _oneDotFrets;
        set => SetProperty(ref _oneDotFrets, value);
    }

    public IEnumerable<int>? TwoDotFrets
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

    public NotesType NotesType
    {
        get => _notesType;
        set => SetProperty(ref _notesType, value);
    }

    public IntervalsType IntervalsType
    {
        get => _intervalsType;
        set => SetProperty(ref _intervalsType, value);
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
    /// Subclass hooks: IsQuestionAsked gates every answer path, IsAnswerValid can discard a tap
    /// before it is counted, and IsCompositAnswerCorrect reports whether a question needing several
    /// correct taps is complete; by default every tap is accepted and every question counts as
    /// complete.
    /// </summary>
    public abstract bool IsNoteTrainer { get; }
    public abstract bool IsFindTrainer { get; }
    protected virtual bool IsAnswerCorrect(TrainerAnswer answer) => false;
    protected virtual bool IsAnswerCorrect(FretboardLocation tapLocation) => false;
    protected abstract void InitializeGame();
    protected abstract void AskQuestion();
    protected abstract bool IsQuestionAsked();
    protected virtual Task PlayQuestionSound() => Task.CompletedTask;
    protected virtual Task PlayAnswerSound(TrainerAnswer answer) => Task.CompletedTask;
    protected virtual Task PlayAnswerSound(FretboardLocation tapLocation) => Task.CompletedTask;
    protected virtual void RevealAnswer(TrainerAnswer answer) { }
    protected virtual void RevealAnswer(FretboardLocation tapLocation, bool isAnswerCorrect) { }
    protected virtual void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect) { }
    protected virtual bool IsAnswerValid(FretboardLocation tapLocation) => true;
    protected virtual bool IsCompositAnswerCorrect() => true;

    /// <summary>
    /// Builds per-note location lists as GetNoteLocations does, then attaches a random retriever to
    /// each so subclasses can draw question locations spread across the board.
    /// </summary>
    protected List<NoteLocationsWithRandomRetriever> GetNoteLocationWithRandomRetiever(IEnumerable<NoteWithEnharmonic> notes)
    {
        var notesWithLocations = GetNoteLocations<NoteLocationsWithRandomRetriever>(notes);

        notesWithLocations.ForEach(x => x.GenerateRandomRetriever());

        return notesWithLocations;
    }

    /// <summary>
    /// Scans the training area fret by fret and, within each fret, string by string, collecting
    /// every location whose note offset matches a selected note. The first match for an offset
    /// creates one entry per selected note with that offset, so two spellings of one pitch, such as
    /// C# and Db, each get an entry, and every later location with that offset is added to all of
    /// them.
    /// </summary>
    protected List<T> GetNoteLocations<T>(IEnumerable<NoteWithEnharmonic>? notes)
        where T : NoteLocations, new()
    {
        var noteWithLocations = new List<T>();
        for (int fret = StartFret; fret <= EndFret; fret++)
        {
            for (int str = StartString; str <= EndString; str++)
            {
                if (notes == null || notes.Any(x => x.ToOffset() == FretboardNotes[str][fret].Note))
                {
                    // Entries are matched by offset rather than by spelling, which is why a
                    // location goes to every spelling already present.
                    var notesWithLocation = noteWithLocations.Where(x => x.NoteWithEnharmonic.ToOffset() == FretboardNotes[str][fret].Note).ToList();
                    if (notesWithLocation.Count == 0)
                    {
                        notesWithLocation = notes?.Where(x => x.ToOffset() == FretboardNotes[str][fret].Note)
                            .Select(x => new T { Locations = new List<FretboardNote>(), NoteWithEnharmonic = x })
                            .ToList();
                        noteWithLocations.AddRange(notesWithLocation!);
                    }
                
                    foreach (var noteWithLocation in notesWithLocation!)
                    {
                        // Each location records fret, string, note offset and octave from the note
                        // grid, in scan order with the lowest fret first.
                        noteWithLocation.Locations.Add(new()
                        {
                            Fret = fret,
                            String = str,
                            Note = FretboardNotes[str][fret].Note,
                            Octave = FretboardNotes[str][fret].Octave
                        });
                    }
                }
            }
        }

        return noteWithLocations;
    }

    /// <summary>
    /// Reads game options from navigation parameters; a missing key leaves the current default in
    /// place.
    /// </summary>
    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        if (parameters.TryGetValue("nextQuestionOnlyOnCorrectAnswer", out bool nextQuestionOnlyOnCorrectAnswer))
            NextQuestionOnlyOnCorrectAnswer = nextQuestionOnlyOnCorrectAnswer;

        if (parameters.TryGetValue("startFret", out int startFret))
            StartFret = startFret;

        if (parameters.TryGetValue("endFret", out int endFret))
            EndFret = endFret;

        if (parameters.TryGetValue("startString", out int startString))
            StartString = startString;

        if (parameters.TryGetValue("endString", out int endString))
            EndString = endString;

        if (parameters.TryGetValue("isAnswerTimeoutEnabled", out bool isAnswerTimeoutEnabled))
            IsAnswerTimeoutEnabled = isAnswerTimeoutEnabled;

        if (parameters.TryGetValue("answerTimeout", out int answerTimeout))
            _answerTimeOut = TimeSpan.FromSeconds(answerTimeout);

        if (IsAnswerTimeoutEnabled)
        {
            // The answer timer fires once per question after the full limit, while the time-left
            // timer repeats every 100 ms to refresh the countdown display.
            _answerTimeoutTimer = _timerService.Create();
            _answerTimeoutTimer.Interval = _answerTimeOut;
            _answerTimeoutTimer.IsRepeating = false;
            _answerTimeoutTimer.Tick += AnswerTimeoutTimerElapsed;
            _timeLeftTimer = _timerService.Create();
            _timeLeftTimer.Interval = TimeSpan.FromMilliseconds(100);
            _timeLeftTimer.IsRepeating = true;
            _timeLeftTimer.Tick += TimeLeftTimerElapsed;
        }
    }

    /// <summary>
    /// Coming back through back navigation leaves the running game untouched; otherwise settings
    /// load, unused locations are masked and the subclass prepares its game.
    /// </summary>
    public override async void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);
        if (parameters.NavigationMode == NavigationMode.Back)
            return;

        IsBusy = true;
        
        await Initialize();

        // MaskNotUsedFrets needs the overlays created in Initialize, and InitializeGame needs
        // FretboardNotes and the bounds, so this order must hold.
        MaskNotUsedFrets();
        InitializeGame();
        
        IsBusy = false;

        await _dialogsService.ShowMessage(
            "Game",
            "Are you ready?",
            "Start",
            false);

        // Awaiting the dialog holds the first question and the countdown until the player presses
        // Start.
        await AskQuestionWithSoundAndTimer();
    }

    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);
        
        // Stopping without clearing keeps the last time-left value on screen; together with
        // _leftThePage this stops a late timer tick from acting.
        if (parameters.NavigationMode == NavigationMode.Back && IsAnswerTimeoutEnabled)
        {
            _leftThePage = true;
            StopTimeoutTimer(false);
        }
    }

    /// <summary>
    /// Zoom is stored per number of strings in the tuning, matching how ApplyZoom reads it back.
    /// </summary>
    public void SaveZoom()
    {
        _settingsService.SetTrainerZoomForNumberOfStrings(_tuning.StringNotes.Count(), Zoom);
    }

    /// <summary>
    /// Collects each note offset in the inclusive area once, in first-seen order, scanning string
    /// by string and fret by fret within each string.
    /// </summary>
    protected IEnumerable<NoteOffset> GetDistinctNotesInArea(int startFret, int endFret, int startString, int endString)
    {
        var distinctNotes = new List<NoteOffset>();
        for (int i = startString; i <= endString; i++)
            for (int j = startFret; j <= endFret; j++)
                if (!distinctNotes.Contains(FretboardNotes[i][j].Note))
                    distinctNotes.Add(FretboardNotes[i][j].Note);

        return distinctNotes;
    }
    
    /// <summary>
    /// Only markers inside the training area are hidden; markers outside it keep their state.
    /// RefreshMarkers then raises a change for the whole collection after the item flags are set.
    /// </summary>
    protected void HideAllMarkers()
    {
        Markers
            .Where(x => x.Fret >= StartFret
                        && x.Fret <= EndFret 
                        && x.String >= StartString 
                        && x.String <= EndString)
            .ForEach(x => x.IsVisible = false);
        RefreshMarkers();
    }
    
    protected void RefreshMarkers()
    {
        RaisePropertyChanged(nameof(Markers));
    }
    
    /// <summary>
    /// An overlay is shown outside the training area and hidden inside it, leaving only the used
    /// part of the board uncovered; with frets 0–5 and strings 0–2, the overlay at fret 7, string 1
    /// is visible.
    /// </summary>
    protected void MaskNotUsedFrets()
    {
        foreach (var overlay in FretLocationOverlays!)
        {
            overlay.IsVisible = overlay.Fret < StartFret || overlay.Fret > EndFret ||
                                overlay.String < StartString || overlay.String > EndString;
        }
    }

    /// <summary>
    /// Starts from the settings' static note list indexed by note offset and replaces each offset
    /// covered by the selected notes, so the shown names match the spellings in play. When several
    /// selected notes share an offset, ordering by negated Enharmonic picks the one with the
    /// largest Enharmonic value. The result holds one display name per offset, formatted by
    /// NotesType.
    /// </summary>
    protected List<string> CreateNotesMap(IEnumerable<NoteWithEnharmonic> selectedNotes)
    {
        var staticNotes = _settingsService.StaticNotes.ToList();
        List<IGrouping<NoteOffset, NoteWithEnharmonic>> notesByOffsets = selectedNotes
            .GroupBy(x => x.ToOffset())
            .ToList();

        foreach (var noteType in notesByOffsets)
        {
            staticNotes[(int)noteType.Key] = noteType.OrderBy(x => -x.Enharmonic).First();
        }
        
        return staticNotes.Select(x => NotesType.GetNameForNote(x)).ToList();
    }

    /// <summary>
    /// Each selected interval overwrites the static entry at its offset; if two selected intervals
    /// share an offset, the later one in the sequence wins.
    /// </summary>
    protected List<string> CreateIntervalsMap(IEnumerable<IntervalWithEnharmonic> selectedIntervals)
    {
        var staticIntervals = _settingsService.StaticIntervals.ToList();

        foreach (var interval in selectedIntervals)
        {
            staticIntervals[(int)interval.ToOffset()] = interval;
        }
        
        return staticIntervals.Select(x => IntervalsType.GetNameForInterval(x)).ToList();
    }
    
    /// <summary>
    /// ApplyZoom and the string loop read _tuning, and the overlay coloring needs the overlays made
    /// by InitializeFretboard, so these steps cannot be reordered. The note player is loaded here
    /// only if sound is already on; ExecuteSoundCommand loads it when sound is turned on later.
    /// </summary>
    private async Task Initialize()
    {
        IsZoomEnabled = _settingsService.IsZoomEnabled;
        _tuning = await _tuningService.GetTuning(_settingsService.SelectedTuningId);
        if (_settingsService.IsTrainerSoundEnabled)
            _notePlayerService.Load(_tuning.Instrument);        
        NumberOfFrets = _settingsService.NumberOfFrets;
        NotesType = _settingsService.NotesType;
        IntervalsType = _settingsService.IntervalsType;
        MarkerSizeScale = _settingsService.MarkerSizeScale;
        ShowFretboardFretNumbers = _settingsService.ShowFretboardFretNumbers;
        InlaysType = _settingsService.InlaysType;
        FretInlayRadius = _settingsService.FretInlayRadius;
        IsFretDistanceEven = _settingsService.IsFretsDistanceEven;
        HalfStringFret = _settingsService.HalfStringFret;
        ApplyZoom();
        InitializeFretboard(NumberOfFrets, _tuning);
        OneDotFrets = _settingsService.OneDotFrets;
        TwoDotFrets = _settingsService.TwoDotFrets;
        IsSoundEnabled = _settingsService.IsTrainerSoundEnabled;
        _scalePalette = await _scalePaletteService.GetScalePalette(_settingsService.SelectedScalePaletteId);
        var fretboardPalette = await _fretboardPaletteService.GetFretboardPalette(_settingsService.SelectedFretboardPaletteId);
        FretboardPalette = fretboardPalette;
        var numberOfStrings = _tuning.StringNotes.Count();
        var fretboardStrings = new List<FretboardString>();
        // One gauge and one palette color per string are read by index, so both sources need at
        // least as many entries as the tuning has strings.
        var gauges = _settingsService.IsAllStringsSameGauge ? AppConstants.StringsEqualGauges : AppConstants.StringsGauges;
        for (int i = 0; i < numberOfStrings; i++)
        {
            fretboardStrings.Add(new()
            {
                IsVisible = true,
                Gauge = gauges[i],
                Color = FretboardPalette.StringColors.ElementAt(i),
            });
        }
        FretboardStrings = fretboardStrings;
        FretLocationOverlays!.ForEach(x => x.Color = FretboardPalette.FretMarkerColor);
        IsLefty = _settingsService.IsLefty;
        // Drawing is allowed only once strings, palette and markers are ready.
        CanDrawFretboard = true;
        UpdateMarkers();
    }

    /// <summary>
    /// Creates one marker and one fill overlay per fretboard location, so both collections match
    /// the note grid location for location.
    /// </summary>
    private void InitializeFretboard(int numberOfFrets, Tuning tuning)
    {
        FretboardNotes = _fretboardService.GenerateFretboardNotes<FretboardNoteWithInterval>(numberOfFrets, tuning.StringNotes);
        Markers = FretboardNotes.SelectMany(x => x)
            .Select(x => new Marker { Fret = x.Fret, String = x.String })
            .ToList();
        FretLocationOverlays = FretboardNotes.SelectMany(x => x)
            .Select(x => new FretboardLocationOverlay
            {
                Fret = x.Fret,
                String = x.String,
                Type = FretboardLocationOverlayType.Fill
            })
            .ToList();
    }

    private void ApplyZoom()
    {
        Zoom = _settingsService.GetTrainerZoomForNumberOfStrings(_tuning.StringNotes.Count());
    }

    /// <summary>
    /// Gives every marker the text and success colors and the background shape chosen in settings;
    /// visibility is left to the subclasses.
    /// </summary>
    private void UpdateMarkers()
    {
        foreach (var marker in Markers)
        {
            marker.TextColor = MarkerTextColor;
            marker.Color = MarkerSuccessColor;
            marker.Background = _settingsService.NoteMarkerCircle
                ? MarkerBackgroundType.Circle
                : MarkerBackgroundType.Square;
        }

        RefreshMarkers();
    }

    private async Task ExecuteCloseCommand()
    {
        await _navigationService.GoBackAsync();
    }

    /// <summary>
    /// _canReset brackets the handler so a reset cannot interleave with an answer that is still
    /// being revealed.
    /// </summary>
    private async Task ExecuteFretboardTapCommand(FretboardLocation tapLocation)
    {
        _canReset = false;
        
        await OnTap(tapLocation);

        _canReset = true;
    }

    private async Task ExecuteSelectAnswerCommand(TrainerAnswer answer)
    {
        _canReset = false;
        
        await OnAnswerSelected(answer);
        
        _canReset = true;
    }

    /// <summary>
    /// Ignored while an answer is in progress; otherwise it clears the countdown and all statistics
    /// and asks a fresh question.
    /// </summary>
    private async Task ExecuteResetCommand()
    {
        if (!_canReset)
            return;
        
        if (IsAnswerTimeoutEnabled)
            StopTimeoutTimer(true);

        Wins = 0;
        QuestionNumber = 0;
        _correctAnswersTimeSum = TimeSpan.Zero;
        AverageCorrectAnswerTime = TimeSpan.Zero;
        
        await AskQuestionWithSoundAndTimer();
    }

    /// <summary>
    /// The choice is saved to settings and reported to telemetry; the instrument is loaded on
    /// switch-on because Initialize skips loading while sound is off.
    /// </summary>
    private void ExecuteSoundCommand()
    {
        IsSoundEnabled = !IsSoundEnabled;
        _settingsService.IsTrainerSoundEnabled = IsSoundEnabled;
        
        if(IsSoundEnabled)
            _notePlayerService.Load(_tuning.Instrument);
        
        _telemetryService.TrackProperty("IsTrainerSoundEnabled", IsSoundEnabled.ToString());
    }

    /// <summary>
    /// Used by the replay command and by taps in trainers that are not find trainers.
    /// </summary>
    private async Task ExecuteReplayQuestionSoundCommand()
    {
        if (!IsQuestionAsked())
            return;
        if (!IsSoundEnabled)
            return;

        await PlayQuestionSound();
    }

    /// <summary>
    /// Handles a chosen answer or the timeout sentinel; QuestionNumber is incremented for both, so
    /// a timeout counts as a missed question.
    /// </summary>
    private async Task OnAnswerSelected(TrainerAnswer answer)
    {
        if(_leftThePage)
            return;
        if(!IsQuestionAsked())
            return;
        QuestionNumber++;
        // On timeout the result shows as wrong with the timeout flag, then the next question
        // follows regardless of NextQuestionOnlyOnCorrectAnswer.
        if (answer is TimeoutTrainerAnswer)
        {
            StopTimeoutTimer(true);
            IsAnswerResultCorrect = false;
            IsAnswerTimeout = true;
            IsAnswerResultRevealed = true;
            await Task.Delay(DelayBetweenAnswers);
            IsAnswerResultRevealed = false;
            await AskQuestionWithSoundAndTimer();
        }
        else
        {
            answer.IsCorrect = IsAnswerCorrect(answer);
            if (answer.IsCorrect)
            {
                Wins++;
                // Wins is incremented first, so RecordCorrectAnswerTime divides by at least 1.
                RecordCorrectAnswerTime();
            }
            // With NextQuestionOnlyOnCorrectAnswer and a wrong answer, the countdown keeps running
            // and the answer is not revealed, so the player can try again.
            if (!NextQuestionOnlyOnCorrectAnswer || answer.IsCorrect)
            {
                StopTimeoutTimer(false);
                RevealAnswer(answer);
            }
            IsAnswerResultCorrect = answer.IsCorrect;
            IsAnswerTimeout = false;
            IsAnswerResultRevealed = true;
            answer.IsHighlighted = true;
            if (IsSoundEnabled)
                await PlayAnswerSound(answer);
            await Task.Delay(DelayBetweenAnswers);
            answer.IsHighlighted = false;
            IsAnswerResultRevealed = false;
            // Checked after the delay, so if the limit ran out during the reveal the countdown is
            // cleared and a new question is asked without waiting for the timer. Example: 15 s
            // limit and a wrong answer at 14.8 s; after 600 ms, 15.4 s have passed and IsTimeout
            // is true.
            var isTimeout = IsTimeout();
            if (isTimeout)
                StopTimeoutTimer(true);
            if (!NextQuestionOnlyOnCorrectAnswer || isTimeout || IsAnswerResultCorrect)
                await AskQuestionWithSoundAndTimer();
        }
    }
    
    /// <summary>
    /// Tap handling for find trainers; in other trainers a tap only replays the question sound.
    /// </summary>
    private async Task OnTap(FretboardLocation tapLocation)
    {
        if(_leftThePage)
            return;
        if (!IsFindTrainer)
        {
            await ExecuteReplayQuestionSoundCommand();            
            return;
        }
        if(!IsQuestionAsked())
            return;
        if (tapLocation is TimeoutFretboardLocation)
        {
            QuestionNumber++;
            StopTimeoutTimer(true);
            IsAnswerResultCorrect = false;
            IsAnswerTimeout = true;
            IsAnswerResultRevealed = true;
            await Task.Delay(DelayBetweenAnswers);
            IsAnswerResultRevealed = false;
            await AskQuestionWithSoundAndTimer();
        }
        else
        {
            // Taps outside the training area, or rejected by IsAnswerValid, are ignored without
            // counting a question.
            if (tapLocation.Fret < StartFret || tapLocation.Fret > EndFret
                                              || tapLocation.String < StartString 
                                              || tapLocation.String > EndString)
            {
                return;
            }
            if(!IsAnswerValid(tapLocation))
                return;
            QuestionNumber++;
            IsAnswerResultCorrect = IsAnswerCorrect(tapLocation);
            if (IsAnswerResultCorrect)
            {
                Wins++;
            }
            RevealAnswer(tapLocation, IsAnswerResultCorrect);
            IsAnswerTimeout = false;
            IsAnswerResultRevealed = true;
            // A correct tap on a question needing several locations counts as a win, but records
            // time and stops the countdown only once IsCompositAnswerCorrect reports the question
            // complete.
            var isCompositeAnswerCorrect = IsCompositAnswerCorrect();
            if (IsAnswerResultCorrect && isCompositeAnswerCorrect)
            {
                RecordCorrectAnswerTime();
            }
            // The countdown stops on a finished correct question, or on a wrong tap when wrong
            // answers also move on; with NextQuestionOnlyOnCorrectAnswer a wrong tap leaves it
            // running.
            if ((!NextQuestionOnlyOnCorrectAnswer && !IsAnswerResultCorrect) 
                || (IsAnswerResultCorrect && isCompositeAnswerCorrect))
            {
                StopTimeoutTimer(false);
            }
            if(IsSoundEnabled)
                await PlayAnswerSound(tapLocation);
            await Task.Delay(DelayBetweenAnswers);
            IsAnswerResultRevealed = false;
            // HideAnswer runs after the reveal delay so the subclass can undo what RevealAnswer
            // showed for this tap.
            HideAnswer(tapLocation, IsAnswerResultCorrect);
            var isTimeout = IsTimeout();
            if (isTimeout)
                StopTimeoutTimer(true);
            // A new question follows a finished correct question, a wrong tap when wrong answers
            // move on, or an expired limit.
            if ((!NextQuestionOnlyOnCorrectAnswer && !IsAnswerResultCorrect) 
                || (IsAnswerResultCorrect && isCompositeAnswerCorrect) || isTimeout)
            {
                await AskQuestionWithSoundAndTimer();
            }
        }
    }

    /// <summary>
    /// The question sound is awaited before the clock starts, so answer time is measured from the
    /// end of playback.
    /// </summary>
    private async Task AskQuestionWithSoundAndTimer()
    {
        AskQuestion();
        if (IsSoundEnabled)
            await PlayQuestionSound();
        _questionAskedAt = DateTime.Now;
        StartTimeOutTimer();
    }

    private void StartTimeOutTimer()
    {
        if(!IsAnswerTimeoutEnabled)
            return;
        _answerTimeoutTimer?.Start();
        _timeLeftTimer?.Start();
    }

    /// <summary>
    /// Passing true zeroes the displayed countdown for a new question or a reset; passing false
    /// freezes it at the value reached.
    /// </summary>
    private void StopTimeoutTimer(bool clearTimeLeft)
    {
        if(!IsAnswerTimeoutEnabled)
            return;
        _answerTimeoutTimer?.Stop();
        _timeLeftTimer?.Stop();
        if (clearTimeLeft)
        {
            TimeLeft = TimeSpan.Zero;
            TimeLeftPercentage = 0;
        }
    }

    /// <summary>
    /// Uses wall-clock time rather than the timer, so it also catches a limit that expired during a
    /// delay.
    /// </summary>
    private bool IsTimeout()
    {
        return IsAnswerTimeoutEnabled && DateTime.Now - _questionAskedAt > _answerTimeOut;
    }

    /// <summary>
    /// Adds the time since the question was asked to the running sum; answers at 2 s and 4 s with
    /// Wins at 2 give an average of 3 s.
    /// </summary>
    private void RecordCorrectAnswerTime()
    {
        _correctAnswersTimeSum += DateTime.Now - _questionAskedAt;
        AverageCorrectAnswerTime = _correctAnswersTimeSum / Wins;
    }
    
    /// <summary>
    /// Sends the timeout through the same command as a user answer, with a sentinel value, so the
    /// handlers apply their usual guards and scoring.
    /// </summary>
    private void AnswerTimeoutTimerElapsed()
    {
        if (IsFindTrainer)
        {
            FretboardTapCommand.Execute(new TimeoutFretboardLocation());
        }
        else
        {
            SelectAnswerCommand.Execute(new TimeoutTrainerAnswer());
        }
    }

    /// <summary>
    /// TimeLeft counts down from the limit, but TimeLeftPercentage is the elapsed share: with a 15
    /// s limit and 6 s passed, TimeLeft is 9 s and the percentage is (15 − 9) / 15 * 100 = 40.
    /// </summary>
    private void TimeLeftTimerElapsed()
    {
        TimeLeft = _answerTimeOut - (DateTime.Now - _questionAskedAt);
        TimeLeftPercentage = (float)((_answerTimeOut - TimeLeft) / _answerTimeOut * 100);
    }
    
    /// <summary>
    /// Location list with a nested random retriever for drawing question locations.
    /// </summary>
    protected class NoteLocationsWithRandomRetriever : NoteLocations
    {
        public RandomItemRetrieverWithoutRepeats<FretboardNote> RandomRetriever { get; private set; }
    
        /// <summary>
        /// Builds three levels: locations grouped into blocks of 6 strings by 6 frets, each block
        /// split into cells of 3 by 3, and a leaf retriever per cell. For example, string 4, fret
        /// 13 falls in block (0, 2) and cell (1, 4). Must run before GetRandomLocation or
        /// ReplaceLocationsWithGeneratedWithRandomRetriever, which both read RandomRetriever.
        /// </summary>
        public void GenerateRandomRetriever()
        {
            RandomRetriever = new RandomItemRetrieverWithoutRepeats<FretboardNote>(
                Locations
                    .GroupBy(x => (x.String / 6, x.Fret / 6))
                    .Select(x => new RandomItemRetrieverWithoutRepeats<FretboardNote>(
                                x.GroupBy(y => (y.String / 3, y.Fret / 3))
                                    .Select(y => new RandomItemRetrieverWithoutRepeats<FretboardNote>(y.ToList(), false))
                                    .ToList()))
                    .ToList());
        }

        public FretboardNote GetRandomLocation() => RandomRetriever.GetNextItem();

        /// <summary>
        /// Replaces Locations with as many items as it held, each drawn from RandomRetriever, so
        /// later code reads locations in the drawn order.
        /// </summary>
        public void ReplaceLocationsWithGeneratedWithRandomRetriever()
        {
            var newLocations = new List<FretboardNote>();
            for (int i = 0; i < Locations.Count; i++)
            {
                newLocations.Add(RandomRetriever.GetNextItem());
            }

            Locations = newLocations;
        }
    }

    /// <summary>
    /// One note spelling with the fretboard locations where its pitch occurs in the training area.
    /// </summary>
    protected class NoteLocations
    {
        public NoteWithEnharmonic NoteWithEnharmonic { get; set; }
        public List<FretboardNote> Locations { get; set; }
    }
}
