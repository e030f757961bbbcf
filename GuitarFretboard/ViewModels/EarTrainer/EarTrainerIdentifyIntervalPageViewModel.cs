/*
 * Runs an ear-training round where the player names the interval between two played notes, using a
 * note range received through navigation. OnNavigatedTo stores the range, and InitializeGame must
 * run before AskQuestion, because it builds the question pool and the reusable answer slots that
 * AskQuestion reads. AskQuestion draws the next question into _currentQuestion and fills the slots
 * with shuffled wrong options plus the right one. The playback, checking and reveal methods all
 * work on that current question. The nested generator picks an interval first and then a root
 * spread over the range, through nested RandomItemRetrieverWithoutRepeats instances.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Constants;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.ViewModels.EarTrainer;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.EarTrainer
{
    internal class EarTrainerIdentifyIntervalPageViewModel : EarTrainerIdentifyIntervalBaseViewModel
    {
        /// <summary>
        /// Range bounds taken from navigation parameters and fed to the generator in
        /// InitializeGame.
        /// </summary>
        private NoteWithEnharmonicAndOctave _startNote;
        private NoteWithEnharmonicAndOctave _endNote;
        /// <summary>
        /// Null until AskQuestion draws a question, and null again when the pool yields none;
        /// IsQuestionAsked reports this.
        /// </summary>
        private IntervalQuestion _currentQuestion;
        private RandomIntervalsGenerator _questionPool;

        public EarTrainerIdentifyIntervalPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, INotePlayerService notePlayerService, ITuningService tuningService, ISettingsService settingsService, ITimerService timerService, IDialogsService dialogsService) : base(navigationService, telemetryService, notePlayerService, tuningService, settingsService, timerService, dialogsService)
        { }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // On back navigation the stored range is kept, so returning to the page does not
            // overwrite it. A parameter that is missing also leaves the earlier value in place.
            if (parameters.NavigationMode != NavigationMode.Back)
            {
                if (parameters.TryGetValue("startNote", out NoteWithEnharmonicAndOctave startNote))
                {
                    _startNote = startNote;
                }
                if (parameters.TryGetValue("endNote", out NoteWithEnharmonicAndOctave endNote))
                {
                    _endNote = endNote;
                }
            }

            base.OnNavigatedTo(parameters);
        }

        protected override void InitializeGame()
        {
            // All 21 spellings: seven naturals, seven sharps and seven flats, so the range helper
            // can match enharmonic names.
            var allNotes = "C D E F G A B C# D# E# F# G# A# B# Cb Db Eb Fb Gb Ab Bb".Split(" ").Select(x => x.ToNoteWithEnharmonic()).ToList();
            var noteRange = GetNoteRangeWithIndex(_startNote, _endNote, allNotes);

            _questionPool = new RandomIntervalsGenerator(_startNote, _endNote, noteRange, IntervalsToTrain, _settingsService.StaticNotes, IsIntervalAscending, IsIntervalDescending, AppConstants.LowestSupportedNote, AppConstants.HighestSupportedNote);

            // The slots are created once and reused by every AskQuestion call, which only rewrites
            // and shows or hides them.
            Answers = IEnumerableExtensions.CreateMany(x => new IntervalTrainerAnswer(), MaxAnswerOptions);
        }

        protected override void AskQuestion()
        {
            _currentQuestion = _questionPool.GetNext();
            // With an empty pool, the answer slots keep their previous contents and TopAnswer is
            // not reset.
            if (_currentQuestion == null)
                return;

            // Options are keyed by semitones plus Enharmonic, and every interval sharing the
            // question's key is dropped, the correct one included. This keeps any option that
            // sounds the same as the question off the screen; the correct interval is added back
            // once below.
            var answersPool = IntervalsToTrain.Where(x => (x.Interval.GetSemitonesFromRoot() + x.Enharmonic) != (_currentQuestion.Interval.Interval.GetSemitonesFromRoot() + _currentQuestion.Interval.Enharmonic)).ToList();
            answersPool.Shuffle();
            // One slot is left free for the correct interval.
            var answers = answersPool.GetRandomSubRange(MaxAnswerOptions - 1);
            answers.Add(_currentQuestion.Interval);

            // Options are shown from the smallest key to the largest. Intervals sharing a key are
            // ordered by descending Enharmonic, so an Enharmonic of 1 comes before 0.
            answers = answers.GroupBy(x => x.Interval.GetSemitonesFromRoot() + x.Enharmonic).OrderBy(x => x.Key).SelectMany(x => x.OrderBy(a => -a.Enharmonic)).ToList();

            var answerIndex = 0;
            Answers.ForEach(x =>
            {
                // When there are fewer options than slots, the leftover slots are hidden instead
                // of showing stale answers.
                if (answerIndex >= answers.Count)
                {
                    x.IsVisible = false;
                }
                else
                {
                    var y = (IntervalTrainerAnswer)x;
                    y.Interval = answers[answerIndex];
                    y.Name = IntervalsType.GetNameForInterval(answers[answerIndex]);
                    x.IsVisible = true;
                }

                answerIndex++;
            });

            TopAnswer = "?";
        }

        protected override bool IsAnswerCorrect(TrainerAnswer answer)
        {
            var answerInterval = (IntervalTrainerAnswer)answer;
            // Both the interval and its Enharmonic must match, so only the exact spelling drawn
            // counts as correct.
            return _currentQuestion.Interval.Interval == answerInterval.Interval.Interval && _currentQuestion.Interval.Enharmonic == answerInterval.Interval.Enharmonic;
        }

        protected override async Task PlayQuestionSound()
        {
            _notePlayerService.PlayNote(_currentQuestion.Root.ToOffset(), _currentQuestion.Root.Octave);

            // The pause makes the two notes sound one after the other. In a descending question
            // the root still plays first, followed by the lower interval note.
            await Task.Delay(DelayBetweenIntervalNotes);

            _notePlayerService.PlayNote(_currentQuestion.IntervalNote.ToOffset(), _currentQuestion.IntervalNote.Octave);
        }

        protected override async Task PlayAnswerSound(TrainerAnswer answer)
        {
            // A wrong answer replays the question only when replay is enabled.
            if (answer.IsCorrect || IsQuestionReplayEnabled)
            {
                await PlayQuestionSound();
            }
        }

        protected override bool IsQuestionAsked()
        {
            return _currentQuestion != null;
        }

        protected override void RevealAnswer(TrainerAnswer answer)
        {
            if (answer.IsCorrect)
            {
                IsAnswerIntervalAscending = _currentQuestion.Ascending;

                // LeftAnswer always gets the lower note: the root when ascending, and the interval
                // note when descending, since that note is built below the root.
                if (IsAnswerIntervalAscending)
                {
                    LeftAnswer = NotesType.GetNameForNote(_currentQuestion.Root) + _currentQuestion.Root.Octave;
                    RightAnswer = NotesType.GetNameForNote(_currentQuestion.IntervalNote) + _currentQuestion.IntervalNote.Octave;
                }
                else
                {
                    RightAnswer = NotesType.GetNameForNote(_currentQuestion.Root) + _currentQuestion.Root.Octave;
                    LeftAnswer = NotesType.GetNameForNote(_currentQuestion.IntervalNote) + _currentQuestion.IntervalNote.Octave;
                }
                // Nothing is revealed for a wrong answer, so the player can keep guessing.
                IsIntervalAnswerRevealed = true;
            }
        }

        protected override void HideAnswer()
        {
            IsIntervalAnswerRevealed = false;
        }

        /// <summary>
        /// Builds every question that fits the range for each trained interval, and serves them
        /// without repeats.
        /// </summary>
        private class RandomIntervalsGenerator
        {
            private RandomItemRetrieverWithoutRepeats<RandomIntervalGenerator> _intervals;

            public RandomIntervalsGenerator(NoteWithEnharmonicAndOctave startNote, NoteWithEnharmonicAndOctave endNote, List<(int index, NoteWithEnharmonicAndOctave noteWithEnharmonicAndOctave)> noteRange, IEnumerable<IntervalWithEnharmonic> intervals, IEnumerable<NoteWithEnharmonic> notes, bool isAscending, bool isDescending, NoteWithEnharmonicAndOctave highestNote, NoteWithEnharmonicAndOctave lowestNote)
            {
                var questions = new List<RandomIntervalGenerator>();

                // Ascending reach from the first note of the range up to endNote, and descending
                // reach from startNote down to the last note; both are compared against interval
                // sizes.
                var numberOfLastNoteBetweenStartAndHighest = noteRange.First().noteWithEnharmonicAndOctave.NumberOfNotesToIncluded(endNote);
                var numberOfFirstNoteBetweenLowestAndEnd = startNote.NumberOfNotesToIncluded(noteRange.Last().noteWithEnharmonicAndOctave);

                foreach (var interval in intervals)
                {
                    var numberOfSemitonesToInclude = interval.Interval.GetSemitonesFromRoot() + interval.Enharmonic;

                    // An interval is kept only if at least one direction can fit it. For example,
                    // with a reach of 13 a 12-semitone interval passes and a 13-semitone one does
                    // not.
                    if (((isAscending && numberOfSemitonesToInclude < numberOfLastNoteBetweenStartAndHighest) || (isDescending && numberOfSemitonesToInclude < numberOfFirstNoteBetweenLowestAndEnd)))
                    {
                        var intervalQuestions = new List<(int index, IntervalQuestion question)>();

                        // For an interval with a zero offset, every note in the range also yields
                        // a question whose root and interval note are the same.
                        if (interval.ToOffset() == 0)
                        {
                            intervalQuestions.AddRange(noteRange.Select(x => (x.index, new IntervalQuestion
                            {
                                Ascending = true,
                                Interval = interval,
                                Root = x.noteWithEnharmonicAndOctave,
                                IntervalNote = x.noteWithEnharmonicAndOctave
                            })));
                            // Later steps then use a distance of 12, so the loop also yields
                            // questions whose second note has the same spelling, 12 semitones
                            // away.
                            numberOfSemitonesToInclude = 12;
                        }

                        foreach (var note in noteRange)
                        {
                            // Checks each root on its own, so an ascending question is only made
                            // when this root's reach up to endNote is larger than the distance.
                            // The octave comes from moving that distance upward.
                            if (isAscending && numberOfSemitonesToInclude < note.noteWithEnharmonicAndOctave.NumberOfNotesToIncluded(endNote))
                            {
                                var intervalNote = note.noteWithEnharmonicAndOctave.GetNoteForInterval(interval);
                                var intervalNoteWithEnharmonicAndOctave = new NoteWithEnharmonicAndOctave
                                {
                                    Note = intervalNote.Note,
                                    Enharmonic = intervalNote.Enharmonic,
                                    Octave = note.noteWithEnharmonicAndOctave.GetOctaveOfANoteAtDistance(numberOfSemitonesToInclude)
                                };

                                intervalQuestions.Add((note.index, new IntervalQuestion
                                {
                                    Ascending = true,
                                    Interval = interval,
                                    Root = note.noteWithEnharmonicAndOctave,
                                    IntervalNote = intervalNoteWithEnharmonicAndOctave
                                }));
                            }

                            // Descending questions measure from startNote up to this root and
                            // place the interval note the same distance below it.
                            if (isDescending && numberOfSemitonesToInclude < startNote.NumberOfNotesToIncluded(note.noteWithEnharmonicAndOctave))
                            {
                                var intervalNote = note.noteWithEnharmonicAndOctave.GetNoteForDescendingInterval(interval);
                                var intervalNoteWithEnharmonicAndOctave = new NoteWithEnharmonicAndOctave
                                {
                                    Note = intervalNote.Note,
                                    Enharmonic = intervalNote.Enharmonic,
                                    Octave = note.noteWithEnharmonicAndOctave.GetOctaveOfANoteAtDistance(-numberOfSemitonesToInclude)
                                };

                                intervalQuestions.Add((note.index, new IntervalQuestion
                                {
                                    Ascending = false,
                                    Interval = interval,
                                    Root = note.noteWithEnharmonicAndOctave,
                                    IntervalNote = intervalNoteWithEnharmonicAndOctave
                                }));
                            }
                        }

                        // Questions are bucketed by the index GetNoteRangeWithIndex gave their
                        // root: first into blocks of six, then into blocks of three inside each
                        // block. For example, index 7 falls into block 1 and then sub-block 2, and
                        // indices 0 to 5 split into sub-blocks 0 to 2 and 3 to 5. A draw picks a
                        // block, then a sub-block, then a question, which spreads roots across the
                        // range.
                        var intervalQuestionRetriever = new RandomItemRetrieverWithoutRepeats<IntervalQuestion>(
                            intervalQuestions
                            .GroupBy(x => x.index / 6)
                            .Select(x =>
                                new RandomItemRetrieverWithoutRepeats<IntervalQuestion>(x.GroupBy(y => y.index / 3)
                                    .Select(x => new RandomItemRetrieverWithoutRepeats<IntervalQuestion>(x.Select(t => t.question).ToList(), false))
                                    .ToList())).ToList());

                        questions.Add(new RandomIntervalGenerator
                        {
                            Interval = interval,
                            IntervalQuestions = intervalQuestionRetriever
                        });

                        // Rebuilt after each kept interval, so once the loop ends it covers every
                        // kept interval. It stays null when no interval fits.
                        _intervals = new RandomItemRetrieverWithoutRepeats<RandomIntervalGenerator>(questions, true);
                    }
                }
            }

            public IntervalQuestion GetNext()
            {
                // Choosing the interval comes first and the root second, so every interval is
                // equally likely regardless of how many roots it has. With no interval fitting the
                // range, _intervals is never built and there is no question.
                var selectedIntervalType = _intervals?.GetNextItem();

                return selectedIntervalType?.IntervalQuestions.GetNextItem();
            }
        }

        /// <summary>
        /// Pairs one interval with the retriever for its questions, so GetNext can pick the
        /// interval before the root.
        /// </summary>
        private class RandomIntervalGenerator
        {
            public IntervalWithEnharmonic Interval { get; set; }
            public RandomItemRetrieverWithoutRepeats<IntervalQuestion> IntervalQuestions { get; set; }
        }
    }
}
