/*
 * Base for trainers that ask the user to name an interval. It reads the intervals to train and the
 * allowed directions from navigation parameters, then hands over to the shared game flow. It also
 * defines the question and answer shapes that its subclasses fill in.
 */
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.EarTrainer;

abstract class EarTrainerIdentifyIntervalBaseViewModel : EarTrainerBaseViewModel
{
    protected EarTrainerIdentifyIntervalBaseViewModel(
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
        
    public override bool IsNoteTrainer => false;
        
    protected IEnumerable<IntervalWithEnharmonic> IntervalsToTrain { get; private set; }
    protected bool IsIntervalAscending { get; private set; }
    protected bool IsIntervalDescending { get; private set; }
        
    /// <summary>
    /// The parameters are read before the base call because the base then runs InitializeGame and
    /// AskQuestion, which can use these properties.
    /// </summary>
    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        // Back navigation keeps the intervals and directions of the running game.
        if (parameters.NavigationMode != NavigationMode.Back)
        {
            if (parameters.TryGetValue("intervals", out IEnumerable<IntervalWithEnharmonic> intervals))
            {
                IntervalsToTrain = intervals;
            }

            if (parameters.TryGetValue("isIntervalAscending", out bool isIntervalAscending))
            {
                IsIntervalAscending = isIntervalAscending;
            }

            if (parameters.TryGetValue("isIntervalDescending", out bool isIntervalDescending))
            {
                IsIntervalDescending = isIntervalDescending;
            }
        }
        
        base.OnNavigatedTo(parameters);
    }

    /// <summary>
    /// One asked interval: the root note, the note the interval leads to, and whether it is played
    /// ascending.
    /// </summary>
    protected class IntervalQuestion
    {
        public IntervalWithEnharmonic Interval { get; set; }
        public bool Ascending { get; set; }
        public NoteWithEnharmonicAndOctave Root { get; set; }
        public NoteWithEnharmonicAndOctave IntervalNote { get; set; }
    }

    /// <summary>
    /// Carries the chosen interval so that IsAnswerCorrect can compare it with the question.
    /// </summary>
    protected class IntervalTrainerAnswer : TrainerAnswer
    {
        public IntervalWithEnharmonic Interval { get; set; }
    }
}
