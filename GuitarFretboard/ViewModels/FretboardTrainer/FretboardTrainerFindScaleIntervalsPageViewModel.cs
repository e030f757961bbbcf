/*
 * Runs a "find every note of a scale" drill, where navigation supplies a scale and its root key.
 * InitializeGame measures the fretboard's intervals from that root, and AskQuestion counts how
 * many positions in the selected area fall on the scale. Each correct tap lowers that count and
 * leaves its marker visible, and IsAnswerValid rejects taps on visible markers, so no position is
 * counted twice. Wrong markers are hidden again on hide, and the round is complete when
 * IsCompositAnswerCorrect sees the count reach zero.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using GuitarFretboard.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

class FretboardTrainerFindScaleIntervalsPageViewModel : FretboardTrainerBaseViewModel
{
    bool _showWrongAnswerOnTheFretboard = false;

    NoteWithEnharmonic _root;
    IEnumerable<IntervalWithEnharmonic> _scaleIntervals;
    string _scaleName;
    IEnumerable<IntervalOffset> _scaleIntervalOffsets;
    /// <summary>
    /// Number of scale positions in the area still to be found. AskQuestion sets it and each
    /// correct reveal lowers it by one.
    /// </summary>
    int _numberOfScaleNotes;

    public FretboardTrainerFindScaleIntervalsPageViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        ITimerService timerService,
        ITuningService tuningService,
        IFretboardService fretboardService,
        IScalePaletteService scalePaletteService,
        IFretboardPaletteService fretboardPaletteService,
        INotePlayerService notePlayerService,
        IDialogsService dialogsService)
        : base(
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

    public override bool IsNoteTrainer => false;

    /// <summary>
    /// Lookup used by MapToString to label intervals. It is built from the chosen scale's
    /// intervals, so the labels follow that scale.
    /// </summary>
    protected List<string> IntervalsMap { get; private set; }

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        if (parameters.NavigationMode == NavigationMode.New)
        {
            if (parameters.TryGetValue("showWrongAnswerOnTheFretboard", out bool showWrongAnswerOnTheFretboard))
            {
                _showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
            }

            // Scale and key are set only when both parameters are present.
            if (parameters.TryGetValue("scale", out ScaleInfo scaleInfo) && parameters.TryGetValue("scaleKey", out NoteWithEnharmonic root))
            {
                _root = root;
                _scaleIntervals = scaleInfo.Intervals;
                _scaleName = scaleInfo.Name;
                // Calling ToList stores the offsets once, so each Contains check in AskQuestion
                // and IsAnswerCorrect does not re-run the Select.
                _scaleIntervalOffsets = _scaleIntervals.Select(x => x.ToOffset()).ToList();

                IntervalsMap = this.CreateIntervalsMap(_scaleIntervals);
            }
        }

        base.OnNavigatedTo(parameters);
    }

    protected override void InitializeGame()
    {
        // Passes the root's offset so that the Interval values later compared with
        // _scaleIntervalOffsets are measured from this key.
        _fretboardService.ApplyInvervals(FretboardNotes, _root.ToOffset());
    }

    protected override void AskQuestion()
    {
        // Correct markers stay visible for the whole round, so they must be cleared before a new
        // count starts.
        this.HideAllMarkers();

        _numberOfScaleNotes = 0;
        for (int i = StartString; i <= EndString; i++)
        {
            // Filters on each note's Fret value and adds up the matches on every string in range.
            // For example, if two strings with frets 0 to 4 hold four scale notes, the count is 4
            // and four correct taps finish the round.
            this._numberOfScaleNotes += FretboardNotes[i]
                .Where(x => x.Fret >= StartFret
                    && x.Fret <= EndFret
                    && _scaleIntervalOffsets.Contains(x.Interval)).Count();
        }

        Question = $"Find intervals of {NotesType.GetNameForNote(_root)} {_scaleName} on the fretboard";
    }

    protected override bool IsQuestionAsked()
    {
        // Question is empty until AskQuestion sets it, so a non-empty Question means a round is
        // running.
        return !string.IsNullOrEmpty(Question);
    }

    protected override bool IsAnswerValid(FretboardLocation tapLocation)
    {
        var marker = this.Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        // A visible marker is either a scale note already found or a wrong tap not yet hidden, and
        // tapping it again is refused.
        return !marker.IsVisible;
    }

    protected override Task PlayAnswerSound(FretboardLocation tapLocation)
    {
        var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
        this._notePlayerService.PlayNote(note.Note, note.Octave);
        return Task.CompletedTask;
    }
    
    protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
    {
        var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
        // Checks only whether the interval belongs to the scale, so a scale note counts in any
        // octave.
        return this._scaleIntervalOffsets.Contains(note.Interval);
    }

    protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
    {      
        var marker = this.Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        if (isCorrectAnswer)
        {
            marker.Color = MarkerSuccessColor;
            var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
            marker.Text = FretboardNotes[tapLocation.String][tapLocation.Fret].Interval.MapToString(IntervalsMap);
            // Only correct taps move the round toward completion, and IsAnswerValid keeps each
            // position from lowering the count more than once.
            this._numberOfScaleNotes--;
        }
        else
        {
            marker.Color = MarkerFailColor;

            if (_showWrongAnswerOnTheFretboard)
            {
                marker.Text = FretboardNotes[tapLocation.String][tapLocation.Fret].Interval.MapToString(IntervalsMap);
            }
            else
            {
                marker.Text = "X";
            }
        }

        marker.IsVisible = true;

        this.RefreshMarkers();
    }

    protected override void HideAnswer(FretboardLocation tapLocation, bool isAnswerCorrect)
    {        
        // Correct markers are left on the board to show progress and to block repeat taps through
        // IsAnswerValid.
        if (!isAnswerCorrect)
        {
            var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
            marker.IsVisible = false;
            this.RefreshMarkers();
        }       
    }

    protected override bool IsCompositAnswerCorrect()
    {
        return this._numberOfScaleNotes == 0;
    }
}
