/*
 * Runs a find-the-note drill in which the answer must be tapped on one fret. InitializeGame builds
 * per-note location lists and a no-repeat question pool. Each AskQuestion takes the next note,
 * picks one of its locations at random, and covers every other fret in range. The chosen note, its
 * octave and the fret are kept in _currentQuestion. Playback, validity, correctness and reveal all
 * read that field, in the order the base class drives. Correctness compares the tapped note's
 * value with the question note's offset, so the octave does not matter.
 */
using System.Collections.Generic;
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
    internal class FretboardTrainerFindNoteOnFretPageViewModel : FretboardTrainerNoteBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Holds the current question: the spelled note with an octave, and the one fret on which
        /// it must be found.
        /// </summary>
        protected class FindNoteOnFretQuestion
        {
            public NoteWithEnharmonicAndOctave Note { get; set; }
            public int Fret { get; set; }
        }
        /// <summary>
        /// Supplies the next note to ask. It is built in InitializeGame only from trained notes
        /// that have a location entry.
        /// </summary>
        private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonic> _questionPool;
        /// <summary>
        /// Created on the first question and then reused, with AskQuestion overwriting its fields
        /// each time. IsQuestionAsked reads whether it is still null.
        /// </summary>
        private FindNoteOnFretQuestion _currentQuestion;
        /// <summary>
        /// Chooses between the tapped note's name and "X" on a wrong tap. It is set only from
        /// navigation parameters.
        /// </summary>
        private bool _showWrongAnswerOnTheFretboard;
        /// <summary>
        /// Per-note location lists that can each return a random location. AskQuestion takes the
        /// question's fret from them.
        /// </summary>
        private List<NoteLocationsWithRandomRetriever> _noteLocations;
        #endregion
        #region Constructors

        public FretboardTrainerFindNoteOnFretPageViewModel(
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

            // The flag is stored before the base handler runs, so anything started there already
            // sees it.
            base.OnNavigatedTo(parameters);
        }
        protected override void InitializeGame()
        {
            _noteLocations = GetNoteLocationWithRandomRetiever(NotesToTrain);
            // Trained notes with no location entry of the same offset are dropped, so the pool
            // holds only notes that have locations.
            var notes = NotesToTrain.Where(x => _noteLocations.Any(y => y.NoteWithEnharmonic.ToOffset() == x.ToOffset())).ToList();
            _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonic>(notes, true);
        }
        protected override void AskQuestion()
        {
            var question = _questionPool.GetNextItem();
            // The location entry is matched on both note and enharmonic, then one of its locations
            // is taken at random. First throws if no entry matches.
            var fretboardLocation = _noteLocations.First(x => x.NoteWithEnharmonic.Note == question.Note && x.NoteWithEnharmonic.Enharmonic == question.Enharmonic).GetRandomLocation();
            // The question object is allocated once, and every later question only overwrites its
            // fields.
            if (_currentQuestion == null)
            {
                _currentQuestion = new FindNoteOnFretQuestion() { Note = new NoteWithEnharmonicAndOctave() };
            }
            _currentQuestion.Fret = fretboardLocation.Fret;
            _currentQuestion.Note.Note = question.Note;
            _currentQuestion.Note.Enharmonic = question.Enharmonic;
            // The octave is the lowest one at which this note appears when the fret range is
            // narrowed to the chosen fret alone, across StartString to EndString.
            // PlayQuestionSound then plays that octave.
            _currentQuestion.Note.Octave = GetLowestOctaveOfNoteInFretsRange(question.ToOffset(), fretboardLocation.Fret, fretboardLocation.Fret, StartString, EndString);
            Question = $"Find {NotesType.GetNameForNote(_currentQuestion.Note)} on the fretboard";
            // Every in-range overlay except those on the question's fret is shown. Example:
            // question fret 3 in frets 0 to 5 covers frets 0–2 and 4–5 and leaves fret 3 open on
            // every string.
            FretLocationOverlays.Where(x => x.Fret >= StartFret && x.Fret <= EndFret && x.String >= StartString && x.String <= EndString).ForEach(x =>
            {
                x.IsVisible = x.Fret != _currentQuestion.Fret;
            });
            // Only item properties changed, so the collection property is raised so that bindings
            // reread overlay visibility.
            RaisePropertyChanged(nameof(FretLocationOverlays));
        }
        protected override Task PlayQuestionSound()
        {
            // A single note at the computed octave is played, and the returned task is already
            // complete because nothing is awaited.
            _notePlayerService.PlayNote(_currentQuestion.Note.ToOffset(), _currentQuestion.Note.Octave);
            return Task.CompletedTask;
        }
        protected override Task PlayAnswerSound(FretboardLocation tapLocation)
        {
            // The tapped note and octave come from FretboardNotes, indexed by string first, then
            // fret.
            var fretboardNote = FretboardNotes[tapLocation.String][tapLocation.Fret];
            _notePlayerService.PlayNote(fretboardNote.Note, fretboardNote.Octave);
            return Task.CompletedTask;
        }
        protected override bool IsAnswerValid(FretboardLocation tapLocation)
        {
            // Only the fret is checked. With question fret 3, a tap on any string of fret 3
            // passes, while frets 2 and 4 are refused.
            if (tapLocation.Fret < _currentQuestion.Fret || tapLocation.Fret > _currentQuestion.Fret)
            {
                return false;
            }
            return true;
        }
        protected override bool IsQuestionAsked()
        {
            // Turns true once AskQuestion has run, and nothing in this class sets the field back
            // to null.
            return _currentQuestion != null;
        }

        protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
        {
            // The tapped note is compared with the question note's offset, ignoring octave, so any
            // string on the fret that sounds the note is correct.
            return FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.Note.ToOffset();
        }
        protected override void RevealAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
        {
            var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
            if (isAnswerCorrect)
            {
                marker.Color = MarkerSuccessColor;
                var note = FretboardNotes[tapLocation.String][tapLocation.Fret].Note;
                // A correct tap is labelled with the question's own spelled name, not a name
                // derived from the tapped position.
                marker.Text = NotesType.GetNameForNote(_currentQuestion.Note);
            }
            else
            {
                marker.Color = MarkerFailColor;

                if (_showWrongAnswerOnTheFretboard)
                {
                    // With the flag on, a wrong tap is labelled with the tapped note's name looked
                    // up through NotesMap.
                    marker.Text = FretboardNotes[tapLocation.String][tapLocation.Fret].Note.MapToString(NotesMap);
                }
                else
                {
                    // Without the flag, a wrong tap shows only "X".
                    marker.Text = "X";
                }
            }
            // The marker is shown after its colour and text are set, and RefreshMarkers follows.
            marker.IsVisible = true;
            RefreshMarkers();
        }

        protected override void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
        {
            var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
            // Only the tapped marker is hidden.
            marker.IsVisible = false;
            RefreshMarkers();
        }
    }
}
