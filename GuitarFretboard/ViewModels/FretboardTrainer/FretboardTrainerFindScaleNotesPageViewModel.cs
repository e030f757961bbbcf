/*
 * Runs a trainer in which the user taps every fretboard position in range that belongs to a scale
 * built on a chosen root. OnNavigatedTo stores the scale, root and wrong-answer display flag.
 * InitializeGame passes FretboardNotes and the root offset to the fretboard service, so each
 * note's Interval can then be checked against the scale's offsets. AskQuestion counts the scale
 * positions in range, and each correct tap lowers that count until IsCompositAnswerCorrect sees
 * zero. A visible marker means its position has already been answered.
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

internal class FretboardTrainerFindScaleNotesPageViewModel : FretboardTrainerBaseViewModel
{
    /// <summary>
    /// When true, a wrong tap is labelled with the tapped note's name instead of "X".
    /// </summary>
    private bool _showWrongAnswerOnTheFretboard;
    private NoteWithEnharmonic _root;
    private IEnumerable<IntervalWithEnharmonic> _scaleIntervals;
    private string _scaleName;
    /// <summary>
    /// Materialized once with ToList, so the many Contains checks in AskQuestion and
    /// IsAnswerCorrect do not re-run the projection each time.
    /// </summary>
    private IEnumerable<IntervalOffset> _scaleIntervalOffsets;
    /// <summary>
    /// Scale positions still to be found in the current question; AskQuestion sets it and each
    /// correct RevealAnswer lowers it by one.
    /// </summary>
    private int _numberOfScaleNotes;


    public FretboardTrainerFindScaleNotesPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService, ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService, IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService, IDialogsService dialogsService)
        : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService, scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService)
    {
    }

    public override bool IsFindTrainer => true;

    public override bool IsNoteTrainer => true;

    protected List<string> NotesMap { get; private set; }

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        // Parameters are read only on a fresh navigation; coming back to the page keeps the scale
        // and flag already stored.
        if (parameters.NavigationMode == NavigationMode.New)
        {
            if (parameters.TryGetValue<bool>("showWrongAnswerOnTheFretboard", out var showWrongAnswer))
                _showWrongAnswerOnTheFretboard = showWrongAnswer;

            // Scale and key must both be present; if either is missing, the root, intervals and
            // NotesMap keep their previous values.
            if (parameters.TryGetValue<ScaleInfo>("scale", out var scale) && parameters.TryGetValue<NoteWithEnharmonic>("scaleKey", out var key))
            {
                _root = key;
                _scaleIntervals = scale.Intervals;
                _scaleName = scale.Name;
                _scaleIntervalOffsets = _scaleIntervals.Select(x => x.ToOffset()).ToList();
                // Built from the scale's own notes, so markers are labelled with the spellings
                // that belong to this scale.
                NotesMap = CreateNotesMap(key.GetNotesForIntervals(_scaleIntervals));
            }
        }

        base.OnNavigatedTo(parameters);
    }

    protected override void InitializeGame()
    {
        _fretboardService.ApplyInvervals(FretboardNotes, _root.ToOffset());
    }

    protected override void AskQuestion()
    {
        HideAllMarkers();
        _numberOfScaleNotes = 0;

        // Strings StartString..EndString and frets StartFret..EndFret are both inclusive; for
        // example, three strings with two scale notes each in range give 6, so six correct taps
        // finish the question.
        for (var i = StartString; i <= EndString; i++)
            _numberOfScaleNotes += FretboardNotes[i].Where(x => x.Fret >= StartFret && x.Fret <= EndFret && _scaleIntervalOffsets.Contains(x.Interval)).Count();

        Question = $"Find notes of {NotesType.GetNameForNote(_root)} {_scaleName} on the fretboard";
    }

    protected override bool IsQuestionAsked() => !string.IsNullOrEmpty(Question);

    /// <summary>
    /// Only a position whose marker is hidden can be answered, so a correct position cannot be
    /// counted twice; First throws if no marker exists at the tap.
    /// </summary>
    protected override bool IsAnswerValid(FretboardLocation tapLocation) => !Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String).IsVisible;

    protected override Task PlayAnswerSound(FretboardLocation tapLocation)
    {
        var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
        _notePlayerService.PlayNote(note.Note, note.Octave);

        return Task.CompletedTask;
    }

    protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
    {
        var fretboardNote = FretboardNotes[tapLocation.String][tapLocation.Fret];
        return _scaleIntervalOffsets.Contains(fretboardNote.Interval);
    }

    protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
    {
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);

        if (isCorrectAnswer)
        {
            marker.Color = MarkerSuccessColor;

            var fretboardNote = FretboardNotes[tapLocation.String][tapLocation.Fret];

            marker.Text = fretboardNote.Note.MapToString(NotesMap);

            // Wrong taps do not change the count, so extra mistakes never finish the question
            // early.
            _numberOfScaleNotes--;
        }
        else
        {
            marker.Color = MarkerFailColor;

            if (_showWrongAnswerOnTheFretboard)
            {
                var fretboardNote = FretboardNotes[tapLocation.String][tapLocation.Fret];
                marker.Text = fretboardNote.Note.MapToString(NotesMap);
            }
            else
                marker.Text = "X";
        }

        marker.IsVisible = true;
        RefreshMarkers();
    }

    /// <summary>
    /// Only wrong markers are hidden again, which lets those positions be tapped later; correct
    /// markers stay visible as progress.
    /// </summary>
    protected override void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
    {
        if (!isAnswerCorrect)
        {
            Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String).IsVisible = false;
            RefreshMarkers();
        }
    }

    protected override bool IsCompositAnswerCorrect() => _numberOfScaleNotes == 0;
}
