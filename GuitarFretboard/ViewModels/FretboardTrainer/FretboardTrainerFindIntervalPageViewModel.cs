/*
 * Runs a find-the-interval drill with no restriction on where the answer is tapped. Each question
 * shows the root as a labelled marker and names an interval, and a tap anywhere that sounds the
 * interval note is correct. The base class drives the order of calls, and this class supplies
 * question setup, playback, validity, correctness, and marker reveal and hide.
 * SetRandomCurrentQuestion fills CurrentQuestion, which every later step reads. Markers are found
 * with First by string and fret, which throws if none matches.
 */
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.FretboardTrainer
{
    internal class FretboardTrainerFindIntervalPageViewModel : FretboardTrainerIntervalBaseViewModel
    {
        /// <summary>
        /// Chooses between naming the interval actually tapped and showing "X" on a wrong tap. It
        /// is set only from navigation parameters.
        /// </summary>
        private bool _showWrongAnswerOnTheFretboard;

        #region Constructors

        public FretboardTrainerFindIntervalPageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService,
            ITimerService timerService,
            ITuningService tuningService,
            IFretboardService fretboardService,
            IScalePaletteService scalePaletteService,
            IFretboardPaletteService fretboardPaletteService,
            INotePlayerService notePlayerService,
            IDialogsService dialogsService) : base(
            navigationService,
            telemetryService,
            settingsService,
            timerService,
            tuningService,
            fretboardService,
            scalePaletteService,
            fretboardPaletteService,
            notePlayerService,
            dialogsService)
        {
        }
        #endregion
        public override bool IsFindTrainer => true;

        /// <summary>
        /// The wrong-answer labelling flag is read only when the navigation mode is New.
        /// On any other arrival the field keeps its current value, which is false by default.
        /// </summary>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            if (parameters.NavigationMode == NavigationMode.New &&
                parameters.TryGetValue("showWrongAnswerOnTheFretboard", out bool showWrongAnswerOnTheFretboard))
            {
                _showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
            }

            // The flag is stored before the base handler runs, so anything the base starts on
            // arrival already sees it.
            base.OnNavigatedTo(parameters);
        }
        protected override void AskQuestion()
        {
            // Markers from the previous question are cleared before a new question is chosen.
            HideAllMarkers();
            SetRandomCurrentQuestion();
            // The root marker is labelled with the unison name in the success colour. Staying
            // visible makes IsAnswerValid refuse taps on it.
            var rootMarker = Markers.First(x => x.String == CurrentQuestion.RootNoteLocation.String && x.Fret == CurrentQuestion.RootNoteLocation.Fret);
            rootMarker.Text = IntervalsType.GetNameForInterval(new IntervalWithEnharmonic() { Interval = PureInterval.Unison });
            rootMarker.IsVisible = true;
            rootMarker.Color = MarkerSuccessColor;
            RefreshMarkers();
            Question = $"Find {IntervalsType.GetNameForInterval(CurrentQuestion.Interval)} interval on the fretboard";
        }

        protected override async Task PlayQuestionSound()
        {
            // The root plays first, then after DelayBetweenIntervalNotes the interval note at its
            // own octave.
            _notePlayerService.PlayNote(CurrentQuestion.RootNoteLocation.Note, CurrentQuestion.RootNoteLocation.Octave);
            await Task.Delay(DelayBetweenIntervalNotes);
            _notePlayerService.PlayNote(CurrentQuestion.IntervalNoteLocation.Note, CurrentQuestion.IntervalNoteLocation.Octave);
        }

        protected override async Task PlayAnswerSound(FretboardLocation tapLocation)
        {
            _notePlayerService.PlayNote(CurrentQuestion.RootNoteLocation.Note, CurrentQuestion.RootNoteLocation.Octave);
            await Task.Delay(DelayBetweenIntervalNotes);
            // The tapped note and octave come from FretboardNotes, indexed by string first, then
            // fret.
            var fretboardNote = FretboardNotes[tapLocation.String][tapLocation.Fret];
            _notePlayerService.PlayNote(fretboardNote.Note, fretboardNote.Octave);
        }
        protected override bool IsAnswerValid(FretboardLocation tapLocation)
        {
            // Any location is allowed unless its marker is already visible, which covers the root
            // and earlier revealed taps.
            return !Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String).IsVisible;
        }
        protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
        {
            // The expected note is derived from the root offset and interval offset and compared
            // with the tapped note only. Every fretboard position sounding that note, in any
            // octave, counts as correct.
            return CurrentQuestion.Root.ToOffset().GetIntervalNoteRelativeToRoot(CurrentQuestion.Interval.ToOffset()) == FretboardNotes[tapLocation.String][tapLocation.Fret].Note;
        }
        protected override void RevealAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
        {
            var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
            if (isAnswerCorrect)
            {
                marker.Color = MarkerSuccessColor;
                // A correct tap shows the asked interval's name.
                marker.Text = IntervalsType.GetNameForInterval(CurrentQuestion.Interval);
            }
            else
            {
                marker.Color = MarkerFailColor;

                if (_showWrongAnswerOnTheFretboard)
                {
                    // With the flag on, the root's forward distance to the tapped note is cast to
                    // an interval and named through WrongIntervalNameMap.
                    var intervalNoteOnTheFretboard = FretboardNotes[tapLocation.String][tapLocation.Fret].Note;
                    var interval = (IntervalOffset)CurrentQuestion.Root.ToOffset().ForwardDistanceTo(intervalNoteOnTheFretboard);
                    marker.Text = interval.MapToString(WrongIntervalNameMap);
                }
                else
                {
                    // Without the flag, a wrong tap shows only "X".
                    marker.Text = "X";
                }
            }
            // The marker becomes visible after its colour and text are set, followed by
            // RefreshMarkers.
            marker.IsVisible = true;
            RefreshMarkers();
        }

        protected override void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
        {
            var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
            // Only the tapped marker is hidden, and the root marker stays visible.
            marker.IsVisible = false;
            RefreshMarkers();
        }
    }
}
