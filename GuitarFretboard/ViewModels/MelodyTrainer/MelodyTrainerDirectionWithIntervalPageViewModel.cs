/*
 * Runs a melody-trainer mode in which each note after the first is answered by its signed semitone
 * distance from the previous note, so the user names both the direction and the interval. The
 * answer pool holds each configured distance plus its negation. Labels come from interval names,
 * and each question offers only the correct answer and its mirror in the other direction. In the
 * Opposite label mode, the answers already given are summed into an offset from the first
 * question's note. That offset lets the pool buttons and later answered questions show the note
 * each answer lands on.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GuitarFretboard.ViewModels.MelodyTrainer
{
    class MelodyTrainerDirectionWithIntervalPageViewModel : MelodyTrainerBaseViewModel
    {
        public MelodyTrainerDirectionWithIntervalPageViewModel(
           INavigationService navigationService,
           ITelemetryService telemetryService,
           INoteTrackPlayerService noteTrackPlayerService,
           IMelodyGenerationService melodyGenerationService,
           IScaleService scaleService,
           ITimerService timerService,
           IDialogsService dialogsService,
           ISettingsService settingsService,
           IUIThreadDispatcher uiThreadDispatcher,
           IPurchaseService purchaseService,
           INotePlayerService notePlayerService)
           : base(navigationService, telemetryService, noteTrackPlayerService, melodyGenerationService, scaleService, timerService, dialogsService, settingsService, uiThreadDispatcher, purchaseService, notePlayerService)
        {

        }

        public override string ScreenName => "Melody trainer direction with interval";
        public override bool IsDirectional => true;
        public override bool IsNoteTrainer => false;

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // The limit of two is added before the base call so it is in the parameters the base
            // receives; it matches the correct answer plus its opposite-direction twin.
            parameters.Add("maxAnswerOptions", 2);
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Builds the choice list from signed distances: with the previous note C and the current
        /// note E (+4), the options are the +4 answer and the -4 answer. For a unison (0) only the
        /// correct answer is returned.
        /// </summary>
        public override int[] GetAnswerOptionsIndicesForQuestion(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool, int maxNumberOfAnswers)
        {
            var distance = previousNote.GetDistanceToWithDirection(note);
            var correct = (DirectionWithIntervalRelativeToPreviousNoteAnswer)GetCorrectAnswer(previousNote, note, answerPool);
            var indices = new List<int> { answerPool.IndexOf(correct) };
            if (correct.Distance != 0)
            {
                // This relies on the pool holding the negation of every nonzero distance, which
                // GetAnswerPool guarantees; First throws if no such answer exists.
                indices.Add(answerPool.IndexOf(answerPool.First(x => ((DirectionWithIntervalRelativeToPreviousNoteAnswer)x).Distance == -distance)));
            }
            return indices.ToArray();
        }

        public override IEnumerable<MelodyTrainerAnswer> GetAnswerPool()
        {
            // Each configured distance becomes an answer whose Direction equals its Distance, so
            // the sign carries the direction.
            var pool = _distances.Select(x => new DirectionWithIntervalRelativeToPreviousNoteAnswer { Direction = x, Distance = x }).ToList();
            // The query is materialised with ToList before AddRange, so the negated copies are
            // built from the original entries only. Zero is skipped, so unison appears once; for
            // example, distances {0, 4, 12} give {0, 4, 12, -4, -12}.
            pool.AddRange(pool.Where(x => x.Distance != 0).Select(x => new DirectionWithIntervalRelativeToPreviousNoteAnswer { Direction = -x.Direction, Distance = -x.Distance }).ToList());
            return pool;
        }

        public override void InitializePoolLabels(IEnumerable<MelodyTrainerAnswer> pool)
        {
            pool.ForEach(x =>
            {
                var answer = (DirectionWithIntervalRelativeToPreviousNoteAnswer)x;
                // The absolute value is used so that up and down answers of the same size share
                // one label: octaves get "O", unison gets "U", and every other size is named as an
                // interval.
                if (Math.Abs(answer.Distance) == 12)
                {
                    answer.Name = "O";
                }
                else if (answer.Distance == 0)
                {
                    answer.Name = "U";
                }
                else
                {
                    var interval = ((IntervalOffset)Math.Abs(answer.Distance)).ToIntervalWithEnharmonic();
                    answer.Name = IntervalsType.GetNameForInterval(interval);
                    if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.EnharmonicEquivalents)
                    {
                        // Compound intervals are left out of the equivalents, so only
                        // simple-interval spellings are listed, separated by two spaces.
                        answer.Equivalents = string.Join("  ", interval.GetEnharmonicEquivalents()
                            .Where(c => c.Interval != PureInterval.Ninth && c.Interval != PureInterval.Eleventh && c.Interval != PureInterval.Thirteenth)
                            .Select(d => IntervalsType.GetNameForInterval(d)));
                    }
                }
            });
        }

        public override MelodyTrainerAnswer GetCorrectAnswer(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answersPool)
        {
            var distance = previousNote.GetDistanceToWithDirection(note);
            // The signed distance must match exactly, so up and down answers of the same interval
            // are never confused; First throws if the distance is not in the pool.
            return answersPool.First(x => ((DirectionWithIntervalRelativeToPreviousNoteAnswer)x).Distance == distance);
        }

        public override void UpdatePoolLabelsForQuestionNote(IEnumerable<MelodyTrainerAnswer> pool, NoteWithEnharmonic root, MelodyTrainerQuestion question)
        {
            if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.Opposite)
            {
                var index = Questions.IndexOf(question);

                // Note labels can only be computed when every earlier question has an answer,
                // because the current note is rebuilt from those answers rather than from the
                // played notes.
                if (Questions.Take(index).All(x => x.Answer != null))
                {
                    // The first question's answer has distance 0, so the sum is the offset of the
                    // user's reconstructed previous note from the first note; for example, answers
                    // 0, +4 and -2 give +2.
                    var offset = Questions.Take(index).Sum(x => ((DirectionWithIntervalRelativeToPreviousNoteAnswer)x.Answer).Distance);
                    var currentNote = Questions.First().Note.GetNoteOffsetWithOctaveAtDistance(offset);

                    var notes = root.GetNotesForIntervals(Intervals);

                    pool.ForEach(x =>
                    {
                        var answer = (DirectionWithIntervalRelativeToPreviousNoteAnswer)x;
                        var answerNote = currentNote.GetNoteOffsetWithOctaveAtDistance(answer.Distance);
                        // The note is spelled as it appears among the root's interval notes when
                        // present, otherwise with a default spelling.
                        var note = notes.FirstOrDefault(a => a.ToOffset() == answerNote.Note) ?? answerNote.Note.ToNoteWithEnharmonic();
                        answer.Equivalents = NotesType.GetNameForNote(note);
                    });
                }
                else
                {
                    // If there is a gap in earlier answers, the note labels are cleared rather
                    // than left showing notes from a stale starting point.
                    pool.ForEach(x =>
                    {
                        ((DirectionWithIntervalRelativeToPreviousNoteAnswer)x).Equivalents = null;
                    });
                }
            }
        }

        /// <summary>
        /// Changing one answer shifts the starting note of every later answer, so the answered
        /// questions that follow are relabelled in order.
        /// </summary>
        public override void UpdateQuestionsOnQuestionAnswer(NoteWithEnharmonic root, MelodyTrainerQuestion question)
        {
            if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.Opposite)
            {
                var index = Questions.IndexOf(question);

                if (Questions.Take(index).All(x => x.Answer != null))
                {
                    var notes = root.GetNotesForIntervals(Intervals);

                    // Take(index + 1) includes the just-answered question, so the offset points at
                    // the note that the next question starts from.
                    var offset = Questions.Take(index + 1).Sum(x => ((DirectionWithIntervalRelativeToPreviousNoteAnswer)x.Answer).Distance);

                    for (var i = index + 1; i < Questions.Count; i++)
                    {
                        if (Questions[i].Answer == null)
                        {
                            // Relabelling stops at the first unanswered question, because the
                            // running offset cannot continue past it.
                            break;
                        }
                        var currentNote = Questions.First().Note.GetNoteOffsetWithOctaveAtDistance(offset);
                        var trackNote = (DirectionWithIntervalRelativeToPreviousNoteAnswer)Questions[i].Answer;
                        var answerNote = currentNote.GetNoteOffsetWithOctaveAtDistance(trackNote.Distance);
                        var note = notes.FirstOrDefault(x => x.ToOffset() == answerNote.Note) ?? answerNote.Note.ToNoteWithEnharmonic();
                        Questions[i].Equivalents = NotesType.GetNameForNote(note);
                        offset += trackNote.Distance;
                    }
                }
            }
        }
        public override MelodyTrainerAnswer GetAnswerForFirstQuestion(NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool)
        {
            // The first note is labelled by its note name, spelled as in the root's interval
            // notes; it has no previous note, so its distance and direction are both zero.
            var noteToCompare = RootNote.GetNotesForIntervals(Intervals).FirstOrDefault(x => x.ToOffset() == note.Note);

            return new DirectionWithIntervalRelativeToPreviousNoteAnswer
            {
                Name = NotesType.GetNameForNote(noteToCompare),
                Distance = 0,
                Direction = 0
            };
        }

        class DirectionWithIntervalRelativeToPreviousNoteAnswer : MelodyTrainerAnswer
        {
            public int Distance { get; set; }

            /// <summary>
            /// Only Distance is compared; because the pool sets Direction equal to Distance, this
            /// still tells up from down. The argument must be of this nested type or the cast
            /// throws.
            /// </summary>
            public override bool Equal(MelodyTrainerAnswer answer)
            {
                var cast = (DirectionWithIntervalRelativeToPreviousNoteAnswer)answer;
                return Distance == cast.Distance;
            }
        }
    }
}
