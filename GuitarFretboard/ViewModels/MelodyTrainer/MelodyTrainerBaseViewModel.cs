/*
 * A shared view model for ear-training quizzes. It generates a melody inside a note range and
 * scale, maps the notes onto a row of question cells, and has the user answer each cell from a
 * small set of option slots. Subclasses supply the answer pool and decide, for each pair of
 * consecutive notes, which pool entries to offer and which one is correct. The base class handles
 * navigation parameters, scoring, demo limits for non-Pro users, and playback. Playback goes chord
 * progression, then a 500 ms timer, then the melody, then the replay timer, and repeats for as
 * long as question replay stays enabled.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using static GuitarFretboard.Services.MelodyGenerationService;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using GuitarFretboard.Services.Timers;
using static System.Math;

namespace GuitarFretboard.ViewModels.MelodyTrainer
{
    /// <summary>
    /// Base for the melody trainers. OnNavigatedTo must run before any command, because Questions,
    /// the answer pool and the option slots are only built there.
    /// </summary>
    abstract class MelodyTrainerBaseViewModel : BaseViewModel
    {
        protected readonly int[] _distances = [
            0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12
        ];
        
        /// <summary>
        /// Passed to PlayChordsSequentually each time the chord progression starts, both from the
        /// command and from the replay timer.
        /// </summary>
        private const int IntervalBetweenChords = 700;
        private const int ChordNotesBpm = 1600;
        private const int IntervalBetweenChordsAndMelody = 500;
        /// <summary>
        /// The root is moved to this octave before chord notes are built, so chords sound around
        /// octave 3 whatever octave the melody root is in.
        /// </summary>
        private const int RootNoteOctaveToGetChord = 3;

        protected readonly INoteTrackPlayerService _noteTrackPlayerService;
        protected readonly IMelodyGenerationService _melodyGenerationService;
        protected readonly IScaleService _scaleService;
        protected readonly ITimerService _timerService;
        protected readonly IDialogsService _dialogsService;
        protected readonly ISettingsService _settingsService;
        protected readonly IUIThreadDispatcher _uithreadDispatcher;
        protected readonly IPurchaseService _purchaseService;
        protected readonly INotePlayerService _notePlayerService;

        /// <summary>
        /// Generated melody. Entries can be null: InitializeGame drops them when mapping notes onto
        /// cells, and OnNotePlay ignores them, so only non-null notes advance the playing cell.
        /// </summary>
        private List<NoteOffsetWithOctave> _melody;
        private NoteWithEnharmonicAndOctave _rootNote;
        private List<MelodyTrainerAnswer> _answerPool;
        private List<MelodyTrainerAnswerOption> _answerOptions;
        /// <summary>
        /// Backs Questions; there is one entry per melody note, and entry 0 is the given first
        /// note.
        /// </summary>
        private List<MelodyTrainerQuestion> _selectedAnswers;
        /// <summary>
        /// Index of the cell whose options are shown. It starts at 1 because cell 0 is
        /// pre-answered, and it is null once no cell is selected, such as after results are
        /// revealed.
        /// </summary>
        private int? _selectedAnswerIndex;
        /// <summary>
        /// Number of option slots created once in OnNavigatedTo; it is also passed to the subclass
        /// as the maximum number of answers per question.
        /// </summary>
        private int _maxAnswerOptions;
        private bool _resultsRevealed;
        private bool _isQuestionReplayEnabled;
        private ITimer _questionReplayTimer;
        /// <summary>
        /// True when the current playback began with the chord progression; the replay timer reads
        /// it to repeat the same sequence.
        /// </summary>
        private bool _playChordsAndMelody;
        private bool _isMelodyPlaying;
        private bool _isChordProgressionPlaying;
        private int _bpm;
        private bool _isNextNoteOnlyWhenCurrentAnsweredCorrectly;
        private int _wins;
        private int _questionNumber;
        private bool _isRandomRhythm;
        private bool _isRandomRoot;
        private bool _isStartOnRoot;
        private IEnumerable<ScaleInfoWithRoot> _chordsOfScale;
        /// <summary>
        /// Root pitch offset for which _chordsOfScale was last computed, so scale chords are only
        /// recomputed when the root changes.
        /// </summary>
        private NoteOffset? _chordsForRoot;
        private RomanNumeralsChordProgression _chordProgression;
        /// <summary>
        /// One note list per chord of the progression, built from the root moved to octave 3.
        /// </summary>
        private List<List<NoteOffsetWithOctave>> _chords;
        /// <summary>
        /// One-shot 500 ms pause between the end of the chord progression and the start of the
        /// melody.
        /// </summary>
        private ITimer _chordToMelodyTimer;
        /// <summary>
        /// Sets both the number of question cells and the number of notes requested from the
        /// generator.
        /// </summary>
        private int _numberOfNotes;
        /// <summary>
        /// Index of the cell to mark as playing on the next note callback; reset to 0 each time the
        /// melody starts.
        /// </summary>
        private int _noteIndexPlaying;

        public abstract bool IsDirectional { get; }

        public abstract bool IsNoteTrainer { get; }

        /// <summary>
        /// Called once per navigation. The order of the returned list defines the indices that
        /// GetAnswerOptionsIndicesForQuestion returns and that ApplyAnswers reads.
        /// </summary>
        public abstract IEnumerable<MelodyTrainerAnswer> GetAnswerPool();

        /// <summary>
        /// Returns indices into answerPool for the options offered on a cell. InitializeGame sorts
        /// them ascending, so options appear in pool order. Slots beyond the returned count are
        /// hidden, and indices beyond the slot count are never shown.
        /// </summary>
        public abstract int[] GetAnswerOptionsIndicesForQuestion(
            NoteOffsetWithOctave previousNote,
            NoteOffsetWithOctave note,
            List<MelodyTrainerAnswer> answerPool,
            int maxNumberOfAnswers
        );

        /// <summary>
        /// Stored as CorrectAnswer on every cell from index 1, using the previous note and the
        /// cell's own note.
        /// </summary>
        public abstract MelodyTrainerAnswer GetCorrectAnswer(
            NoteOffsetWithOctave previousNote,
            NoteOffsetWithOctave note,
            List<MelodyTrainerAnswer> answersPool
        );

        /// <summary>
        /// Cell 0 is filled with this answer, and it is also recorded as that cell's correct
        /// answer.
        /// </summary>
        public abstract MelodyTrainerAnswer GetAnswerForFirstQuestion(
            NoteOffsetWithOctave note,
            List<MelodyTrainerAnswer> answerPool
        );

        

        protected MelodyTrainerBaseViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            INoteTrackPlayerService noteTrackPlayerService,
            IMelodyGenerationService melodyGenerationService,
            IScaleService scaleService,
            ITimerService timerService,
            IDialogsService dialogsService,
            ISettingsService settingsService,
            IUIThreadDispatcher uithreadDispatcher,
            IPurchaseService purchaseService,
            INotePlayerService notePlayerService
        ) : base(navigationService, telemetryService)
        {
            _noteTrackPlayerService = noteTrackPlayerService;
            _melodyGenerationService = melodyGenerationService;
            _scaleService = scaleService;
            _timerService = timerService;
            _dialogsService = dialogsService;
            _settingsService = settingsService;
            _uithreadDispatcher = uithreadDispatcher;
            _purchaseService = purchaseService;
            _notePlayerService = notePlayerService;

            // Both timers must exist before Bpm is assigned below, because the Bpm setter writes
            // _questionReplayTimer.Interval.
            _questionReplayTimer = _timerService.Create();
            _questionReplayTimer.IsRepeating = false;
            _questionReplayTimer.Tick += QuestionReplayTimer_Tick;

            _chordToMelodyTimer = _timerService.Create();
            _chordToMelodyTimer.IsRepeating = false;
            // Uses the same 500 ms value as the pause between chords and melody.
            _chordToMelodyTimer.Interval = TimeSpan.FromMilliseconds(500);
            _chordToMelodyTimer.Tick += ChordToMelodyTimer_Tick;

            IntervalsType = _settingsService.IntervalsType;
            NotesType = _settingsService.NotesType;
            IsQuestionReplayEnabled = _settingsService.IsMelodyTrainerReplayEnabled;
            // Goes through the setter, which also writes the value back to settings and sets the
            // replay pause to one beat.
            Bpm = _settingsService.MelodyTrainerBpm;

            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
            QuestionReplayCommand = new LockCommand(ExecuteQuestionReplayCommand);
            PlayMelodyCommand = new LockCommand(ExecutePlayMelodyCommand);
            PlayChordProgressionCommand = new LockCommand(ExecutePlayChordProgressionCommand);
            SelectBpmCommand = new LockDelayAsyncCommand(ExecuteSelectBpmCommand, 250);
            SelectAnswerCommand = new LockCommand<MelodyTrainerAnswerOption>(ExecuteSelectAnswerCommand);
            SelectAnswerCellCommand = new LockCommand<MelodyTrainerQuestion>(ExecuteSelectAnswerCellCommand);
            SubmitCommand = new LockCommand(ExecuteSubmitCommand);
            NextMelodyCommand = new LockDelayAsyncCommand(ExecuteNextMelodyCommand, 250);
        }

        #region Commands

        public LockDelayAsyncCommand CloseCommand { get; }

        public LockCommand QuestionReplayCommand { get; }

        public LockCommand PlayMelodyCommand { get; }

        public LockCommand PlayChordProgressionCommand { get; }

        public LockDelayAsyncCommand SelectBpmCommand { get; }

        public LockCommand<MelodyTrainerAnswerOption> SelectAnswerCommand { get; }

        public LockCommand<MelodyTrainerQuestion> SelectAnswerCellCommand { get; }

        public LockCommand SubmitCommand { get; }

        public LockDelayAsyncCommand NextMelodyCommand { get; }

        #endregion

        public IntervalsType IntervalsType { get; private set; }

        public NotesType NotesType { get; private set; }

        public List<MelodyTrainerAnswerOption> AnswerOptions
        {
            get => _answerOptions;
            set => SetProperty(ref _answerOptions, value);
        }

        public List<MelodyTrainerQuestion> Questions
        {
            get => _selectedAnswers;
            set => SetProperty(ref _selectedAnswers, value);
        }

        /// <summary>
        /// True only before reveal and once every cell except the first has an answer. For example,
        /// with four cells, answering cells 1, 2 and 3 enables submit, whatever happens with cell
        /// 0.
        /// </summary>
        public bool CanSubmit => !ResultsRevealed && Questions != null && Questions.All(x => x.Answer != null || x.IsFirst);

        /// <summary>
        /// Pro users can move on at any time; other users only after the current melody's results
        /// are revealed.
        /// </summary>
        public bool CanGenerateNextMelody => _purchaseService.IsPro || ResultsRevealed;

        public bool ResultsRevealed
        {
            get => _resultsRevealed;
            set
            {
                // Both derived flags depend on this value, so the bound views are told to refresh
                // them.
                if (SetProperty(ref _resultsRevealed, value))
                {
                    RaisePropertyChanged(nameof(CanGenerateNextMelody));
                    RaisePropertyChanged(nameof(CanSubmit));
                }
            }
        }

        public bool IsQuestionReplayEnabled
        {
            get => _isQuestionReplayEnabled;
            set => SetProperty(ref _isQuestionReplayEnabled, value);
        }

        public bool IsMelodyPlaying
        {
            get => _isMelodyPlaying;
            set => SetProperty(ref _isMelodyPlaying, value);
        }

        public bool IsChordProgressionPlaying
        {
            get => _isChordProgressionPlaying;
            set => SetProperty(ref _isChordProgressionPlaying, value);
        }

        public int Bpm
        {
            get => _bpm;
            set
            {
                // On a change the value is persisted and the replay pause is recomputed as four
                // sixteenth notes, which is one beat. At 100 BPM that is 60000 / 400 = 150 ms per
                // sixteenth, times 4 = 600 ms. At 90 BPM, 60000 / 360 truncates to 166, giving 664
                // ms.
                if (SetProperty(ref _bpm, value))
                {
                    _settingsService.MelodyTrainerBpm = value;
                    _questionReplayTimer.Interval = GetTimeSpanFor16thNotes(4);
                }
            }
        }

        /// <summary>
        /// When true, each answer is checked as soon as it is picked, the selection only moves
        /// forward after a correct pick, and tapping cells does not move the selection.
        /// </summary>
        public bool IsNextNoteOnlyWhenCurrentAnsweredCorrectly
        {
            get => _isNextNoteOnlyWhenCurrentAnsweredCorrectly;
            set => SetProperty(ref _isNextNoteOnlyWhenCurrentAnsweredCorrectly, value);
        }

        public int Wins
        {
            get => _wins;
            set
            {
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
        /// Wins as a percentage of attempts; for example, 3 wins out of 4 gives 75. It is 0 before
        /// any attempt, which avoids dividing by zero.
        /// </summary>
        public double WinsPercentage => (QuestionNumber > 0 ? (double) Wins / QuestionNumber : 0) * 100;

        public string RootNoteName => RootNote == null ? null : NotesType.GetNameForNote(RootNote);

        /// <summary>
        /// Lower bound of the note range, used for melody generation and for picking a random root.
        /// </summary>
        protected NoteWithEnharmonicAndOctave StartNote { get; private set; }

        /// <summary>
        /// Upper bound of the note range, used the same way as StartNote.
        /// </summary>
        protected NoteWithEnharmonicAndOctave EndNote { get; private set; }

        protected NoteWithEnharmonicAndOctave RootNote
        {
            get => _rootNote;
            private set
            {
                if (SetProperty(ref _rootNote, value))
                {
                    RaisePropertyChanged(nameof(RootNoteName));
                }
            }
        }

        protected IEnumerable<IntervalWithEnharmonic> Intervals { get; set; }

        protected MelodyTrainerAdditionalLabelType AdditionalLabelType { get; set; }

        /// <summary>
        /// Back navigation returns early so the game in progress is kept. Each parameter is
        /// optional, and a missing key leaves the current value. After reading them, the method
        /// builds chords, cells, the pool, its labels and the option slots, grants the day's demos,
        /// and finally starts a game.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.NavigationMode == NavigationMode.Back)
            {
                return;
            }

            if (parameters.TryGetValue("startNote", out NoteWithEnharmonicAndOctave startNote))
            {
                StartNote = startNote;
            }
            if (parameters.TryGetValue("endNote", out NoteWithEnharmonicAndOctave endNote))
            {
                EndNote = endNote;
            }
            if (parameters.TryGetValue("rootNote", out NoteWithEnharmonicAndOctave root))
            {
                RootNote = root;
            }
            if (parameters.TryGetValue("intervalsExclusiveByOffset", out IEnumerable<IntervalWithEnharmonic> intervals))
            {
                Intervals = intervals;
            }
            if (parameters.TryGetValue("numberOfNotes", out int numberOfNotes))
            {
                _numberOfNotes = numberOfNotes;
            }
            if (parameters.TryGetValue("isMelodyRandomRhythm", out bool isMelodyRandomRhythm))
            {
                _isRandomRhythm = isMelodyRandomRhythm;
            }
            if (parameters.TryGetValue("isRandomRoot", out bool isRandomRoot))
            {
                _isRandomRoot = isRandomRoot;
            }
            if (parameters.TryGetValue("isStartOnRoot", out bool isStartOnRoot))
            {
                _isStartOnRoot = isStartOnRoot;
            }
            if (parameters.TryGetValue("isNextNoteOnlyWhenCurrentAnswered", out bool isNextNoteOnlyWhenCurrentAnswered))
            {
                IsNextNoteOnlyWhenCurrentAnsweredCorrectly = isNextNoteOnlyWhenCurrentAnswered;
            }
            if (parameters.TryGetValue("maxAnswerOptions", out int maxAnswerOptions))
            {
                _maxAnswerOptions = maxAnswerOptions;
            }
            if (parameters.TryGetValue("additionalLabelType", out MelodyTrainerAdditionalLabelType additionalLabelType))
            {
                AdditionalLabelType = additionalLabelType;
            }
            if (parameters.TryGetValue("chordProgression", out RomanNumeralsChordProgression chordProgression))
            {
                _chordProgression = chordProgression;
            }
            // Reads the RootNote property and dereferences _chordProgression, so both the rootNote
            // and chordProgression parameters have to be supplied. With a random root,
            // InitializeGame rebuilds the chords again for each new root.
            InitializeChordProgression(RootNote, _chordProgression);

            InitializeAnswerCells(_numberOfNotes);
            _answerPool = GetAnswerPool().ToList();
            InitializePoolLabels(_answerPool);
            // Requires the intervals parameter; the option slots are created here once and
            // refilled for each selected cell.
            InitializeAnswers(Intervals.Select(x => x.ToOffset()).ToList(), _maxAnswerOptions);

            // The first opening on a new day grants that day's demo melodies; InitializeGame
            // and Next melody use them up.
            if (_settingsService.MelodyTrainerLastDateDemoMelodiesGranted < DateTime.Today)
            {
                _settingsService.MelodyTrainerNumberOfDemoMelodiesLeft = AppConstants.NumberOfDemoTrainerMelodiesPerDay;
                _settingsService.MelodyTrainerLastDateDemoMelodiesGranted = DateTime.Today;
            }

            // Runs after the demo grant, so the decrement inside InitializeGame is taken from
            // today's count.
            await InitializeGame();
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Playback is stopped only when the navigation mode is Back; in other modes, such as
            // going to the upgrade page, it is left running.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                StopPlaying();
            }
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync();
        }

        private void ExecuteQuestionReplayCommand()
        {
            // When turning replay off while the replay pause is pending, the timer is stopped and
            // the playing flags are cleared, because no further playback would start to clear
            // them.
            if (IsQuestionReplayEnabled)
            {
                if (_questionReplayTimer.IsRunning)
                {
                    _questionReplayTimer.Stop();
                    IsMelodyPlaying = false;
                    IsChordProgressionPlaying = false;
                }
            }
            IsQuestionReplayEnabled = !IsQuestionReplayEnabled;
            _settingsService.IsMelodyTrainerReplayEnabled = IsQuestionReplayEnabled;

            _telemetryService.TrackProperty(nameof(_settingsService.IsMelodyTrainerReplayEnabled), IsQuestionReplayEnabled.ToString());
        }

        /// <summary>
        /// Toggles melody-only playback. It does nothing before a melody exists, and starting it
        /// clears the chords-first mode so replays repeat only the melody.
        /// </summary>
        private void ExecutePlayMelodyCommand()
        {
            if (_melody == null)
            {
                return;
            }

            if (IsMelodyPlaying)
            {
                StopPlaying();
            }
            else
            {
                _playChordsAndMelody = false;
                StartPlayingMelody();
            }
        }

        /// <summary>
        /// Plays the chord progression and then the melody. Both flags are set because the melody
        /// follows: ChordsFinishedPlaying starts the 500 ms timer, which then starts the melody.
        /// </summary>
        private void ExecutePlayChordProgressionCommand()
        {
            if (_chords == null)
            {
                return;
            }

            if (IsChordProgressionPlaying)
            {
                StopPlaying();
            }
            else
            {
                if (IsMelodyPlaying)
                {
                    StopPlaying();
                }

                IsChordProgressionPlaying = true;
                IsMelodyPlaying = true;
                _playChordsAndMelody = true;
                _noteTrackPlayerService.PlayChordsSequentually(_chords, IntervalBetweenChords, 37, ChordsFinishedPlaying);
            }
        }

        private async Task ExecuteSelectBpmCommand()
        {
            // Null means the list was dismissed. A chosen option goes through int.Parse, which
            // throws if the text is not an integer.
            string bpm = await _dialogsService.ShowActionList(AppConstants.BpmOptions);
            if (bpm == null)
            {
                return;
            }
            Bpm = int.Parse(bpm);
        }

        /// <summary>
        /// Writes the picked answer into the selected cell and lets the subclass react, then moves
        /// on. In strict mode every pick counts as an attempt: a wrong answer keeps the same cell
        /// selected for a retry, and a right one advances or, on the last cell, reveals results.
        /// For example, a wrong then a right pick on cell 1 gives QuestionNumber 2, Wins 1 and 50%.
        /// </summary>
        private void ExecuteSelectAnswerCommand(MelodyTrainerAnswerOption answerOption)
        {
            if (_selectedAnswerIndex == null)
            {
                return;
            }

            Questions[_selectedAnswerIndex.Value].Answer = answerOption.Answer;
            Questions[_selectedAnswerIndex.Value].Equivalents = answerOption.Answer.Equivalents;

            UpdateQuestionsOnQuestionAnswer(RootNote, Questions[_selectedAnswerIndex.Value]);

            if (IsNextNoteOnlyWhenCurrentAnsweredCorrectly)
            {
                QuestionNumber++;
                int answeredIndex = _selectedAnswerIndex.Value;
                Questions[answeredIndex].IsHighlighted = true;
                if (Questions[answeredIndex].IsCorrect)
                {
                    Wins++;
                    if (_selectedAnswerIndex.Value != Questions.Count - 1)
                    {
                        _selectedAnswerIndex++;
                        UpdateSelectedAnswerSelection(Questions, _selectedAnswerIndex.Value);
                    }
                    else
                    {
                        _selectedAnswerIndex = null;
                        Questions.ForEach(x => x.IsSelected = false);
                        ResultsRevealed = true;
                    }
                }
            }
            else
            {
                // Otherwise the selection moves to the next cell. From the last cell it jumps back
                // to the first unanswered cell after cell 0, or clears the selection when none is
                // left.
                if (_selectedAnswerIndex.Value != Questions.Count - 1)
                {
                    _selectedAnswerIndex++;
                    UpdateSelectedAnswerSelection(Questions, _selectedAnswerIndex.Value);
                }
                else
                {
                    if (Questions.Any(x => !x.IsFirst && x.Answer == null))
                    {
                        _selectedAnswerIndex = Questions.FindIndex(x => !x.IsFirst && x.Answer == null);
                        UpdateSelectedAnswerSelection(Questions, _selectedAnswerIndex.Value);
                    }
                    else
                    {
                        _selectedAnswerIndex = null;
                        Questions.ForEach(x => x.IsSelected = false);
                    }
                }

                RaisePropertyChanged(nameof(CanSubmit));
            }
        }

        /// <summary>
        /// Plays the tapped note only while nothing else is playing. The selection cannot be moved
        /// in strict mode or after reveal, and cell 0 is never selectable because it is given.
        /// </summary>
        private void ExecuteSelectAnswerCellCommand(MelodyTrainerQuestion question)
        {
            if (!IsMelodyPlaying && !IsChordProgressionPlaying)
            {
                _notePlayerService.PlayNote(question.Note.Note, question.Note.Octave);
            }

            if (IsNextNoteOnlyWhenCurrentAnsweredCorrectly)
            {
                return;
            }

            if (ResultsRevealed)
            {
                return;
            }
            int indexOfQuestion = Questions.IndexOf(question);
            if (indexOfQuestion == 0)
            {
                return;
            }

            _selectedAnswerIndex = indexOfQuestion;
            UpdateSelectedAnswerSelection(Questions, _selectedAnswerIndex.Value);
        }

        private void ExecuteSubmitCommand()
        {
            if (!CanSubmit)
            {
                return;
            }

            // Cell 0 is skipped because it is given and is not scored.
            for (int i = 1; i < Questions.Count; i++)
            {
                Questions[i].IsHighlighted = true;
            }

            // The first cell is excluded on both sides: it does not count as a question, and Wins
            // subtracts one for it because it was filled with its own correct answer. For example,
            // 5 cells with 3 of the 4 answerable ones right gives a count of 4, so Wins is 3,
            // QuestionNumber is 4, and the score is 75%.
            QuestionNumber = Questions.Count - 1;
            Wins = Questions.Count(x => x.IsCorrect) - 1;

            _selectedAnswerIndex = null;
            Questions.ForEach(x => x.IsSelected = false);
            ResultsRevealed = true;
        }

        private async Task ExecuteNextMelodyCommand()
        {
            if (!CanGenerateNextMelody)
            {
                return;
            }

            // Non-Pro users with no demos left get a choice: upgrade, or close the trainer. In
            // both cases no new game is generated.
            if (!_purchaseService.IsPro && _settingsService.MelodyTrainerNumberOfDemoMelodiesLeft <= 0)
            {
                StopPlaying();

                bool isConfirmed = await _dialogsService.ShowConfirmation(
                    "Out of demo melodies",
                    "You used all your demo melodies.\n\nTo get access to all Pro trainers and more, please upgrade.",
                    "Upgrade",
                    "Back"
                );
                if (isConfirmed)
                {
                    await _navigationService.NavigateAsync("UpgradePage");
                }
                else
                {
                    await ExecuteCloseCommand();
                }
                return;
            }

            bool stoppedPlaying = false;

            // Playback is stopped so the old melody does not keep sounding. If replay is on, the
            // flags are set back, and after the new game the replay timer restarts the same kind
            // of playback with the new melody after a one-beat pause.
            if (IsMelodyPlaying || IsChordProgressionPlaying)
            {
                StopPlaying();
                if (IsQuestionReplayEnabled)
                {
                    if (_playChordsAndMelody)
                    {
                        IsChordProgressionPlaying = true;
                    }
                    IsMelodyPlaying = true;
                }
                stoppedPlaying = true;
            }

            await InitializeGame();

            if (stoppedPlaying && IsQuestionReplayEnabled)
            {
                _questionReplayTimer.Start();
            }
        }

        /// <summary>
        /// Called by the player for each melody entry, possibly off the UI thread, so the cell
        /// update is dispatched. Null entries are skipped so the cell index stays aligned with the
        /// non-null notes that InitializeGame put on the cells.
        /// </summary>
        private void OnNotePlay(NoteOffsetWithOctave note)
        {
            if (note != null)
            {
                _uithreadDispatcher.Dispatch(() =>
                {
                    MelodyTrainerQuestion selectedAnswer = Questions[_noteIndexPlaying];
                    _noteIndexPlaying++;

                    Questions.ForEach(x => x.IsPlaying = x == selectedAnswer);
                });
            }
        }

        private void StartPlayingMelody()
        {
            IsMelodyPlaying = true;
            _noteIndexPlaying = 0;
            // The step is the length of a sixteenth note in integer milliseconds; at 120 BPM that
            // is 60000 / 480 = 125 ms.
            _noteTrackPlayerService.PlaySequentually(_melody, 60000 / (Bpm * 4), OnTrackPlayingFinished, OnNotePlay);
        }

        /// <summary>
        /// Stops both player sequences and any pending pause timer, then clears the playing marks
        /// and flags. Questions must already be built.
        /// </summary>
        private void StopPlaying()
        {
            _noteTrackPlayerService.StopSequentualPlay();
            _noteTrackPlayerService.StopChordsSequentualPlay();

            if (IsQuestionReplayEnabled)
            {
                _questionReplayTimer.Stop();
            }
            if (_chordToMelodyTimer.IsRunning)
            {
                _chordToMelodyTimer.Stop();
            }

            Questions.ForEach(x => x.IsPlaying = false);

            IsMelodyPlaying = false;
            IsChordProgressionPlaying = false;
        }

        /// <summary>
        /// Creates numberOfAnswers empty option slots that are reused for every cell; ApplyAnswers
        /// fills them each time the selection changes.
        /// </summary>
        private void InitializeAnswers(IEnumerable<IntervalOffset> intervalOffsets, int numberOfAnswers)
        {
            AnswerOptions = IEnumerableExtensions
                .CreateMany(_ => new MelodyTrainerAnswerOption(), numberOfAnswers);
        }

        /// <summary>
        /// Slot i shows the pool entry at indicesFromAnswerOptions[i], and slots past the end of
        /// the indices are hidden. For example, with 6 slots and 4 indices, slots 4 and 5 are
        /// hidden.
        /// </summary>
        private void ApplyAnswers(List<MelodyTrainerAnswerOption> answerOptions, int[] indicesFromAnswerOptions, List<MelodyTrainerAnswer> answerPool)
        {
            for (int i = 0; i < answerOptions.Count; i++)
            {
                MelodyTrainerAnswerOption answerOption = answerOptions[i];
                
                if (i >= indicesFromAnswerOptions.Length)
                {
                    answerOption.IsVisible = false;
                    continue;
                }
                
                MelodyTrainerAnswer answer = answerPool[indicesFromAnswerOptions[i]];
                answerOption.IsVisible = true;
                answerOption.Answer = answer;
            }
        }

        /// <summary>
        /// Resets the score, picks a new root if enabled, refreshes labels and scale chords,
        /// generates a melody, and fills every cell. Scale chords must be updated before
        /// GenerateMelody because the generator reads _chordsOfScale.
        /// </summary>
        private async Task InitializeGame()
        {
            Wins = 0;
            QuestionNumber = 0;
            ResultsRevealed = false;

            List<NoteOffsetWithOctave> melodyOfOffsets;

            if (_isRandomRoot)
            {
                NoteOffsetWithOctave startNoteWithOffset = StartNote.ToNoteOffsetWithOctave();
                NoteOffsetWithOctave endNoteWithOffset = EndNote.ToNoteOffsetWithOctave();
                // Both the root and the chord progression change together, so the chords always
                // match the new root.
                RootNote = GetRandomRoot(startNoteWithOffset, endNoteWithOffset, Intervals);
                InitializeChordProgression(RootNote, _chordProgression);
            }

            UpdatePoolLabelsForRoot(_answerPool, RootNote);

            await UpdateChordsForMelodyIfNeeded();
            await GenerateMelody();

            // The melody must hold at least as many non-null notes as there are cells; otherwise
            // the indexing below goes out of range.
            melodyOfOffsets = _melody.Where(x => x != null).ToList();
            Questions[0].Note = melodyOfOffsets[0];
            Questions[0].Answer = null;
            Questions[0].Answer = GetAnswerForFirstQuestion(Questions[0].Note, _answerPool);
            Questions[0].CorrectAnswer = Questions[0].Answer;
            Questions[0].Equivalents = Questions[0].Answer.Equivalents;
            for (int i = 1; i < Questions.Count; i++)
            {
                Questions[i].IsHighlighted = false;
                Questions[i].Answer = null;
                Questions[i].Equivalents = null;
                Questions[i].Note = melodyOfOffsets[i];
                // Options and the correct answer for each cell depend on both the previous note
                // and the cell's own note, so cell i is always judged relative to cell i - 1.
                Questions[i].IndicesOfAnswerOptions = GetAnswerOptionsIndicesForQuestion(Questions[i - 1].Note, Questions[i].Note, _answerPool, _maxAnswerOptions)
                    .OrderBy(x => x)
                    .ToArray();
                Questions[i].CorrectAnswer = GetCorrectAnswer(Questions[i - 1].Note, Questions[i].Note, _answerPool);
            }

            // Selection starts on cell 1 because cell 0 is pre-answered.
            _selectedAnswerIndex = 1;
            UpdateSelectedAnswerSelection(Questions, _selectedAnswerIndex.Value);
            RaisePropertyChanged(nameof(CanSubmit));

            // Every generated game uses up one demo for non-Pro users, including the first one on
            // opening.
            if (!_purchaseService.IsPro)
            {
                _settingsService.MelodyTrainerNumberOfDemoMelodiesLeft--;
            }
        }

        /// <summary>
        /// Builds one cell per melody note and marks cell 0 as given; numberOfCells must be at
        /// least 1, or the indexing here throws.
        /// </summary>
        private void InitializeAnswerCells(int numberOfCells)
        {
            List<MelodyTrainerQuestion> questions = IEnumerableExtensions
                .CreateMany(_ => new MelodyTrainerQuestion(), numberOfCells)
                .ToList();
            questions[0].IsFirst = true;

            Questions = questions;
        }

        /// <summary>
        /// Marks exactly one cell as selected, lets the subclass relabel the pool for that cell,
        /// then fills the option slots with that cell's indices.
        /// </summary>
        private void UpdateSelectedAnswerSelection(List<MelodyTrainerQuestion> questions, int index)
        {
            for (int i = 0; i < questions.Count; i++)
            {
                questions[i].IsSelected = i == index;
            }
            UpdatePoolLabelsForQuestionNote(_answerPool, RootNote, questions[index]);
            ApplyAnswers(AnswerOptions, questions[index].IndicesOfAnswerOptions, _answerPool);
        }

        /// <summary>
        /// Each chord root lies the chord's IntervalOffset above the root in octave 3, and each
        /// chord note adds its interval's semitones plus its enharmonic value to that chord root.
        /// For example, a chord at offset 7 with intervals of 0, 4 and 7 semitones gives notes 7,
        /// 11 and 14 semitones above the root.
        /// </summary>
        private void InitializeChordProgression(NoteWithEnharmonicAndOctave root, RomanNumeralsChordProgression chordProgression)
        {
            NoteOffsetWithOctave rootNote = RootNote.ToNoteOffsetWithOctave();
            rootNote.Octave = RootNoteOctaveToGetChord;

            _chords = chordProgression
                .Chords
                .Select(chord =>
                {
                    NoteOffsetWithOctave chordRoot = rootNote.GetNoteOffsetWithOctaveAtDistance((int)chord.IntervalOffset);
                    List<NoteOffsetWithOctave> notes = chord
                        .Intervals
                        .Select(x => chordRoot.GetNoteOffsetWithOctaveAtDistance(x.Interval.GetSemitonesFromRoot() + x.Enharmonic))
                        .ToList();

                    return notes;
                })
                .ToList();
        }

        /// <summary>
        /// With replay enabled, the flags stay true through the one-beat pause so the controls keep
        /// showing playback; otherwise playback ends here.
        /// </summary>
        private void OnTrackPlayingFinished()
        {
            Questions.ForEach(x => x.IsPlaying = false);

            if (IsQuestionReplayEnabled)
            {
                _questionReplayTimer.Start();
            }
            else
            {
                IsMelodyPlaying = false;
                IsChordProgressionPlaying = false;
            }
        }

        /// <summary>
        /// The chords are followed by a 500 ms pause before the melody starts.
        /// </summary>
        private void ChordsFinishedPlaying()
        {
            _chordToMelodyTimer.Start();
        }

        /// <summary>
        /// Repeats whatever was last started: chords followed by the melody, or the melody alone.
        /// </summary>
        private void QuestionReplayTimer_Tick()
        {
            if (_playChordsAndMelody)
            {
                _noteTrackPlayerService.PlayChordsSequentually(_chords, IntervalBetweenChords, 37, ChordsFinishedPlaying);
            }
            else
            {
                StartPlayingMelody();
            }
        }

        private void ChordToMelodyTimer_Tick()
        {
            StartPlayingMelody();
        }

        /// <summary>
        /// Recomputes scale chords only when the root pitch changes, so a fixed root is computed
        /// once per navigation. For each scale degree that has chords, only the first chord's scale
        /// is kept, paired with the degree's note.
        /// </summary>
        protected async Task UpdateChordsForMelodyIfNeeded()
        {
            if (_chordsForRoot == null || _chordsForRoot != RootNote.ToOffset())
            {
                _chordsForRoot = RootNote.ToOffset();

                IEnumerable<ScaleDegreeInfo> scaleDegreesInfos = await _scaleService
                    .GetScaleDegreesInfo(_chordsForRoot.Value, Intervals.Select(x => x.ToOffset()).ToList());

                _chordsOfScale = scaleDegreesInfos
                    .Where(x => x.Chords.Any())
                    .Select(x => new ScaleInfoWithRoot { Root = x.Note, Scale = x.Chords.First().Scale })
                    .ToList();
            }
        }

        /// <summary>
        /// Generation runs on the thread pool and uses the current root, range and intervals. The
        /// rhythm is straight eighths unless random rhythm was requested, and four sixteenths of
        /// silence trail the melody.
        /// </summary>
        protected async Task GenerateMelody()
        {
            _melody = await Task.Run(() =>
            {
                List<IntervalOffset> intervalOffsets = Intervals.Select(x => x.ToOffset()).ToList();
                NoteOffsetWithOctave startNoteWithOffset = StartNote.ToNoteOffsetWithOctave();
                NoteOffsetWithOctave endNoteWithOffset = EndNote.ToNoteOffsetWithOctave();

                return _melodyGenerationService.Generate(
                    intervalOffsets,
                    _chordsOfScale,
                    int.MaxValue,
                    _numberOfNotes,
                    new Options
                    {
                        BeatsPerBar = 4,
                        NoteRangeStart = startNoteWithOffset,
                        NoteRangeEnd = endNoteWithOffset,
                        RootNote = RootNote.ToNoteOffsetWithOctave(),
                        StraightEightsRhythm = !_isRandomRhythm,
                        StartOnRoot = _isStartOnRoot,
                        SilenceTrailIn16th = 4
                    }
                );
            });
        }

        /// <summary>
        /// The milliseconds per sixteenth note are truncated to an integer before multiplying, so
        /// the result can differ slightly from the exact value.
        /// </summary>
        private TimeSpan GetTimeSpanFor16thNotes(int numberOfNotes)
        {
            return TimeSpan.FromMilliseconds(numberOfNotes * (60000 / (Bpm * 4)));
        }

        /// <summary>
        /// Random.Shared.Next(n) yields 0 to n - 1, so the root is picked uniformly among the
        /// range's note positions counted from startNote. It is then respelled with the equivalent
        /// that needs the fewest double sharps or flats for the scale, keeping the picked octave.
        /// </summary>
        private NoteWithEnharmonicAndOctave GetRandomRoot(
            NoteOffsetWithOctave startNote,
            NoteOffsetWithOctave endNote,
            IEnumerable<IntervalWithEnharmonic> intervals)
        {
            int numberOfNotes = startNote.NumberOfNotesToIncluded(endNote);

            var randomNote = startNote.GetNoteOffsetWithOctaveAtDistance(Random.Shared.Next(numberOfNotes));
            var randomEquivalent = randomNote.Note.ToNoteWithEnharmonic().GetEquivalentWithLeastDoubleSharpsFlatsForIntervals(intervals);

            return new NoteWithEnharmonicAndOctave
            {
                Note = randomEquivalent.Note,
                Enharmonic = randomEquivalent.Enharmonic,
                Octave = randomNote.Octave
            };
        }

        private IEnumerable<NoteOffsetWithOctave> GetChordNotes(NoteOffsetWithOctave root, IEnumerable<IntervalWithEnharmonic> intervals)
        {
            return intervals
                .Select(x => root.GetNoteOffsetWithOctaveAtDistance(x.Interval.GetSemitonesFromRoot() + x.Enharmonic))
                .ToList();
        }

        #region Pool Labels

        /// <summary>
        /// The hooks below do nothing by default. This one is called once, right after the pool is
        /// built.
        /// </summary>
        public virtual void InitializePoolLabels(IEnumerable<MelodyTrainerAnswer> pool)
        {
        }

        /// <summary>
        /// Called at the start of each game with the current root, after a random root has been
        /// picked.
        /// </summary>
        public virtual void UpdatePoolLabelsForRoot(IEnumerable<MelodyTrainerAnswer> pool, NoteWithEnharmonic root)
        {
        }

        /// <summary>
        /// Called whenever a cell becomes selected, before its options are applied to the slots.
        /// </summary>
        public virtual void UpdatePoolLabelsForQuestionNote(IEnumerable<MelodyTrainerAnswer> pool, NoteWithEnharmonic root, MelodyTrainerQuestion question)
        {
        }

        /// <summary>
        /// Called right after an answer is written to the selected cell, before strict mode reads
        /// IsCorrect.
        /// </summary>
        public virtual void UpdateQuestionsOnQuestionAnswer(NoteWithEnharmonic root, MelodyTrainerQuestion question)
        {
        }

        #endregion
    }
}
