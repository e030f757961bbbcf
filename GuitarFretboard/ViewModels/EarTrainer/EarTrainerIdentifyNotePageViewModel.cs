/*
 * Runs a single-note ear-training game. Navigation supplies the note names to train plus a start
 * and end note, and InitializeGame builds a nested no-repeat question pool over that range. Each
 * AskQuestion draws one note with an octave into _currentQuestion and fills the answer slots with
 * it and random other trained names. Answers are judged by comparing ToOffset values, and the
 * sound and reveal methods read the same _currentQuestion.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.EarTrainer
{
    internal class EarTrainerIdentifyNotePageViewModel : EarTrainerBaseViewModel
    {
        private IEnumerable<NoteWithEnharmonic> _notesToTrain;
        /// <summary>
        /// _startNote and _endNote bound the range the question pool is built from.
        /// </summary>
        private NoteWithEnharmonicAndOctave _startNote;
        private NoteWithEnharmonicAndOctave _endNote;

        protected class NoteTrainerAnswer : TrainerAnswer
        {
            public NoteWithEnharmonic Note { get; set; }
        }

        private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> _questionsPool;
        private NoteWithEnharmonicAndOctave _currentQuestion;
        private bool _checkWhetherQuestionsRepeats;

        public EarTrainerIdentifyNotePageViewModel(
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

        public override bool IsNoteTrainer => true;

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // Values are only read on forward navigation, so returning keeps the current setup; a
            // missing key leaves the earlier value in place.
            if (parameters.NavigationMode != NavigationMode.Back)
            {
                if (parameters.TryGetValue<IEnumerable<NoteWithEnharmonic>>("notes", out var notes))
                {
                    _notesToTrain = notes;
                }

                if (parameters.TryGetValue<NoteWithEnharmonicAndOctave>("startNote", out var startNote))
                {
                    _startNote = startNote;
                }

                if (parameters.TryGetValue<NoteWithEnharmonicAndOctave>("endNote", out var endNote))
                {
                    _endNote = endNote;
                }
            }

            base.OnNavigatedTo(parameters);
        }

        protected override void InitializeGame()
        {
            // The pool must exist before the first AskQuestion draws from it.
            _questionsPool = GetQuestionPool();

            Answers = IEnumerableExtensions.CreateMany(_ => new NoteTrainerAnswer(), MaxAnswerOptions);
        }

        protected override void AskQuestion()
        {
            _currentQuestion = _questionsPool.GetNextItem();

            // Every trained note with the question's offset is left out of the distractors, so
            // only one option matches the played note.
            var remainingNotes = _notesToTrain.Where(x => x.ToOffset() != _currentQuestion.ToOffset()).ToList();

            remainingNotes.Shuffle();

            var answers = remainingNotes.GetRandomSubRange(MaxAnswerOptions - 1);
            // The question note joins as the correct option, with the spelling it was drawn with.
            answers.Add(_currentQuestion);

            // Ordered by offset, and within one offset by higher enharmonic value first.
            answers = answers
                .GroupBy(x => x.ToOffset())
                .OrderBy(x => x.Key)
                .SelectMany(x => x.OrderBy(a => -a.Enharmonic))
                .ToList();

            var answerIndex = 0;

            // Slots are filled in order, and any slot past the end of the answer list is hidden.
            Answers.ForEach(x =>
            {
                if (answerIndex >= answers.Count)
                {
                    x.IsVisible = false;
                }
                else
                {
                    var answerWithCustomProps = (NoteTrainerAnswer)x;

                    answerWithCustomProps.Note = answers[answerIndex];
                    answerWithCustomProps.Name = NotesType.GetNameForNote(answers[answerIndex]);
                    x.IsVisible = true;
                }

                answerIndex++;
            });

            TopAnswer = "?";
        }

        protected override bool IsQuestionAsked()
        {
            return _currentQuestion != null;
        }

        protected override Task PlayQuestionSound()
        {
            _notePlayerService.PlayNote(_currentQuestion.ToOffset(), _currentQuestion.Octave);
            return Task.CompletedTask;
        }

        /// <summary>
        /// After a wrong answer the note is replayed only when question replay is enabled.
        /// </summary>
        protected override Task PlayAnswerSound(TrainerAnswer answer)
        {
            if (answer.IsCorrect || IsQuestionReplayEnabled)
            {
                _notePlayerService.PlayNote(_currentQuestion.ToOffset(), _currentQuestion.Octave);
            }

            return Task.CompletedTask;
        }

        protected override bool IsAnswerCorrect(TrainerAnswer answer)
        {
            var noteAnswer = ((NoteTrainerAnswer)answer).Note;

            // Any option with the question's offset counts as correct; the distractor filter
            // leaves just one such option.
            return _currentQuestion.ToOffset() == noteAnswer.ToOffset();
        }

        protected override void RevealAnswer(TrainerAnswer answer)
        {
            // Unlike the interval game, the name is revealed whether the answer was right or
            // wrong, and it is shown without an octave.
            TopAnswer = NotesType.GetNameForNote(_currentQuestion);
        }

        private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> GetQuestionPool()
        {
            // Notes in the range come paired with an index in Item1, grouped in blocks of six that
            // are each split into runs of three, e.g. indices 0–5 become 0–2 and 3–5, and 6–11
            // become 6–8 and 9–11. Only the innermost retrievers are built with shuffling
            // disabled; the outer ones receive lists of retrievers instead of notes.
            return new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(
                GetNoteRangeWithIndex(_startNote, _endNote, _notesToTrain)
                    .GroupBy(x => x.Item1 / 6).Select(x =>
                           new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(x.GroupBy(y => y.Item1 / 3).Select(y =>
                                 new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(y.Select(t => t.Item2).ToList(), shuffle: false)).ToList()))
                    .ToList());
        }
    }
}
