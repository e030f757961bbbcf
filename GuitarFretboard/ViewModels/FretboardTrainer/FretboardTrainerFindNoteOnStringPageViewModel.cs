/*
 * Runs a trainer mode that names a note and asks the user to tap it on one chosen string.
 * InitializeGame builds location lists for each note and a no-repeat question pool. AskQuestion
 * draws a note, picks one of its locations at random to choose the string, fills a reused question
 * object and leaves fret overlays showing only on the other strings. Taps off that string are
 * rejected, a tap is correct when the fret's pitch class matches, and RevealAnswer and HideAnswer
 * switch the marker at the tapped spot on and off.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

class FretboardTrainerFindNoteOnStringPageViewModel : FretboardTrainerNoteBaseViewModel {
    protected class FindNoteOnStringQuestion {

        public NoteWithEnharmonicAndOctave Note { get; set; }

        public int String { get; set; }
    }

    RandomItemRetrieverWithoutRepeats<NoteWithEnharmonic> _questionPool;

    FindNoteOnStringQuestion? _currentQuestion;
    bool _showWrongAnswerOnTheFretboard;

    public FretboardTrainerFindNoteOnStringPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService, ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService, IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService, IDialogsService dialogsService)
        : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService, scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService) { }

    public override bool IsFindTrainer => true;


    List<NoteLocationsWithRandomRetriever> _noteLocations;

    #region Overrides

    public override void OnNavigatedTo(NavigationParameters parameters) {
        // The setting is read on a fresh navigation. It starts as false, so wrong taps show "X".
        if (parameters.NavigationMode == NavigationMode.New) {
            if (parameters.TryGetValue("showWrongAnswerOnTheFretboard", out bool showWrongAnswerOnTheFretboard))
                this._showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
        }

        base.OnNavigatedTo(parameters);
    }

    protected override void InitializeGame() {
        _noteLocations = GetNoteLocationWithRandomRetiever(NotesToTrain);

        // Keeps only notes whose pitch offset has at least one location, so the pool never yields
        // a note that cannot be placed on the fretboard.
        var notesToAskFrom = NotesToTrain.Where(x => _noteLocations.Any(y => y.NoteWithEnharmonic.ToOffset() == x.ToOffset())).ToList();
        _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonic>(notesToAskFrom, true);
    }

    protected override void AskQuestion() {
        var noteToAsk = _questionPool.GetNextItem();
        // This lookup needs the same note and the same enharmonic spelling, not just the same
        // offset; the random location decides which string is asked.
        var location = _noteLocations.First(x => x.NoteWithEnharmonic.Note == noteToAsk.Note && x.NoteWithEnharmonic.Enharmonic == noteToAsk.Enharmonic).GetRandomLocation();
        // The question object is created once and then changed in place, so IsQuestionAsked stays
        // true from the first question on.
        if (_currentQuestion == null) {
            _currentQuestion = new FindNoteOnStringQuestion {
                Note = new NoteWithEnharmonicAndOctave()
            };
        }
        _currentQuestion.String = location.String;
        _currentQuestion.Note.Note = noteToAsk.Note;
        _currentQuestion.Note.Enharmonic = noteToAsk.Enharmonic;
        // The string is passed as both bounds, so the octave is the lowest one of this pitch
        // within StartFret..EndFret on the asked string alone; it is used for the spoken name and
        // the sound.
        _currentQuestion.Note.Octave = GetLowestOctaveOfNoteInFretsRange(noteToAsk.ToOffset(), StartFret, EndFret, location.String, location.String);


        Question = "Find " + NotesType.GetNameForNote(_currentQuestion.Note) + " on the fretboard";

        // Overlays in range stay visible on every string except the asked one, which leaves only
        // that string open to tap.
        FretLocationOverlays
            .Where(x => x.Fret >= StartFret && x.Fret <= EndFret && x.String >= StartString && x.String <= EndString)
            .ForEach(x => x.IsVisible = x.String != _currentQuestion.String);
        // Items were changed in place, so the collection is re-announced to refresh the view.
        RaisePropertyChanged(nameof(FretLocationOverlays));
    }

    protected override Task PlayQuestionSound() {
        _notePlayerService.PlayNote(_currentQuestion.Note.ToOffset(), _currentQuestion.Note.Octave);
        return Task.CompletedTask;
    }

    protected override Task PlayAnswerSound(FretboardLocation tapLocation) {
        // FretboardNotes is indexed by string first, then fret.
        var fretboardNote = FretboardNotes[tapLocation.String][tapLocation.Fret];
        _notePlayerService.PlayNote(fretboardNote.Note, fretboardNote.Octave);
        return Task.CompletedTask;
    }

    protected override bool IsAnswerValid(FretboardLocation tapLocation) {
        // Both bounds equal the asked string, so only taps on that one string count as valid.
        return tapLocation.String >= _currentQuestion.String && tapLocation.String <= _currentQuestion.String;
    }

    protected override bool IsQuestionAsked() {
        return _currentQuestion != null;
    }


    protected override bool IsAnswerCorrect(FretboardLocation tapLocation) {
        // Only pitch offsets are compared, so any matching fret on the string is correct in any
        // octave, for example both the open string and fret 12.
        return FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.Note.ToOffset();
    }


    protected override void RevealAnswer(FretboardLocation tapLocation, bool isAnswerCorrect) {
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);

        if (isAnswerCorrect) {
            marker.Color = MarkerSuccessColor;
            marker.Text = NotesType.GetNameForNote(_currentQuestion.Note);
        }
        else {
            marker.Color = MarkerFailColor;
            // With the option on, a wrong tap shows the real note at that fret instead of "X".
            if (_showWrongAnswerOnTheFretboard)
                marker.Text = FretboardNotes[tapLocation.String][tapLocation.Fret].Note.MapToString(NotesMap);
            else
                marker.Text = "X";
        }

        marker.IsVisible = true;
        RefreshMarkers();
    }

    protected override void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect) {
        // Clears the same marker that RevealAnswer set for this tap.
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);

        marker.IsVisible = false;
        RefreshMarkers();
    }
    #endregion
}
