/*
 * Runs a timed quiz for ear training. Subclasses supply the question, the answer check and the
 * sounds, while this base class runs the round loop, the scoring and the optional answer timeout.
 * On forward navigation it loads the selected tuning's instrument into the note player, calls
 * InitializeGame, waits for the start dialog, then asks the first question. Each selected answer
 * updates Wins and QuestionNumber, shows the result for a short delay and usually asks the next
 * question. The timers exist only if Initialize saw timeout enabled, and IsAnswerTimeoutEnabled
 * guards every timer call.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using Sentry;
using Timer = GuitarFretboard.Services.Timers.ITimer;

namespace GuitarFretboard.ViewModels.EarTrainer;

abstract class EarTrainerBaseViewModel : BaseViewModel
{
    /// <summary>
    /// Milliseconds the answer result stays revealed before it is hidden and the round moves on.
    /// </summary>
    protected const int DelayBetweenAnswers = 600;
    protected const int DelayBetweenIntervalNotes = 500;
    
    protected readonly INotePlayerService _notePlayerService;
    protected readonly ISettingsService _settingsService;

    readonly ITuningService _tuningService;
    readonly ITimerService _timerService;
    readonly IDialogsService _dialogsService;

    bool _isAnswerTimeoutEnabled;
    Timer _answerTimeoutTimer;
    Timer _timeLeftTimer;
    /// <summary>
    /// Set only after the question sound has finished, so answer times and the countdown leave out
    /// playback.
    /// </summary>
    DateTime _questionAskedAt;
    TimeSpan _timeLeft;
    TimeSpan _averageCorrectAnswerTime;
    float _timeLeftPercentage;
    
    /// <summary>
    /// Set on back navigation while timeout is enabled and never cleared, so OnAnswerSelected
    /// ignores any later answer, including a timeout tick arriving after the page is gone.
    /// </summary>
    bool _leftThePage;
    int _wins;
    int _questionNumber;
    /// <summary>
    /// Sum of the times of all correct answers, divided by Wins for the average; cleared on reset.
    /// </summary>
    TimeSpan _correctAnswersTimeSum;
    string _question;
    bool _isAnswerResultCorrect;
    bool _isAnswerTimeout;
    bool _isAnswerResultRevealed;
    /// <summary>
    /// Starts false, so reset is ignored until the first answer has been fully handled, and is
    /// false again while each answer is processed.
    /// </summary>
    bool _canReset;
    IEnumerable<TrainerAnswer> _answers;
    string _leftAnswer;
    string _rightAnswer;
    string _topAnswer;
    bool _isAnswerIntervalAscending;
    bool _isIntervalAnswerRevealed;
    bool _isQuestionReplayEnabled;

    NotesType _notesType;
    IntervalsType _intervalsType;
        
    /// <summary>
    /// Default 15 seconds, replaced by the "answerTimeout" navigation parameter (in seconds) in
    /// Initialize.
    /// </summary>
    TimeSpan _answerTimeOut = TimeSpan.FromSeconds(15);

    protected Random Random { get; private set; } = new();

    public EarTrainerBaseViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        INotePlayerService notePlayerService,
        ITuningService tuningService,
        ISettingsService settingsService,
        ITimerService timerService,
        IDialogsService dialogsService)
        : base(navigationService, telemetryService)
    {
        _notePlayerService = notePlayerService;
        _tuningService = tuningService;
        _settingsService = settingsService;
        _timerService = timerService;
        _dialogsService = dialogsService;

        CloseCommand = new(ExecuteCloseCommand, 250);
        SelectAnswerCommand = new(ExecuteSelectAnswerCommand);
        ResetCommand = new(ExecuteResetCommand);
        PlayCommand = new(ExecutePlayCommand);
        QuestionReplayCommand = new(ExecuteQuestionReplayCommand);
            
        // The replay preference comes from settings and is written back each time
        // QuestionReplayCommand toggles it.
        IsQuestionReplayEnabled = _settingsService.IsEarTrainerQuestionReplayEnabled;
    }
        
    public override string ScreenName => "Fretboard ear trainer";
    public abstract bool IsNoteTrainer { get; }
    /// <summary>
    /// When true, a wrong answer within time keeps the same question open, with no reveal and the
    /// timer still running.
    /// </summary>
    protected bool NextQuestionOnlyOnCorrectAnswer { get; private set; }

    public LockDelayAsyncCommand CloseCommand { get; }
    public LockAsyncCommand<TrainerAnswer> SelectAnswerCommand { get; }
    public LockAsyncCommand ResetCommand { get; }
    public LockAsyncCommand PlayCommand { get; }
    public LockCommand QuestionReplayCommand { get; }

    public int Wins
    {
        get => _wins;
        set
        {
            // WinsPercentage derives from Wins and QuestionNumber, so both setters raise it.
            if (SetProperty(ref _wins, value))
            {
                RaisePropertyChanged(nameof(WinsPercentage));
            }
        }
    }
        
    public int QuestionNumber
    {
        get => _questionNumber;
        set
        {
            if (SetProperty(ref _questionNumber, value))
            {
                RaisePropertyChanged(nameof(WinsPercentage));
            }
        }
    }

    /// <summary>
    /// For example, 3 wins out of 4 questions gives 75; with no questions it gives 0 instead of
    /// dividing by zero.
    /// </summary>
    public double WinsPercentage => (QuestionNumber > 0 ? Wins / (double)QuestionNumber : 0) * 100;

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

    public bool IsAnswerResultRevealed
    {
        get => _isAnswerResultRevealed;
        set => SetProperty(ref _isAnswerResultRevealed, value);
    }

    public string LeftAnswer
    {
        get => _leftAnswer;
        set => SetProperty(ref _leftAnswer, value);
    }

    public string RightAnswer
    {
        get => _rightAnswer;
        set => SetProperty(ref _rightAnswer, value);
    }

    public string TopAnswer
    {
        get => _topAnswer;
        set => SetProperty(ref _topAnswer, value);
    }

    public bool IsAnswerIntervalAscending
    {
        get => _isAnswerIntervalAscending;
        set => SetProperty(ref _isAnswerIntervalAscending, value);
    }

    public bool IsIntervalAnswerRevealed
    {
        get => _isIntervalAnswerRevealed;
        set => SetProperty(ref _isIntervalAnswerRevealed, value);
    }

    public bool IsAnswerTimeout
    {
        get => _isAnswerTimeout;
        set => SetProperty(ref _isAnswerTimeout, value);
    }

    public bool IsQuestionReplayEnabled
    {
        get => _isQuestionReplayEnabled;
        set => SetProperty(ref _isQuestionReplayEnabled, value);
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

    /// <summary>
    /// Taken from the "maxAnswerOptions" parameter and left at 0 if it is absent.
    /// </summary>
    protected int MaxAnswerOptions { get; private set; }

    /// <summary>
    /// These four hooks are no-ops here; subclasses override the ones they need.
    /// </summary>
    protected virtual Task PlayQuestionSound()
    {
        return Task.CompletedTask;
    }
        
    protected virtual Task PlayAnswerSound(TrainerAnswer answer)
    {
        return Task.CompletedTask;
    }
        
    protected virtual void RevealAnswer(TrainerAnswer answer)
    {
    }

    protected virtual void HideAnswer()
    {
    }

    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        // Every parameter is optional, and a missing key keeps the current value.
        if (parameters.TryGetValue("nextQuestionOnlyOnCorrectAnswer", out bool nextQuestionOnlyOnCorrectAnswer))
        {
            NextQuestionOnlyOnCorrectAnswer = nextQuestionOnlyOnCorrectAnswer;
        }
            
        if (parameters.TryGetValue("isAnswerTimeoutEnabled", out bool isAnswerTimeoutEnabled))
        {
            IsAnswerTimeoutEnabled = isAnswerTimeoutEnabled;
        }

        if (parameters.TryGetValue("answerTimeout", out int seconds))
        {
            _answerTimeOut = TimeSpan.FromSeconds(seconds);
        }

        if (parameters.TryGetValue("maxAnswerOptions", out int maxAnswerOptions))
        {
            MaxAnswerOptions = maxAnswerOptions;
        }

        // "answerTimeout" is read above first because the one-shot timer's interval is copied from
        // _answerTimeOut here.
        if (IsAnswerTimeoutEnabled)
        {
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

    public override async void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);
            
        // Coming back to this page keeps the running game; only other navigation starts a new one.
        if (parameters.NavigationMode == NavigationMode.Back)
        {
            return;
        }

        // The instrument must be loaded before the first question sound plays.
        Tuning tuning = await _tuningService.GetTuning(_settingsService.SelectedTuningId);
        _notePlayerService.Load(tuning.Instrument);

        NotesType = _settingsService.NotesType;
        IntervalsType = _settingsService.IntervalsType;

        InitializeGame();
        // The first question, and with it the timer, waits until the user dismisses this dialog.
        await _dialogsService.ShowMessage("Game", "Are you ready?", "Start", false);
        await AskQuestionWithSoundAndTimer();
    }

    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);
            
        if (parameters.NavigationMode == NavigationMode.Back)
        {
            // The countdown stays visible (stop without clearing), and _leftThePage blocks answers
            // still pending.
            if (IsAnswerTimeoutEnabled)
            {
                _leftThePage = true;
                StopTimeoutTimer(false);
            }
        }
    }

    protected abstract void InitializeGame();

    protected abstract void AskQuestion();

    protected abstract bool IsQuestionAsked();

    protected abstract bool IsAnswerCorrect(TrainerAnswer answer);

    /// <summary>
    /// Walks chromatically from startNote for NumberOfNotesToIncluded steps and adds each included
    /// note whose offset matches the current step, with the current octave; the index is the step
    /// number, so excluded pitches leave gaps and enharmonic spellings of one pitch share an index.
    /// </summary>
    protected List<(int Index, NoteWithEnharmonicAndOctave Note)> GetNoteRangeWithIndex(NoteWithEnharmonicAndOctave startNote, NoteWithEnharmonicAndOctave endNote, IEnumerable<NoteWithEnharmonic> notesToInclude)
    {
        // Grouping by offset lets each step find all spellings of one pitch at once.
        List<IGrouping<NoteOffset, NoteWithEnharmonic>> notesToIncludeGroupedByOffset = notesToInclude.GroupBy(x => x.ToOffset()).OrderBy(x => x.Key).ToList();

        var notes = new List<(int Index, NoteWithEnharmonicAndOctave Note)>();

        int numberOfNotesToInclude = startNote.NumberOfNotesToIncluded(endNote);
        int octave = startNote.Octave;
        var offset = startNote.ToOffset();

        for (int i = 0; i < numberOfNotesToInclude; i++)
        {
            if (notesToIncludeGroupedByOffset.Any(x => x.Key == offset))
            {
                notes.AddRange(notesToIncludeGroupedByOffset.First(x => x.Key == offset).Select(x => (Index: i, Note: new NoteWithEnharmonicAndOctave { Note = x.Note, Enharmonic = x.Enharmonic, Octave = octave })));
            }

            // The octave rises once the walk passes B, before the offset wraps modulo 12.
            if (offset == NoteOffset.B)
            {
                octave++;
            }

            offset = (NoteOffset)((int)offset + 1).MathModulo(12);
        }

        return notes;
    }

    async Task ExecuteCloseCommand()
    {
        await _navigationService.GoBackAsync();
    }

    async Task ExecuteSelectAnswerCommand(TrainerAnswer answer)
    {
        // Blocks reset while this answer's reveal delay runs, so a reset cannot ask a second
        // question alongside the one asked at the end.
        _canReset = false;
        await OnAnswerSelected(answer);
        _canReset = true;
    }

    async Task ExecuteResetCommand()
    {
        if (!_canReset)
        {
            return;
        }

        if (IsAnswerTimeoutEnabled)
        {
            StopTimeoutTimer(true);
        }

        Wins = 0;
        QuestionNumber = 0;
        _correctAnswersTimeSum = TimeSpan.Zero;
        await AskQuestionWithSoundAndTimer();
    }

    async Task OnAnswerSelected(TrainerAnswer answer)
    {
        if (_leftThePage)
        {
            return;
        }

        // Nothing is asked when no question fits the range, so answers are ignored.
        if (!IsQuestionAsked())
        {
            return;
        }
            
        // Counts every attempt, including timeouts and wrong retries, so retries lower
        // WinsPercentage.
        QuestionNumber++;

        // A timeout always counts as wrong, clears the countdown and moves to a new question,
        // whatever NextQuestionOnlyOnCorrectAnswer says.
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
                RecordCorrectAnswerTime();
            }

            // In retry mode a wrong answer leaves the timer running and the correct answer hidden.
            if (!NextQuestionOnlyOnCorrectAnswer || answer.IsCorrect)
            {
                StopTimeoutTimer(false);
                RevealAnswer(answer);
            }

            IsAnswerResultCorrect = answer.IsCorrect;
            IsAnswerTimeout = false;
            IsAnswerResultRevealed = true;

            answer.IsHighlighted = true;
            await PlayAnswerSound(answer);
            await Task.Delay(DelayBetweenAnswers);
            answer.IsHighlighted = false;

            IsAnswerResultRevealed = false;
    
            HideAnswer();
                
            // Checked by clock after the reveal delay: in retry mode the time may have run out
            // during that delay, and then the round still moves on.
            bool timeout = IsTimeout();
            if (timeout)
            {
                StopTimeoutTimer(true);
            }

            // Only a wrong answer in retry mode, with time left, keeps the current question.
            if (!NextQuestionOnlyOnCorrectAnswer || timeout || IsAnswerResultCorrect)
            {
                await AskQuestionWithSoundAndTimer();
            }
        }
    }
        
    async Task ExecutePlayCommand()
    {
        if (IsQuestionAsked())
        {
            await PlayQuestionSound();
        }
    }

    void ExecuteQuestionReplayCommand()
    {
        IsQuestionReplayEnabled = !IsQuestionReplayEnabled;
        _settingsService.IsEarTrainerQuestionReplayEnabled = IsQuestionReplayEnabled;
        _telemetryService.TrackProperty(nameof(_settingsService.IsEarTrainerQuestionReplayEnabled), IsQuestionReplayEnabled.ToString());
    }

    async Task AskQuestionWithSoundAndTimer()
    {
        AskQuestion();
        // A range that no question fits leaves nothing asked: no sound and no timer.
        if (!IsQuestionAsked())
            return;
        await PlayQuestionSound();
        // Stamped after the sound so neither the timeout nor the recorded answer time includes
        // playback.
        _questionAskedAt = DateTime.Now;
        StartTimeOutTimer();
    }

    void StartTimeOutTimer()
    {
        if (!IsAnswerTimeoutEnabled)
        {
            return;
        }

        _answerTimeoutTimer.Start();
        _timeLeftTimer.Start();
    }

    /// <summary>
    /// false keeps the last countdown on screen; true resets it to zero for a new round.
    /// </summary>
    void StopTimeoutTimer(bool clearTimeLeft)
    {
        if (!IsAnswerTimeoutEnabled)
        {
            return;
        }

        _answerTimeoutTimer.Stop();
        _timeLeftTimer.Stop();

        if (clearTimeLeft)
        {
            TimeLeft = TimeSpan.Zero;
            TimeLeftPercentage = 0;
        }
    }

    bool IsTimeout()
    {
        // For example, with a 15 second timeout and the question asked 16 seconds ago, this is
        // true.
        return IsAnswerTimeoutEnabled && DateTime.Now - _questionAskedAt > _answerTimeOut;
    }

    void RecordCorrectAnswerTime()
    {
        // Called only right after Wins++, so Wins is at least 1; answers of 2 s and 4 s give a sum
        // of 6 s and an average of 3 s.
        _correctAnswersTimeSum += DateTime.Now - _questionAskedAt;
        AverageCorrectAnswerTime = _correctAnswersTimeSum / Wins;
    }

    void AnswerTimeoutTimerElapsed()
    {
        // The timeout goes through the same command as a user answer, so it takes the same path in
        // OnAnswerSelected.
        SelectAnswerCommand.Execute(new TimeoutTrainerAnswer());
    }

    void TimeLeftTimerElapsed()
    {
        // With a 15 s timeout and 6 s elapsed, TimeLeft is 9 s and the percentage is (15 − 9) / 15
        // × 100 = 40, the share of time used.
        TimeLeft = _answerTimeOut - (DateTime.Now - _questionAskedAt);
        TimeLeftPercentage = (float)((_answerTimeOut - TimeLeft) / _answerTimeOut * 100);
    }
}
