/*
 * Runs the same find-all-locations drill as the fret-guided variant, but the opening guide is a
 * single string. InitializeGame fills a pool with the configured notes occurring in the fret and
 * string area, each tagged with its lowest octave there. AskQuestion takes the next note, lists
 * its locations, picks one of their strings as the guide, covers all other strings of the area and
 * raises the guide flag. Until the first correct tap clears that flag in RevealAnswer,
 * IsAnswerValid refuses taps on other strings. Correct markers stay shown, and
 * IsCompositAnswerCorrect reports completion when all of them cover every matching location.
 */
#nullable enable
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

/// <summary>
/// This trainer ask user to pick all locations of one random note on the fretboard and identify each one.
/// This one starts guided by string, which means that in the first guide phase, when there are no correct answers on the fretboard,
///  app will leave unmasked only one random string holding the note. First correct answer hides the guide, and only frets are masked as configured.
/// </summary>
internal class FretboardTrainerFindAllNotesStartGuidedByStringPageViewModel : FretboardTrainerNoteBaseViewModel
{
    /// <summary>
    /// Created by InitializeGame; AskQuestion depends on it and calls GetNextItem once per
    /// question.
    /// </summary>
    private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> _questionPool;
    private NoteWithEnharmonicAndOctave? _currentQuestion = null;
    /// <summary>
    /// Comes only from navigation parameters and chooses between the real note name and an X on a
    /// wrong marker.
    /// </summary>
    private bool _showWrongAnswerOnTheFretboard = false;

    /// <summary>
    /// Locations of the current note within the area; rebuilt each question and used only to pick
    /// the guide string.
    /// </summary>
    private List<FretboardNote> _currentQuestionNoteLocations;
    private int _currentGuideString;
    /// <summary>
    /// Raised by AskQuestion and lowered by the first correct answer; gates IsAnswerValid to the
    /// guide string meanwhile.
    /// </summary>
    private bool _isStartGuideActive;

    public FretboardTrainerFindAllNotesStartGuidedByStringPageViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        ITimerService timerService,
        ITuningService tuningService,
        IFretboardService fretboardService,
        IScalePaletteService scalePaletteService,
        IFretboardPaletteService fretboardPaletteService,
        INotePlayerService notePlayerService,
        IDialogsService dialogsService
    ) : base(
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
        // Read only on a new navigation, so a back navigation keeps the value already held;
        // assigned before the base call so it is in place for whatever the base runs.
        if (parameters.NavigationMode is NavigationMode.New && parameters.TryGetValue("showWrongAnswerOnTheFretboard", out bool showWrongAnswerOnTheFretboard))
        {
            _showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
        }

        base.OnNavigatedTo(parameters);
    }

    protected override void InitializeGame()
    {
        var distinctNotesOnFretboard = GetDistinctNotesInArea(StartFret, EndFret, StartString, EndString);

        // Keeps only trained notes whose offset appears in the area; the octave attached to each
        // is what PlayQuestionSound uses for the question tone.
        var visibleNotes = NotesToTrain
            .Where(x => distinctNotesOnFretboard.Contains(x.ToOffset())).ToList();
        
        _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(
            visibleNotes.Select(x => new NoteWithEnharmonicAndOctave
                {
                    Note = x.Note,
                    Enharmonic = x.Enharmonic,
                    Octave = GetLowestOctaveOfNoteInFretsRange(x.ToOffset(), StartFret, EndFret, StartString, EndString),
                })
                .ToList(), true);
    }

    protected override void AskQuestion()
    {
        var nextItem = _questionPool.GetNextItem();
        _currentQuestion = nextItem;
        var currentOffset = nextItem.ToOffset();

        // A string is kept when its first note's String lies in range, then its locations are
        // filtered by fret range and by the question's offset.
        _currentQuestionNoteLocations = FretboardNotes.Where(s =>
                s.First().String >= StartString && s.First().String <= EndString)
            .SelectMany(x => x.Where(n =>
                n.Fret >= StartFret && n.Fret <= EndFret && n.Note == currentOffset).Select(n => (FretboardNote)n)).ToList();

        // Choosing a location and taking its string favours strings that hold the note more often:
        // with the note twice on string 2 and once on string 5, string 2 is the guide two times in
        // three.
        _currentGuideString = _currentQuestionNoteLocations[Random.Shared.Next(_currentQuestionNoteLocations.Count)].String;
        _isStartGuideActive = true;
        ApplyStringMask();
        // The previous question's markers must be gone because a visible marker makes
        // IsAnswerValid refuse the tap.
        HideAllMarkers();
        Question = "Find all locations of " + NotesType.GetNameForNote(_currentQuestion) + " on the fretboard";
    }

    protected override bool IsQuestionAsked() => _currentQuestion is not null;
    
    protected override bool IsAnswerValid(FretboardLocation tapLocation)
    {
        if (_isStartGuideActive && tapLocation.String != _currentGuideString)
        {
            return false;
        }

        // Outside the guide rule, a tap is still refused when its marker is already showing, so
        // one location cannot be answered twice.
        return !Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String).IsVisible;
    }

    protected override Task PlayAnswerSound(FretboardLocation tapLocation)
    {
        // FretboardNotes is indexed by string, then fret, giving the note and octave actually
        // tapped.
        var tapedNoteOctave = FretboardNotes[tapLocation.String][tapLocation.Fret];
        _notePlayerService.PlayNote(tapedNoteOctave.Note, tapedNoteOctave.Octave);
        return Task.CompletedTask;
    }

    protected override Task PlayQuestionSound()
    {
        var noteOffset = _currentQuestion.ToOffset();
        _notePlayerService.PlayNote(noteOffset, _currentQuestion.Octave);
        return Task.CompletedTask;
    }

    protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
        => FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.ToOffset();

    protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
    {
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        if (isCorrectAnswer)
        {
            marker.Color = MarkerSuccessColor;
            marker.Text = NotesType.GetNameForNote(_currentQuestion);

            // first correct answer
            if (_isStartGuideActive)
            {
                _isStartGuideActive = false;
                // The string mask gives way to the base fret masking, and since the flag is now
                // false this happens only once per question.
                MaskNotUsedFrets();
            }
        }
        else
        {
            marker.Color = MarkerFailColor;
            if(_showWrongAnswerOnTheFretboard)
            {
                // Names the note actually found at the tapped spot through NotesMap.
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
        // don't want to hide marker with right answer
        if (!isAnswerCorrect)
        {
            // Wrong markers are hidden again while correct ones stay, since
            // IsCompositAnswerCorrect and IsAnswerValid both rely on correct markers remaining
            // visible.
            Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String).IsVisible = false;
            RefreshMarkers();
        }
    }

    /// <summary>
    /// Checks only markers in the area whose location holds the question's note; the question is
    /// complete when all of those are visible.
    /// </summary>
    protected override bool IsCompositAnswerCorrect() =>
        Markers.Where(x => x.Fret >= StartFret && x.Fret <= EndFret && x.String >= StartString && x.String <= EndString &&
                           FretboardNotes[x.String][x.Fret].Note == _currentQuestion.ToOffset()).All(x => x.IsVisible);

    private void ApplyStringMask()
    {
        // Inside the area every string but the guide is covered, e.g. strings 1 to 6 with guide
        // string 3 leaves only string 3 open; overlays outside the area keep their state.
        FretLocationOverlays.Where(x => x.Fret >= StartFret && x.Fret <= EndFret &&
                                        x.String >= StartString && x.String <= EndString)
            .ForEach(x => x.IsVisible = x.String != _currentGuideString);
    }
}
