/*
 * Drives the melody trainer mode where each note is answered by its interval above the root,
 * regardless of the previous note. The pool holds one answer per entry of Intervals. The correct
 * answer is found from the note's offset from RootNote, and distractors are drawn at random from
 * the rest of the pool. Labels are interval names, with enharmonic equivalents added at
 * initialization or, in Opposite mode, the note names each interval reaches from the current root.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.MelodyTrainer;

internal class MelodyTrainerIntervalRelativeToRootPageViewModel : MelodyTrainerBaseViewModel
{
    /// <summary>
    /// Two answers are equal only when both the interval and its enharmonic spelling match, so
    /// spellings that share an offset stay distinct options.
    /// </summary>
    private class IntervalRelativeToRootAnswer : MelodyTrainerAnswer
    {
        public IntervalWithEnharmonic Interval { get; set; }
        public override bool Equal(MelodyTrainerAnswer answer)
        {
            var a = (IntervalRelativeToRootAnswer)answer;
            return this.Interval.Interval == a.Interval.Interval && this.Interval.Enharmonic == a.Interval.Enharmonic;
        }
    }

    public MelodyTrainerIntervalRelativeToRootPageViewModel(INavigationService navigationService,
        ITelemetryService telemetryService,
        INoteTrackPlayerService noteTrackPlayerService,
        IMelodyGenerationService melodyGenerationService,
        IScaleService scaleService,
        ITimerService timerService,
        IDialogsService dialogsService,
        ISettingsService settingsService,
        IUIThreadDispatcher uithreadDispatcher,
        IPurchaseService purchaseService,
        INotePlayerService notePlayerService) : base(navigationService,
            telemetryService,
            noteTrackPlayerService,
            melodyGenerationService,
            scaleService,
            timerService,
            dialogsService,
            settingsService,
            uithreadDispatcher,
            purchaseService,
            notePlayerService)
    {
    }

    public override string ScreenName => "Melody trainer interval relative to root";

    public override bool IsDirectional => false;
    public override bool IsNoteTrainer => false;

    public override int[] GetAnswerOptionsIndicesForQuestion(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool, int maxNumberOfAnswers)
    {
        var direction = Math.Abs(previousNote.GetDistanceToWithDirection(note)) % 12;
        var minDistance = previousNote.GetDistanceToWithDirection(StartNote.ToNoteOffsetWithOctave());
        var maxDistance = previousNote.GetDistanceToWithDirection(EndNote.ToNoteOffsetWithOctave());
        var indices = new List<int>();
        // The correct answer goes first. Each other slot takes a random not-yet-chosen pool
        // answer, with no range filter, until maxNumberOfAnswers is reached or the pool runs out.
        // The deferred fitting query is counted and indexed before indices changes, so both calls
        // see the same candidates.
        indices.Add(answerPool.IndexOf(this.GetCorrectAnswer(previousNote, note, answerPool)));
        for (int i = 1; i < maxNumberOfAnswers; i++)
        {
            var fitting = answerPool.Where(x =>
            {
                var answer = (IntervalRelativeToRootAnswer)x;
                if (indices.Any(idx => ((IntervalRelativeToRootAnswer)answerPool[idx]).Equal(answer)))
                {
                    return false;
                }
                return true;
            });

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

    public override IEnumerable<MelodyTrainerAnswer> GetAnswerPool()
    {
        // Direction is 0 for every answer because an interval above the root carries no up or
        // down.
        return this.Intervals.Select(x => new IntervalRelativeToRootAnswer()
        {
            Direction = 0,
            Interval = x
        })
        .ToList();
    }

    public override void InitializePoolLabels(IEnumerable<MelodyTrainerAnswer> pool)
    {
        pool.ForEach(x =>
        {
            var answer = (IntervalRelativeToRootAnswer)x;
            answer.Name = IntervalsType.GetNameForInterval(answer.Interval);
            if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.EnharmonicEquivalents)
            {
                // Enharmonic spellings are joined with two spaces, and only for the
                // EnharmonicEquivalents label type.
                answer.Equivalents = string.Join("  ", answer.Interval.GetEnharmonicEquivalents().Select(b => IntervalsType.GetNameForInterval(b)));
            }
            return;
        });
    }

    public override void UpdatePoolLabelsForRoot(IEnumerable<MelodyTrainerAnswer> pool, NoteWithEnharmonic root)
    {
        // In Opposite mode each answer is labelled with the note its interval reaches from the
        // given root, so these labels depend on the root passed in.
        if (AdditionalLabelType == MelodyTrainerAdditionalLabelType.Opposite)
        {
            pool.ForEach(x =>
            {
                var answer = (IntervalRelativeToRootAnswer)x;
                var noteForInterval = root.GetNoteForInterval(answer.Interval);
                answer.Equivalents = NotesType.GetNameForNote(noteForInterval);
            });
        }
    }

    public override MelodyTrainerAnswer GetCorrectAnswer(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answersPool)
    {
        var distance = previousNote.GetDistanceToWithDirection(note);
        var root = this.RootNote.ToNoteOffsetWithOctave();
        // Matches on the note's offset from RootNote, not on the step from previousNote. If two
        // spellings share that offset, First returns the one listed earlier in Intervals, and it
        // throws when none match.
        var intervalDistance = note.GetOffsetFromRoot(root);
        return answersPool.First(x => ((IntervalRelativeToRootAnswer)x).Interval.ToOffset() == intervalDistance);
    }

    public override MelodyTrainerAnswer GetAnswerForFirstQuestion(NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool)
    {
        var root = this.RootNote.ToNoteOffsetWithOctave();
        var interval = note.GetOffsetFromRoot(root);
        // Uses the same offset match as GetCorrectAnswer and returns an existing pool entry; the
        // first note needs no previous note.
        return answerPool.First(x => ((IntervalRelativeToRootAnswer)x).Interval.ToOffset() == interval);
    }
}
