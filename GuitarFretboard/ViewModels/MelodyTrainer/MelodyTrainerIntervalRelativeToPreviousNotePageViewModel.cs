/*
 * Drives the melody trainer mode where each note is answered as a signed semitone step from the
 * note before it. The answer pool holds one answer per entry of _distances, plus a negated copy of
 * every nonzero one. InitializePoolLabels names the pool answers once, and option selection draws
 * distractors from that pool. When the Opposite label type is on, the labels on pool answers and
 * on later answered questions are note names. They are worked out by chaining the recorded answer
 * distances from the first question's note.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.MelodyTrainer;

internal class MelodyTrainerIntervalRelativeToPreviousNotePageViewModel : MelodyTrainerBaseViewModel
{
    /// <summary>
    /// Answer whose Distance is the signed semitone step from the previous note; Equal compares
    /// only Distance, so Name and Direction play no part in matching.
    /// </summary>
    private class IntervalRelativeToPreviousNoteAnswer : MelodyTrainerAnswer
    {
        public int Distance { get; set; }
        public override bool Equal(MelodyTrainerAnswer answer)
        {
            var a = (IntervalRelativeToPreviousNoteAnswer)answer;
            return this.Distance == a.Distance;
        }
    }

    public MelodyTrainerIntervalRelativeToPreviousNotePageViewModel(INavigationService navigationService,
        ITelemetryService telemetryService,
        INoteTrackPlayerService noteTrackPlayerService,
        IMelodyGenerationService melodyGenerationService,
        IScaleService scaleService,
        ITimerService timerService,
        IDialogsService dialogsService,
        ISettingsService settingsService,
        IUIThreadDispatcher uiThreadDispatcher,
        IPurchaseService purchaseService,
        INotePlayerService notePlayerService) : base(navigationService,
            telemetryService,
            noteTrackPlayerService,
            melodyGenerationService,
            scaleService,
            timerService,
            dialogsService,
            settingsService,
            uiThreadDispatcher,
            purchaseService,
            notePlayerService)
    {
    }

    public override string ScreenName => "Melody trainer interval relative to previous note";
    public override bool IsDirectional => true;
    public override bool IsNoteTrainer => false;

    public override int[] GetAnswerOptionsIndicesForQuestion(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool, int maxNumberOfAnswers)
    {
        var distance = previousNote.GetDistanceToWithDirection(note);
        var minDistance = previousNote.GetDistanceToWithDirection(StartNote.ToNoteOffsetWithOctave());
        var maxDistance = previousNote.GetDistanceToWithDirection(EndNote.ToNoteOffsetWithOctave());
        // The correct answer always comes first. Each further slot takes a random pool answer not
        // yet chosen whose Distance lies between the signed distances from previousNote to
        // StartNote and to EndNote. For example, with those distances at -5 and +7, only answers
        // -5 through +7 qualify.
        var indices = new List<int>();
        indices.Add(answerPool.IndexOf(this.GetCorrectAnswer(previousNote, note, answerPool)));
        for (int i = 1; i < maxNumberOfAnswers; i++)
        {
            var fitting = answerPool.Where(x =>
            {
                var answer = (IntervalRelativeToPreviousNoteAnswer)x;
                if (indices.Any(idx => ((IntervalRelativeToPreviousNoteAnswer)answerPool[idx]).Equal(answer)))
                {
                    return false;
                }

                if(answer.Distance < minDistance || answer.Distance > maxDistance)
                {
                    return false;
                }

                return true;
            });

            // fitting is a deferred query that reads indices when it is enumerated; Count and
            // ElementAt both run before the next Add, so they see the same candidates. When
            // nothing fits, the loop stops early and fewer than maxNumberOfAnswers indices are
            // returned.
            var numberOfFittingCandidates = fitting.Count();
            if (numberOfFittingCandidates == 0)
            {
                break;
            }
            var candiateIndex = Random.Shared.Next(numberOfFittingCandidates);

            indices.Add(answerPool.IndexOf(fitting.ElementAt(candiateIndex)));
        }
        return indices.ToArray();
    }

    public override MelodyTrainerAnswer GetCorrectAnswer(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answersPool)
    {
        var distance = previousNote.GetDistanceToWithDirection(note);
        // Picks the pool answer with exactly the signed step, so a move four semitones up matches
        // the +4 answer; First throws if the pool has no such step.
        return answersPool.First(x => ((IntervalRelativeToPreviousNoteAnswer)x).Distance == distance);
    }

    public override IEnumerable<MelodyTrainerAnswer> GetAnswerPool()
    {
        var answers = this._distances.Select(x => new IntervalRelativeToPreviousNoteAnswer()
        {
            Direction = x,
            Distance = x
        })
        .ToList();
        // Mirrors each nonzero step as a descending one, so distances {0, 3, 7} yield 0, 3, 7, -3,
        // -7. The inner ToList copies the selection first, because otherwise AddRange would
        // enumerate the very list it is appending to.
        answers.AddRange(answers.Where(x => x.Distance != 0).Select(x => new IntervalRelativeToPreviousNoteAnswer()
        {
            Direction = -x.Direction,
            Distance = -x.Distance
        }).ToList());
        return answers;
    }

    public override void InitializePoolLabels(IEnumerable<MelodyTrainerAnswer> pool)
    {
        pool.ForEach(x =>
        {
            var answer = (IntervalRelativeToPreviousNoteAnswer)x;
            // Labels ignore the sign, so +4 and -4 get the same name. Octave and unison get fixed
            // short names and return before any enharmonic equivalents are set.
            if (Math.Abs(answer.Distance) == 12)
            {
                answer.Name = "O";
                return;
            }
            if (answer.Distance == 0)
            {
                answer.Name = "U";
                return;
            }
            var interval = ((IntervalOffset)Math.Abs(answer.Distance)).ToIntervalWithEnharmonic();
            answer.Name = IntervalsType.GetNameForInterval(interval);
            if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.EnharmonicEquivalents)
            {
                // Equivalent spellings are joined with two spaces, dropping ninth, eleventh and
                // thirteenth names.
                answer.Equivalents = string.Join("  ", interval.GetEnharmonicEquivalents()
                .Where(c => c.Interval != PureInterval.Ninth && c.Interval != PureInterval.Eleventh && c.Interval != PureInterval.Thirteenth)
                .Select(d => IntervalsType.GetNameForInterval(d)));
            }
            return;
        });
    }

    public override void UpdatePoolLabelsForQuestionNote(IEnumerable<MelodyTrainerAnswer> pool, NoteWithEnharmonic root, MelodyTrainerQuestion question)
    {
        if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.Opposite)
        {
            // Labels are filled in only when every question before this one has an answer, because
            // the current note is rebuilt from them: the first note shifted by the sum of their
            // distances. For example, answers 0 and +4 from C4 put the current note at E4, so a
            // pool answer of +3 is labelled G.
            var tmp = this.Questions.IndexOf(question);
            if(this.Questions.Take(tmp).All(x => x.Answer != null))
            { 
                var sumDistance = this.Questions.Take(tmp).Sum(x => ((IntervalRelativeToPreviousNoteAnswer)x.Answer).Distance);
                var currentNote = this.Questions.First().Note.GetNoteOffsetWithOctaveAtDistance(sumDistance);
                var notes = root.GetNotesForIntervals(this.Intervals);
                pool.ForEach(x =>
                {
                    var answer = (IntervalRelativeToPreviousNoteAnswer)x;
                    var answerNote = currentNote.GetNoteOffsetWithOctaveAtDistance(answer.Distance);
                    // Prefers the scale's spelling of that pitch class and falls back to the
                    // default enharmonic for notes outside the scale.
                    var currentInterval = notes.FirstOrDefault(x => x.ToOffset() == answerNote.Note) ?? answerNote.Note.ToNoteWithEnharmonic();
                    answer.Equivalents = NotesType.GetNameForNote(currentInterval);
                });
                return;
            }
            // A gap in the earlier answers leaves no note to start from, so the labels are cleared
            // instead.
            pool.ForEach(x =>
            {
                var answer = (IntervalRelativeToPreviousNoteAnswer)x;
                answer.Equivalents = null;
            });
        }
    }

    public override void UpdateQuestionsOnQuestionAnswer(NoteWithEnharmonic root, MelodyTrainerQuestion question)
    {
        if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.Opposite)
        {
            // Once this question is answered, relabels the answered questions that follow it,
            // adding each one's distance to the running sum. The walk stops at the first
            // unanswered question, since no later note can be derived past it.
            var tmp = this.Questions.IndexOf(question);
            if (this.Questions.Take(tmp).All(x => x.Answer != null))
            {
                var notes = root.GetNotesForIntervals(this.Intervals);
                // Take(tmp + 1) includes the current question's own answer, so the sum gives the
                // note this question ends on.
                var sumDistance = this.Questions.Take(tmp+1).Sum(x => ((IntervalRelativeToPreviousNoteAnswer)x.Answer).Distance);

                for (int i = tmp+1; i < this.Questions.Count; i++)
                {
                    var q = this.Questions[i];
                    if (q.Answer == null)
                    {
                        break;
                    }
                    var questionNote = this.Questions.First().Note.GetNoteOffsetWithOctaveAtDistance(sumDistance);
                    var answer = (IntervalRelativeToPreviousNoteAnswer)q.Answer;
                    var answerNote = questionNote.GetNoteOffsetWithOctaveAtDistance(answer.Distance);
                    var currentInterval = notes.FirstOrDefault(x => x.ToOffset() == answerNote.Note) ?? answerNote.Note.ToNoteWithEnharmonic();
                    q.Equivalents = NotesType.GetNameForNote(currentInterval);
                    sumDistance += answer.Distance;
                }
            }
        }
    }

    public override MelodyTrainerAnswer GetAnswerForFirstQuestion(NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool)
    {
        // The first question has no previous note, so it gets a new answer object, not one taken
        // from answerPool. That answer has a zero step and is named after the note's spelling in
        // the scale.
        var noteNote = this.RootNote.GetNotesForIntervals(this.Intervals).FirstOrDefault(x => x.ToOffset() == note.Note);
        return new IntervalRelativeToPreviousNoteAnswer()
        {
            Name = NotesType.GetNameForNote(noteNote),
            Distance = 0,
            IsAscending = true
        };
    }
}
