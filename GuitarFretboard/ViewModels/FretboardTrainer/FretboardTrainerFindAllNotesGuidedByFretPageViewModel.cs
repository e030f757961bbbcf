/*
 * Runs a "find every location" note drill in which only one fret of the practice area is left open
 * at a time. InitializeGame builds a pool of notes that occur inside the configured fret and
 * string area, and AskQuestion draws one, gathers that note's locations, picks one at random and
 * masks every other fret of the area. Each correct tap in the open fret marks the spot and, while
 * locations remain, moves the open fret to another randomly picked location; wrong taps are shown
 * and later hidden again. A question counts as solved once every matching marker in the area is
 * visible.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

class FretboardTrainerFindAllNotesGuidedByFretPageViewModel : FretboardTrainerNoteBaseViewModel
{
    /// <summary>
    /// Notes available as questions, each tagged with the lowest octave it reaches in the area so
    /// the question sound is one that can be played there.
    /// </summary>
    private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> _questionPool;
    private NoteWithEnharmonicAndOctave _currentQuestion;
    /// <summary>
    /// Read only when the page is opened fresh; decides whether a wrong tap shows the tapped note's
    /// name or just an "X".
    /// </summary>
    private bool _showWrongAnswerOnTheFretboard;
    /// <summary>
    /// Locations of the current question's note; its random retriever decides which location's fret
    /// is opened next.
    /// </summary>
    private NoteLocationsWithRandomRetriever _noteLocations;
    /// <summary>
    /// Location whose fret is currently left open; taps on any other fret are refused.
    /// </summary>
    private FretboardNote _currentNoteLocation;
    /// <summary>
    /// Correct taps still needed for the current question; once it reaches 0 the mask is no longer
    /// moved.
    /// </summary>
    private int _numberOfLocations;

    public FretboardTrainerFindAllNotesGuidedByFretPageViewModel(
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

    public override bool IsFindTrainer => true;
    
    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        // On back navigation the earlier setting is kept rather than read again.
        if (parameters.NavigationMode == NavigationMode.New)
        {
            if (parameters.TryGetValue(
                    "showWrongAnswerOnTheFretboard",
                    out bool showWrongAnswerOnTheFretboard))
            {
                _showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
            }
        }
        
        base.OnNavigatedTo(parameters); 
    }

    protected override void InitializeGame()
    {
        // Notes in NotesToTrain that never appear in the area are dropped, so every question has
        // something to find; e.g. with only frets 0 to 3 of a string tuned to E (E, F, F#, G), a
        // trained C# is never asked.
        var distinctNotesOnFretboard = GetDistinctNotesInArea(StartFret, EndFret, StartString, EndString);
        
        var filteredNotes = NotesToTrain
            .Where(x => distinctNotesOnFretboard.Contains(x.ToOffset())).ToList();

        _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(filteredNotes
            .Select(x => new NoteWithEnharmonicAndOctave()
            {
                Note = x.Note,
                Enharmonic = x.Enharmonic,
                Octave = GetLowestOctaveOfNoteInFretsRange(x.ToOffset(), StartFret, EndFret, StartString, EndString)
            }).ToList(), true);
    }

    protected override void AskQuestion()
    {
        _currentQuestion = _questionPool.GetNextItem();
        // Only one note is passed, so First picks the entry for the current question.
        _noteLocations = GetNoteLocationWithRandomRetiever([new NoteWithEnharmonic()
        {
            Note = _currentQuestion.Note,
            Enharmonic = _currentQuestion.Enharmonic
        }]).First();
        // Regenerated for each question before any location is drawn from it here or in
        // RevealAnswer.
        _noteLocations.GenerateRandomRetriever();
        // Counter starts at the number of locations; e.g. with 3 locations, the third correct tap
        // brings it to 0.
        _numberOfLocations = _noteLocations.Locations.Count;
        _currentNoteLocation = _noteLocations.GetRandomLocation();
        ApplyFretMask();

        // Clears markers from the previous question so the composite check starts with nothing
        // found.
        HideAllMarkers();
        
        Question = $"Find all locations of {NotesType.GetNameForNote(_currentQuestion)} on the fretboard";
    }

    protected override bool IsQuestionAsked()
    {
        return _currentQuestion is not null;
    }

    protected override bool IsAnswerValid(FretboardLocation tapLocation)
    {
        // Taps outside the open fret are refused rather than judged wrong.
        if (tapLocation.Fret != _currentNoteLocation.Fret)
        {
            return false;
        }

        // A tap on a marker already shown, whether a found location or a wrong answer not yet
        // hidden, is refused, so one location can't lower the counter twice.
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        return marker.IsVisible == false;
    }

    protected override Task PlayAnswerSound(FretboardLocation tapLocation)
    {
        var noteoffset = FretboardNotes[tapLocation.String][tapLocation.Fret];
        _notePlayerService.PlayNote(noteoffset.Note, noteoffset.Octave);
        return Task.CompletedTask;
    }

    protected override Task PlayQuestionSound()
    {
        _notePlayerService.PlayNote(_currentQuestion.ToOffset(), _currentQuestion.Octave);
        return Task.CompletedTask;
    }
    
    protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
    {
        // Only note offsets are compared, so any octave of the note counts regardless of its
        // spelling.
        return FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.ToOffset();
    }

    protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
    {
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);

        if (isCorrectAnswer)
        {
            marker.Color = MarkerSuccessColor;
            var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
            // The label uses the question's spelling, not a name derived from the tapped position.
            marker.Text = NotesType.GetNameForNote(_currentQuestion);
            _numberOfLocations--;
            // After the last location is found the open fret stays where it was.
            if (_numberOfLocations > 0)
            {
                _currentNoteLocation = _noteLocations.GetRandomLocation();
                ApplyFretMask();
            }
        }
        else
        {
            marker.Color = MarkerFailColor;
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
        // Correct markers stay visible, because the composite check counts visible markers as
        // found.
        if (isAnswerCorrect)
        {
            return;
        }
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        marker.IsVisible = false;
        RefreshMarkers();
    }

    protected override bool IsCompositAnswerCorrect()
    {
        // Every marker in the area whose note matches the question by offset must be visible for
        // the question to be solved.
        return Markers.Where(x => x.Fret >= StartFret && x.Fret <= EndFret 
                                                      && x.String >= StartString && x.String <= EndString 
                                                      && FretboardNotes[x.String][x.Fret].Note == _currentQuestion.ToOffset())
            .All(x => x.IsVisible);
    }

    private void ApplyFretMask()
    {
        var fretNumber = _currentNoteLocation.Fret;
        // Overlays are made visible, masking, on every fret of the area except the current
        // location's fret; overlays outside the area are left as they are.
        FretLocationOverlays
            .Where(x => x.Fret >= StartFret 
                        && x.Fret <= EndFret 
                        && x.String >= StartString 
                        && x.String <= EndString)
            .ForEach(x => x.IsVisible = x.Fret != fretNumber);
    }
}
