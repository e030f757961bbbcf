/*
 * Sets up the shared question logic for fretboard trainers that quiz intervals rather than single
 * notes. Navigation supplies the intervals to train and builds a list of names used for wrong
 * answers. InitializeGame then finds all twelve chromatic notes on the fretboard and hands them to
 * a nested pool generator, so IntervalsToTrain must be set before it runs. The pool deals one
 * interval at a time, each interval deals one root note at a time, and each root draws a pair of
 * positions: one for the root and one for the interval note. When every pair of every interval has
 * been used, the pool re-randomizes the locations and starts over.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

internal abstract class FretboardTrainerIntervalBaseViewModel : FretboardTrainerBaseViewModel
{
    protected const int DelayBetweenIntervalNotes = 500;

    protected FretboardTrainerIntervalBaseViewModel(INavigationService navigationService,
        ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService,
        ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService,
        IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService,
        IDialogsService dialogsService)
        : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService,
            scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService)
    {
    }

    public override bool IsNoteTrainer => false;

    /// <summary>
    /// The pool keeps this same list instance, so both see the same location lists.
    /// </summary>
    protected List<NoteLocationsWithRandomRetriever> NotesLocations { get; private set; }

    protected RandomIntervalsOnFretboardGenerator? _questionPool;

    protected IntervalOnFretboard? CurrentQuestion { get; private set; }
    protected IEnumerable<IntervalWithEnharmonic> IntervalsToTrain { get; private set; }

    protected List<string> WrongIntervalNameMap { get; private set; }

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        // On back navigation the earlier IntervalsToTrain is kept, but the wrong-answer map below
        // is rebuilt either way.
        if (parameters.NavigationMode != NavigationMode.Back)
        {
            if (parameters.TryGetValue("intervals", out IEnumerable<IntervalWithEnharmonic> intervals))
            {
                IntervalsToTrain = intervals;
            }
        }

        WrongIntervalNameMap = CreateMapForWrongAnswers(IntervalsToTrain);

        base.OnNavigatedTo(parameters);
    }

    protected override void InitializeGame()
    {
        // All twelve semitones are candidate roots, listed in ascending order; the pool shuffles
        // them later.
        var notesForRoot = NoteWithEnharmonicExtensions.DeserializeNotesWithEnharmonics("C C# D D# E F F# G G# A A# B");

        NotesLocations = GetNoteLocationWithRandomRetiever(notesForRoot);

        _questionPool = new RandomIntervalsOnFretboardGenerator(IntervalsToTrain, notesForRoot, NotesLocations);
    }

    /// <summary>
    /// Requires InitializeGame to have run. Keeps drawing while the question is a unison whose root
    /// and interval note sit on the same string and fret. Initialize only keeps unison roots with
    /// at least two locations, so a different pair is available.
    /// </summary>
    protected void SetRandomCurrentQuestion()
    {
        do
        {
            CurrentQuestion = _questionPool.GetNext();
        } while ((CurrentQuestion.Interval.ToOffset() == 0) &&
                 (CurrentQuestion.RootNoteLocation.Fret == CurrentQuestion.IntervalNoteLocation.Fret &&
                  CurrentQuestion.RootNoteLocation.String == CurrentQuestion.IntervalNoteLocation.String));
    }

    protected override bool IsQuestionAsked()
    {
        return CurrentQuestion is not null;
    }

    /// <summary>
    /// Builds a name list indexed by interval offset. It starts from StaticIntervals and writes
    /// each selected spelling into the slot for its offset. If two selected intervals share offset
    /// 6, only the first in selection order replaces entry 6. The indexing needs StaticIntervals
    /// ordered so that index equals offset.
    /// </summary>
    private List<string> CreateMapForWrongAnswers(IEnumerable<IntervalWithEnharmonic> selectedIntervals)
    {
        var intervals = _settingsService.StaticIntervals.ToList();

        foreach (var interval in selectedIntervals.GroupBy(x => x.ToOffset()).ToList())
        {
            intervals[(int)interval.Key] = interval.First();
        }

        return intervals.Select(x => IntervalsType.GetNameForInterval(x)).ToList();
    }

    protected class IntervalQuestion
    {
        public IntervalOffset Interval { get; set; }

        public NoteOffset Root { get; set; }
    }

    protected class IntervalOnFretboard
    {
        public IntervalWithEnharmonic Interval { get; set; }

        public NoteWithEnharmonic Root { get; set; }

        public FretboardNote RootNoteLocation { get; set; }

        public FretboardNote IntervalNoteLocation { get; set; }
    }

    /// <summary>
    /// Deals questions for all trained intervals from one shared set of note location lists,
    /// nesting a per-interval generator that in turn holds one pair generator per root.
    /// </summary>
    protected class RandomIntervalsOnFretboardGenerator
    {
        private List<NoteLocationsWithRandomRetriever> _noteLocations;
        private int _currentIntervalIndex;

        private List<RandomIntervalOnFretboardGenerator> _intervals;

        public RandomIntervalsOnFretboardGenerator(IEnumerable<IntervalWithEnharmonic> intervals, IEnumerable<NoteWithEnharmonic> notesForRoot,
            List<NoteLocationsWithRandomRetriever> noteLocations)
        {
            Initialize(intervals, notesForRoot, noteLocations);
        }

        /// <summary>
        /// Returns only the intervals that kept at least one usable root in Initialize, so this can
        /// be shorter than the list passed in.
        /// </summary>
        public IEnumerable<IntervalWithEnharmonic> GetAvailableIntervals()
        {
            return _intervals.Select(x => x.Interval).ToList();
        }

        public IntervalOnFretboard GetNext()
        {
            // A full reset happens only once every root of every interval has used all its
            // location pairs. The locations are re-randomized, each interval's roots are reset and
            // shuffled, and the interval order restarts at index 0.
            if (_intervals.All(x => x.AllRetrieved))
            {
                _noteLocations.ForEach(x =>
                {
                    x.GenerateRandomRetriever();
                    x.ReplaceLocationsWithGeneratedWithRandomRetriever();
                });

                _intervals.ForEach(x => x.ShuffleAndResetRootNotes());
                _intervals.Shuffle();

                _currentIntervalIndex = 0;
            }

            RandomIntervalOnFretboardGenerator interval;

            // Goes round-robin over the intervals, skipping exhausted ones, so intervals alternate
            // instead of one being drained first. The order is reshuffled each time the index
            // wraps to 0. The loop ends because, after the check above, at least one interval
            // still has pairs left.
            do
            {
                interval = _intervals[_currentIntervalIndex];
                _currentIntervalIndex = (_currentIntervalIndex + 1) % _intervals.Count;

                if (_currentIntervalIndex == 0)
                {
                    _intervals.Shuffle();
                }
            } while (interval.AllRetrieved);

            return interval.GetNext();
        }

        private void Initialize(IEnumerable<IntervalWithEnharmonic> intervals, IEnumerable<NoteWithEnharmonic> notesForRoot,
            List<NoteLocationsWithRandomRetriever> noteLocations)
        {
            _noteLocations = noteLocations;
            _noteLocations.ForEach(x =>
            {
                x.GenerateRandomRetriever();
                x.ReplaceLocationsWithGeneratedWithRandomRetriever();
            });

            _intervals = new List<RandomIntervalOnFretboardGenerator>();

            foreach (var interval in intervals)
            {
                List<IntervalNotesLocationsGenerator> rootNotes = new();

                foreach (var rootNote in notesForRoot)
                {
                    // The interval note's offset is derived from the root's, and both notes need a
                    // location list on the fretboard or this root is skipped.
                    NoteOffset rootNoteOffset = rootNote.ToOffset();
                    NoteOffset intervalNoteOffset = rootNoteOffset.GetIntervalNoteRelativeToRoot(interval.ToOffset());

                    var rootNoteLocations = noteLocations.FirstOrDefault(x => x.NoteWithEnharmonic.ToOffset() == rootNoteOffset);
                    var intervalNoteLocations = noteLocations.FirstOrDefault(x => x.NoteWithEnharmonic.ToOffset() == intervalNoteOffset);

                    if (rootNoteLocations is null || intervalNoteLocations is null) continue;

                    // A unison needs two distinct positions of the same note, so a root with fewer
                    // than two locations cannot produce one.
                    if ((interval.ToOffset() == IntervalOffset.Unison) && (rootNoteLocations.Locations.Count < 2)) continue;

                    // Each root gets a generator over index pairs of (root location, interval-note
                    // location), sized from the current location counts.
                    rootNotes.Add(new IntervalNotesLocationsGenerator(rootNoteLocations.Locations.Count, intervalNoteLocations.Locations.Count)
                        { RootNote = rootNote, IntervalNote = intervalNoteOffset });
                }

                // An interval with no usable root is left out of the pool entirely.
                if (rootNotes.Any())
                {
                    rootNotes.Shuffle();
                    _intervals.Add(new RandomIntervalOnFretboardGenerator(interval, noteLocations, rootNotes));
                }
            }

            _intervals.Shuffle();
        }

        /// <summary>
        /// Deals questions for a single interval, rotating through its roots and asking each root's
        /// pair generator for positions.
        /// </summary>
        private class RandomIntervalOnFretboardGenerator
        {
            private List<NoteLocationsWithRandomRetriever> _noteLocations;
            private int _currentRootNoteIndex;

            private List<IntervalNotesLocationsGenerator> _rootNotes;

            public bool AllRetrieved => _rootNotes.All(x => x.AllRetrieved);

            public IntervalWithEnharmonic Interval { get; private set; }

            public RandomIntervalOnFretboardGenerator(IntervalWithEnharmonic interval,
                List<NoteLocationsWithRandomRetriever> noteLocations,
                List<IntervalNotesLocationsGenerator> rootNotes)
            {
                Interval = interval;
                _noteLocations = noteLocations;
                _rootNotes = rootNotes;
                _rootNotes.Shuffle();
            }

            public IntervalOnFretboard GetNext()
            {
                // Callers must check AllRetrieved first; the pool does this before calling.
                if (AllRetrieved)
                {
                    throw new InvalidOperationException("All intervals in all locations for all roots are retrieved");
                }

                IntervalNotesLocationsGenerator rootNote;

                // Uses the same round-robin-with-skip as the pool: roots alternate, exhausted
                // roots are passed over, and the order is reshuffled on each wrap to 0.
                do
                {
                    rootNote = _rootNotes[_currentRootNoteIndex];
                    _currentRootNoteIndex = (_currentRootNoteIndex + 1) % _rootNotes.Count;

                    if (_currentRootNoteIndex == 0)
                    {
                        _rootNotes.Shuffle();
                    }
                } while (rootNote.AllRetrieved);

                // Initialize only created a root after finding both location lists, so these First
                // lookups find a match.
                var rootNoteLocations =
                    _noteLocations.First(x => x.NoteWithEnharmonic.ToOffset() == rootNote.RootNote.ToOffset());
                var intervalNoteLocations =
                    _noteLocations.First(x => x.NoteWithEnharmonic.ToOffset() == rootNote.IntervalNote);

                (int, int) randomLocationIdx = rootNote.GetNext();

                // The first index of the pair picks the root's position and the second picks the
                // interval note's position.
                return new IntervalOnFretboard
                {
                    Interval = Interval,
                    Root = rootNote.RootNote,
                    RootNoteLocation = rootNoteLocations.Locations[randomLocationIdx.Item1],
                    IntervalNoteLocation = intervalNoteLocations.Locations[randomLocationIdx.Item2],
                };
            }

            /// <summary>
            /// Called by the pool at a full reset so that every root can deal its pairs again.
            /// </summary>
            public void ShuffleAndResetRootNotes()
            {
                _rootNotes.ForEach(x => x.Reset());
                _rootNotes.Shuffle();
            }
        }

        /// <summary>
        /// Ties a combination generator to the root note and the interval-note offset that its
        /// index pairs refer to.
        /// </summary>
        private class IntervalNotesLocationsGenerator : Random2DCombinationsGeneratorWithoutRepeats
        {
            public IntervalNotesLocationsGenerator(int rootNoteLocationsCount, int intervalNoteLocationsCount)
                : base(rootNoteLocationsCount, intervalNoteLocationsCount)
            {
            }

            public NoteWithEnharmonic RootNote { get; set; }
            public NoteOffset IntervalNote { get; set; }
        }
    }
}
