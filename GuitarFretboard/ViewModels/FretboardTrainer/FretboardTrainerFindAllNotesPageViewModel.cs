/*
 * Runs a drill that asks for one note at a time and has the player tap every place it occurs
 * within the selected fret and string area. InitializeGame builds a random pool without repeats
 * from the trained notes found in that area. AskQuestion sets _currentQuestion, which the answer
 * checks, sounds and reveal methods all read. Correct taps leave a visible marker, and wrong taps
 * are shown and then hidden again. A question is complete once every marker in the area holding
 * that note is visible.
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
    internal class FretboardTrainerFindAllNotesPageViewModel : FretboardTrainerNoteBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Each entry carries the lowest octave at which its note appears in the area, so the
        /// question sound falls inside the practised range.
        /// </summary>
        private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> _questionPool;

        private NoteWithEnharmonicAndOctave _currentQuestion;
        /// <summary>
        /// Defaults to false, so wrong taps show "X" unless navigation passes the flag.
        /// </summary>
        private bool _showWrongAnswerOnTheFretboard;
        #endregion

        public FretboardTrainerFindAllNotesPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService, ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService, IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService, IDialogsService dialogsService) : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService, scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService)
        {
        }

        public override bool IsFindTrainer => true;

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // Read only on a fresh navigation, so returning to the page keeps the earlier setting.
            if (parameters.NavigationMode == NavigationMode.New &&
                parameters.TryGetValue("showWrongAnswerOnTheFretboard", out bool showWrongAnswerOnTheFretboard))
            {
                _showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
            }

            base.OnNavigatedTo(parameters);
        }

        protected override void InitializeGame()
        {
            // Trained notes that never occur in the area are dropped, so every question has at
            // least one location to find.
            var distinctNotesOnFretboard = GetDistinctNotesInArea(StartFret, EndFret, StartString, EndString);

            var trainedNotesInTheArea = NotesToTrain
                .Where(x => distinctNotesOnFretboard.Contains(x.ToOffset()))
                .ToList();

            _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(
                trainedNotesInTheArea
                    .Select(x => new NoteWithEnharmonicAndOctave()
            {
                Note = x.Note,
                Enharmonic = x.Enharmonic,
                Octave = GetLowestOctaveOfNoteInFretsRange(x.ToOffset(), StartFret, EndFret, StartString, EndString)
            }).ToList(), true);
        }

        protected override void AskQuestion()
        {
            HideAllMarkers();

            // Until the first call this stays null, and IsQuestionAsked reports false.
            _currentQuestion = _questionPool.GetNextItem();

            Question = $"Find all locations of {NotesType.GetNameForNote(_currentQuestion)} on the fretboard";
        }

        protected override bool IsQuestionAsked() => _currentQuestion != null;

        /// <summary>
        /// A tap counts only on a cell whose marker is hidden, so an already found location cannot
        /// be scored twice; a marker must exist for the tapped location.
        /// </summary>
        protected override bool IsAnswerValid(FretboardLocation tapLocation) =>
            Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String).IsVisible == false;

        protected override Task PlayAnswerSound(FretboardLocation tapLocation)
        {
            var noteWithInterval = FretboardNotes[tapLocation.String][tapLocation.Fret];
            _notePlayerService.PlayNote(noteWithInterval.Note, noteWithInterval.Octave);
            return Task.CompletedTask;
        }

        protected override Task PlayQuestionSound()
        {
            _notePlayerService.PlayNote(_currentQuestion.ToOffset(), _currentQuestion.Octave);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The match is by note offset only: the octave is not compared, so any octave of the asked
        /// note is correct.
        /// </summary>
        protected override bool IsAnswerCorrect(FretboardLocation tapLocation) =>
            FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.ToOffset();

        protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
        {
            var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);

            if (isCorrectAnswer)
            {
                marker.Color = MarkerSuccessColor;
                var fretboardNoteWithInterval = FretboardNotes[tapLocation.String][tapLocation.Fret];
                marker.Text = NotesType.GetNameForNote(_currentQuestion);
            }
            else
            {
                marker.Color = MarkerFailColor;

                // A wrong tap shows the note actually there when enabled, otherwise a plain "X".
                if (_showWrongAnswerOnTheFretboard)
                {
                    marker.Text = FretboardNotes[tapLocation.String][tapLocation.Fret].Note.MapToString(NotesMap);
                }
                else
                {
                    marker.Text = "X";
                }
            }

            marker.IsVisible = true;
            RefreshMarkers();
        }

        protected override void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
        {
            // Correct markers stay visible because the completion check counts them, while wrong
            // ones are hidden so the cell can be tapped again.
            if (!isAnswerCorrect)
            {
                var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
                marker.IsVisible = false;
                RefreshMarkers();
            }
        }

        protected override bool IsCompositAnswerCorrect()
        {
            // For example, if the asked note sits on three cells in the area and two are found,
            // All is false; the third tap makes it true. Markers outside the area are ignored.
            return Markers.Where(x => x.Fret >= StartFret && x.Fret <= EndFret && x.String >= StartString && x.String <= EndString)
                .Where(x => FretboardNotes[x.String][x.Fret].Note == _currentQuestion.ToOffset())
                .All(x => x.IsVisible == true);
        }
    }
}
