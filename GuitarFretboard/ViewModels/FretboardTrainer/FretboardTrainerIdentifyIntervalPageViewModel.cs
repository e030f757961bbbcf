/*
 * Runs a trainer that marks two fretboard notes, the root labelled as unison and the other with
 * "?", and asks the user to pick the interval between them from a set of named buttons.
 * InitializeGame runs the base setup first, then takes the answer pool from _questionPool and
 * creates _maxAnswerOptions answer slots. AskQuestion draws a random question, fills the slots
 * with the correct interval plus random wrong ones, and places both markers. An answer counts only
 * if the interval and its enharmonic both match, and fretboard taps are never valid answers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

internal class FretboardTrainerIdentifyIntervalPageViewModel : FretboardTrainerIntervalBaseViewModel
{
    private class IntervalTrainerAnswer : TrainerAnswer
    {
        public IntervalWithEnharmonic Interval { get; set; }
    }

    /// <summary>
    /// Read from navigation; it sets how many answer slots exist, and one fewer wrong choices are
    /// drawn.
    /// </summary>
    private int _maxAnswerOptions;
    private IEnumerable<IntervalWithEnharmonic> _answersPool;

    public FretboardTrainerIdentifyIntervalPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService, ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService, IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService, IDialogsService dialogsService) : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService, scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService)
    {
    }

    public override bool IsFindTrainer => false;

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        if (parameters.NavigationMode == NavigationMode.New)
        {
            if (parameters.TryGetValue<int>("maxAnswerOptions", out var maxAnswerOptions))
                _maxAnswerOptions = maxAnswerOptions;
        }

        base.OnNavigatedTo(parameters);
    }

    protected override void AskQuestion()
    {
        HideAllMarkers();
        SetRandomCurrentQuestion();

        // Any interval with the same offset as the correct one is excluded, so another spelling of
        // the same sound is never offered next to it.
        var notCorrectAnswers = _answersPool.Where(x => x.ToOffset() != CurrentQuestion.Interval.ToOffset()).ToList();
        notCorrectAnswers.Shuffle();

        var answers = notCorrectAnswers.GetRandomSubRange(_maxAnswerOptions - 1);
        answers.Add(CurrentQuestion.Interval);
        // Sorts the choices by offset and, within one offset, by descending Enharmonic, so the
        // buttons appear in pitch order. For example, offsets 7, 3, 4 are shown as 3, 4, 7, and
        // the position of the correct answer does not give it away.
        answers = answers.GroupBy(x => x.ToOffset()).OrderBy(x => x.Key).SelectMany(x => x.OrderBy(a => -a.Enharmonic)).ToList();

        int answerIndex = 0;
        Answers.ForEach(x =>
        {
            // When there are fewer choices than slots, the extra slots are hidden rather than left
            // showing stale text.
            if (answerIndex >= answers.Count)
                x.IsVisible = false;
            else
            {
                // The cast relies on InitializeGame having filled Answers with
                // IntervalTrainerAnswer instances.
                var intervalTrainerAnswer = (IntervalTrainerAnswer)x;
                intervalTrainerAnswer.Interval = answers[answerIndex];
                intervalTrainerAnswer.Name = IntervalsType.GetNameForInterval(answers[answerIndex]);
                x.IsVisible = true;
            }

            answerIndex++;
        });

        var rootNoteMarker = Markers.First(x => x.String == CurrentQuestion.RootNoteLocation.String && x.Fret == CurrentQuestion.RootNoteLocation.Fret);
        rootNoteMarker.Text = IntervalsType.GetNameForInterval(new IntervalWithEnharmonic { Interval = PureInterval.Unison });
        rootNoteMarker.Color = MarkerSuccessColor;
        rootNoteMarker.IsVisible = true;

        var intervalNoteMarker = Markers.First(x => x.String == CurrentQuestion.IntervalNoteLocation.String && x.Fret == CurrentQuestion.IntervalNoteLocation.Fret);
        // RevealAnswer finds this marker again by its "?" text.
        intervalNoteMarker.Text = "?";
        intervalNoteMarker.Color = MarkerQuestionColor;
        intervalNoteMarker.IsVisible = true;

        RefreshMarkers();
    }

    protected override async Task PlayQuestionSound()
    {
        _notePlayerService.PlayNote(CurrentQuestion.RootNoteLocation.Note, CurrentQuestion.RootNoteLocation.Octave);
        // The two notes are played one after the other, DelayBetweenIntervalNotes apart, so the
        // interval is heard melodically.
        await Task.Delay(DelayBetweenIntervalNotes);
        _notePlayerService.PlayNote(CurrentQuestion.IntervalNoteLocation.Note, CurrentQuestion.IntervalNoteLocation.Octave);
    }

    protected override async Task PlayAnswerSound(TrainerAnswer answer)
    {
        // Only a correct answer replays the interval; a wrong answer plays nothing.
        if (answer.IsCorrect)
            await PlayQuestionSound();
    }

    protected override bool IsAnswerCorrect(TrainerAnswer answer)
    {
        var noteTrainerAnswer = (IntervalTrainerAnswer)answer;
        // The spelling must match exactly, not just the offset, so an enharmonic equivalent counts
        // as wrong.
        return CurrentQuestion.Interval.Interval == noteTrainerAnswer.Interval.Interval && CurrentQuestion.Interval.Enharmonic == noteTrainerAnswer.Interval.Enharmonic;
    }

    protected override void InitializeGame()
    {
        base.InitializeGame();

        _answersPool = _questionPool.GetAvailableIntervals();

        Answers = IEnumerableExtensions.CreateMany(x => new IntervalTrainerAnswer(), _maxAnswerOptions);
    }

    protected override void RevealAnswer(TrainerAnswer answer)
    {
        var questionTextMarker = Markers.First(x => x.IsVisible && x.Text == "?");
        questionTextMarker.Text = IntervalsType.GetNameForInterval(CurrentQuestion.Interval);
        questionTextMarker.Color = MarkerSuccessColor;

        RefreshMarkers();
    }

    protected override bool IsAnswerValid(FretboardLocation tapLocation) => false;
}
