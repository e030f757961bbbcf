/*
 * Runs a "find every location" note drill in which only one string of the practice area is left
 * open at a time. InitializeGame fills a question pool with trained notes that appear in the
 * configured fret and string area, and AskQuestion draws a note, gathers its locations, picks one
 * at random and masks every other string of the area. A correct tap on the open string marks the
 * spot and, while locations remain, opens the string of another randomly picked location; wrong
 * taps are shown and later hidden. The question is solved when every marker in the area that holds
 * the note is visible.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

class FretboardTrainerFindAllNotesGuidedByStringPageViewModel : FretboardTrainerNoteBaseViewModel
{
    /// <summary>
    /// Question notes, each carrying the lowest octave it has inside the area, which
    /// PlayQuestionSound uses.
    /// </summary>
    private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> _questionPool;
    private NoteWithEnharmonicAndOctave _currentQuestion;
    /// <summary>
    /// Taken from navigation parameters only on a new navigation; picks between the tapped note's
    /// name and an "X" for wrong taps.
    /// </summary>
    private bool _showWrongAnswerOnTheFretboard;
    /// <summary>
    /// Locations of the current note; its retriever chooses which location's string is opened next.
    /// </summary>
    private NoteLocationsWithRandomRetriever _noteLocations;
    /// <summary>
    /// Location whose string is currently open; taps on other strings are refused.
    /// </summary>
    private FretboardNote _currentNoteLocation;
    /// <summary>
    /// Correct taps remaining for the current question; at 0 the string mask stops moving.
    /// </summary>
    private int _numberOfLocations;

    public FretboardTrainerFindAllNotesGuidedByStringPageViewModel(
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
        // Returning to the page keeps the value set when it was first opened.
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
        // Trained notes absent from the area are filtered out, so no question can be asked that
        // has no location; e.g. an area holding only E, F, F# and G never asks for C#.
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
        // A single note goes in, so First yields the entry for the current question.
        _noteLocations = GetNoteLocationWithRandomRetiever([new NoteWithEnharmonic()
        {
            Note = _currentQuestion.Note,
            Enharmonic = _currentQuestion.Enharmonic
        }]).First();
        // Rebuilt for each question before GetRandomLocation is used here and in RevealAnswer.
        _noteLocations.GenerateRandomRetriever();
        // Starts at the location count; e.g. 4 locations mean the string mask moves after each of
        // the first 3 correct taps only.
        _numberOfLocations = _noteLocations.Locations.Count;
        _currentNoteLocation = _noteLocations.GetRandomLocation();
        ApplyStringMask();
        
        // Removes markers of the previous question so nothing counts as found yet.
        HideAllMarkers();
        
        Question = $"Find all locations of {NotesType.GetNameForNote(_currentQuestion)} on the fretboard";
    }

    protected override bool IsQuestionAsked()
    {
        return _currentQuestion is not null;
    }

    protected override bool IsAnswerValid(FretboardLocation tapLocation)
    {
        // Taps on a masked string are refused, not counted as wrong.
        if (tapLocation.String != _currentNoteLocation.String)
        {
            return false;
        }

        // Refusing taps on visible markers stops a found location, or a wrong one still shown,
        // from being judged again and lowering the counter twice.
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
        // Compared by note offset only, so octave and enharmonic spelling don't affect
        // correctness.
        return FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.ToOffset();
    }

    protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
    {
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);

        if (isCorrectAnswer)
        {
            marker.Color = MarkerSuccessColor;
            var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
            // Shows the note as the question spelled it rather than a name taken from the
            // fretboard.
            marker.Text = NotesType.GetNameForNote(_currentQuestion);
            _numberOfLocations--;
            // After the final location is found the open string is left unchanged.
            if (_numberOfLocations > 0)
            {
                _currentNoteLocation = _noteLocations.GetRandomLocation();
                ApplyStringMask();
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
        // Correct markers remain visible, since that is what the composite check treats as found.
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
        // The question is solved only when all markers in the area whose note offset matches the
        // question are visible.
        return Markers.Where(x => x.Fret >= StartFret && x.Fret <= EndFret 
                                                      && x.String >= StartString && x.String <= EndString 
                                                      && FretboardNotes[x.String][x.Fret].Note == _currentQuestion.ToOffset())
            .All(x => x.IsVisible);
    }

    private void ApplyStringMask()
    {
        var stringNumber = _currentNoteLocation.String;
        // Overlays in the area are visible, masking, on every string except the current location's
        // string; overlays outside the area are not touched.
        FretLocationOverlays
            .Where(x => x.Fret >= StartFret 
                        && x.Fret <= EndFret 
                        && x.String >= StartString 
                        && x.String <= EndString)
            .ForEach(x => x.IsVisible = x.String != stringNumber);
    }
}
