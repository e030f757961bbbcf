/*
 * Builds and runs an interval ear-training game around one fixed root note. Navigation supplies
 * the root and, for each direction, whether the root is the note heard first. InitializeGame turns
 * the intervals to train into ascending and/or descending questions, drops any whose notes fall
 * outside the supported range, and hands the rest to a shuffled no-repeat pool. Each AskQuestion
 * draws from that pool into _currentQuestion, which the sound, checking and reveal methods all
 * read. So InitializeGame must run before AskQuestion, and AskQuestion before the others, while
 * the answer slots are created once and refilled for every question.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.EarTrainer
{
    internal class EarTrainerIdentifyIntervalWithFixedRootPageViewModel : EarTrainerIdentifyIntervalBaseViewModel
    {
        private NoteWithEnharmonicAndOctave _rootNote;
        /// <summary>
        /// When true, ascending questions use _rootNote as Root and the computed note as
        /// IntervalNote; when false the two swap, so the fixed note is played second.
        /// </summary>
        private bool _isIntervalAscendingFromRoot;
        /// <summary>
        /// The same choice as above, applied to descending questions.
        /// </summary>
        private bool _isIntervalDescendingFromRoot;

        private RandomItemRetrieverWithoutRepeats<IntervalQuestion> _questionPool;
        /// <summary>
        /// Null until the first AskQuestion, which is what IsQuestionAsked checks.
        /// </summary>
        private IntervalQuestion _currentQuestion;

        public EarTrainerIdentifyIntervalWithFixedRootPageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            INotePlayerService notePlayerService,
            ITuningService tuningService,
            ISettingsService settingsService,
            ITimerService timerService,
            IDialogsService dialogsService)
            : base(navigationService, telemetryService, notePlayerService, tuningService, settingsService, timerService, dialogsService)
        {
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // Parameters are only read on forward navigation, so coming back to the page keeps the
            // running game's root and directions; a missing key leaves the earlier value in place.
            if (parameters.NavigationMode != NavigationMode.Back)
            {
                if (parameters.TryGetValue<NoteWithEnharmonicAndOctave>("rootNote", out var rootNote))
                {
                    _rootNote = rootNote;
                }

                if (parameters.TryGetValue<bool>("isIntervalAscendingFromRoot", out var isIntervalAscendingFromRoot))
                {
                    _isIntervalAscendingFromRoot = isIntervalAscendingFromRoot;
                }

                if (parameters.TryGetValue<bool>("isIntervalDescendingFromRoot", out var isIntervalDescendingFromRoot))
                {
                    _isIntervalDescendingFromRoot = isIntervalDescendingFromRoot;
                }
            }

            base.OnNavigatedTo(parameters);
        }

        protected override void InitializeGame()
        {
            var questions = new List<IntervalQuestion>();

            if (IsIntervalAscending)
            {
                foreach (var interval in IntervalsToTrain)
                {
                    // The interval's semitone count adjusted by its enharmonic offset; below it
                    // only sets the octave of the second note.
                    var semitones = interval.Interval.GetSemitonesFromRoot() + interval.Enharmonic;

                    if (interval.Interval == PureInterval.Unison && interval.Enharmonic == 0)
                    {
                        // We avoid generating two perfect unison per pair of notes
                        // only one will be generated descending

                        questions.Add(new IntervalQuestion
                        {
                            Ascending = true,
                            Interval = interval,
                            Root = _rootNote,
                            IntervalNote = _rootNote
                        });

                        // The unison question above pairs the root with itself; the question built
                        // next takes its octave at a distance of 12 semitones instead of 0, so it
                        // is not a second identical pair.
                        semitones = 12;
                    }

                    var question = new IntervalQuestion
                    {
                        Ascending = true,
                        Interval = interval
                    };

                    // Note name and spelling come from GetNoteForInterval, while the octave is
                    // worked out separately from the semitone distance.
                    var intervalForTopNote = _rootNote.GetNoteForInterval(interval);

                    var topNote = new NoteWithEnharmonicAndOctave
                    {
                        Note = intervalForTopNote.Note,
                        Enharmonic = intervalForTopNote.Enharmonic,
                        Octave = _rootNote.GetOctaveOfANoteAtDistance(semitones)
                    };

                    // Root is always the note played first (see PlayQuestionSound), so this
                    // decides whether the fixed note opens or closes the pair.
                    if (_isIntervalAscendingFromRoot)
                    {
                        question.Root = _rootNote;
                        question.IntervalNote = topNote;
                    }
                    else
                    {
                        question.IntervalNote = _rootNote;
                        question.Root = topNote;
                    }

                    // Both notes must lie within the supported range, so a root near either end
                    // can leave some intervals without a question in one direction or both.
                    if (CheckNoteInRange(question.Root) && CheckNoteInRange(question.IntervalNote))
                    {
                        questions.Add(question);
                    }
                }
            }

            if (IsIntervalDescending)
            {
                foreach (var interval in IntervalsToTrain)
                {
                    var semitones = interval.Interval.GetSemitonesFromRoot() + interval.Enharmonic;

                    if (interval.Interval == PureInterval.Unison && interval.Enharmonic == 0 && IsIntervalAscending)
                    {
                        // We avoid generating two perfect unison per pair of notes
                        // as we don't care about the direction, but only add them if
                        // we are not adding them before

                        if (!IsIntervalAscending)
                        {
                            questions.Add(new IntervalQuestion
                            {
                                Ascending = true,
                                Interval = interval,
                                Root = _rootNote,
                                IntervalNote = _rootNote
                            });
                        }

                        semitones = 12;
                    }

                    var question = new IntervalQuestion
                    {
                        Ascending = false,
                        Interval = interval
                    };

                    var intervalForTopNote = _rootNote.GetNoteForDescendingInterval(interval);

                    // The second note lies below the root, so the distance is negated; when
                    // ascending questions are also built, a perfect unison's distance was set to
                    // 12, so its note sits 12 semitones below.
                    var topNote = new NoteWithEnharmonicAndOctave
                    {
                        Note = intervalForTopNote.Note,
                        Enharmonic = intervalForTopNote.Enharmonic,
                        Octave = _rootNote.GetOctaveOfANoteAtDistance(-semitones)
                    };

                    if (_isIntervalDescendingFromRoot)
                    {
                        question.Root = _rootNote;
                        question.IntervalNote = topNote;
                    }
                    else
                    {
                        question.IntervalNote = _rootNote;
                        question.Root = topNote;
                    }

                    if (CheckNoteInRange(question.Root) && CheckNoteInRange(question.IntervalNote))
                    {
                        questions.Add(question);
                    }
                }
            }

            // One slot per allowed option; AskQuestion reuses these objects and hides the ones it
            // does not fill.
            Answers = IEnumerableExtensions.CreateMany(_ => new IntervalTrainerAnswer(), MaxAnswerOptions);
            // Questions come out in shuffled order without repeats; the list can be empty when
            // every candidate was out of range.
            _questionPool = new RandomItemRetrieverWithoutRepeats<IntervalQuestion>(questions, shuffle: true);
        }

        protected override void AskQuestion()
        {
            _currentQuestion = _questionPool.GetNextItem();

            // Distractors exclude every interval with the same semitone count as the correct one,
            // so no other option names an interval that sounds the same.
            var remainingIntervals = IntervalsToTrain
                .Where(x => x.Interval.GetSemitonesFromRoot() + x.Enharmonic !=
                    _currentQuestion.Interval.Interval.GetSemitonesFromRoot() + _currentQuestion.Interval.Enharmonic).ToList();

            remainingIntervals.Shuffle();

            // Up to MaxAnswerOptions - 1 distractors, plus the correct interval.
            var answers = remainingIntervals.GetRandomSubRange(MaxAnswerOptions - 1);
            answers.Add(_currentQuestion.Interval);

            // Options are ordered by semitone count, and within one count by higher enharmonic
            // offset first, e.g. offsets 0 and -1 at the same count appear in that order.
            answers = answers
                .GroupBy(x => x.Interval.GetSemitonesFromRoot() + x.Enharmonic)
                .OrderBy(x => x.Key)
                .SelectMany(x => x.OrderBy(a => -a.Enharmonic))
                .ToList();

            var answerIndex = 0;

            // Slots are filled in order, and any slot past the end of the answer list is hidden,
            // as happens when fewer intervals are trained than there are slots.
            Answers.ForEach(x =>
            {
                if (answerIndex >= answers.Count)
                {
                    x.IsVisible = false;
                }
                else
                {
                    var answerWithInterval = (IntervalTrainerAnswer)x;

                    answerWithInterval.Interval = answers[answerIndex];
                    answerWithInterval.Name = IntervalsType.GetNameForInterval(answers[answerIndex]);
                    x.IsVisible = true;
                }

                answerIndex++;
            });

            TopAnswer = "?";
        }

        protected override bool IsAnswerCorrect(TrainerAnswer answer)
        {
            var intervalAnswer = (IntervalTrainerAnswer)answer;

            // Requires the exact interval; because same-sounding distractors were removed, the
            // correct one is the only option with its semitone count.
            return _currentQuestion.Interval == intervalAnswer.Interval;
        }

        protected override bool IsQuestionAsked()
        {
            return _currentQuestion != null;
        }

        protected override async Task PlayQuestionSound()
        {
            // Root first, then the interval note after DelayBetweenIntervalNotes.
            _notePlayerService.PlayNote(_currentQuestion.Root.ToOffset(), _currentQuestion.Root.Octave);
            await Task.Delay(DelayBetweenIntervalNotes);
            _notePlayerService.PlayNote(_currentQuestion.IntervalNote.ToOffset(), _currentQuestion.IntervalNote.Octave);
        }

        protected override async Task PlayAnswerSound(TrainerAnswer answer)
        {
            // After a wrong answer the pair is replayed only when question replay is enabled.
            if (answer.IsCorrect || IsQuestionReplayEnabled)
            {
                await PlayQuestionSound();
            }
        }

        protected override void RevealAnswer(TrainerAnswer answer)
        {
            // Nothing is revealed after a wrong answer.
            if (answer.IsCorrect)
            {
                IsAnswerIntervalAscending = _currentQuestion.Ascending;

                // Ascending questions show the first-played note on the left, descending ones on
                // the right; each label is the note name followed by its octave.
                if (IsAnswerIntervalAscending)
                {
                    LeftAnswer = $"{NotesType.GetNameForNote(_currentQuestion.Root)}{_currentQuestion.Root.Octave}";
                    RightAnswer = $"{NotesType.GetNameForNote(_currentQuestion.IntervalNote)}{_currentQuestion.IntervalNote.Octave}";
                }
                else
                {
                    RightAnswer = $"{NotesType.GetNameForNote(_currentQuestion.Root)}{_currentQuestion.Root.Octave}";
                    LeftAnswer = $"{NotesType.GetNameForNote(_currentQuestion.IntervalNote)}{_currentQuestion.IntervalNote.Octave}";
                }

                IsIntervalAnswerRevealed = true;
            }
        }

        protected override void HideAnswer()
        {
            IsIntervalAnswerRevealed = false;
        }

        private bool CheckNoteInRange(NoteWithEnharmonicAndOctave note)
        {
            // The bounds are inclusive, so a note equal to the lowest or highest supported note
            // passes.
            return !note.LowerThan(AppConstants.LowestSupportedNote) &&
                !note.HigherThan(AppConstants.HighestSupportedNote);
        }
    }
}
