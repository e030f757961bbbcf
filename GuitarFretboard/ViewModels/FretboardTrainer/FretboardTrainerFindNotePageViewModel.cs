/*
 * Runs a "find this note" drill on a chosen fret and string area. InitializeGame keeps only the
 * trained notes that occur in that area and pairs each with the lowest octave it has there, and
 * AskQuestion draws the next one from that pool. A tap is judged by pitch offset alone, and its
 * marker is coloured and labelled on reveal, then hidden again on hide. One navigation option
 * decides whether a wrong tap shows the tapped note's name or just an X.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using GuitarFretboard.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

class FretboardTrainerFindNotePageViewModel : FretboardTrainerNoteBaseViewModel
{
    /// <summary>
    /// Filled by InitializeGame and drawn from by AskQuestion, so InitializeGame has to run before
    /// the first question is asked.
    /// </summary>
    RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave> _questionPool = null!;

    /// <summary>
    /// Stays null until the first AskQuestion, which is how IsQuestionAsked tells whether a round
    /// has started.
    /// </summary>
    NoteWithEnharmonicAndOctave _currentQuestion = null;

    bool _showWrongAnswerOnTheFretboard = false;

    public FretboardTrainerFindNotePageViewModel(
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

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        // Options are read on a fresh navigation; coming back keeps the value.
        if (parameters.NavigationMode == NavigationMode.New)
        {
            // If the key is missing, the flag keeps its current value, which is false by default.
            if (parameters.TryGetValue("showWrongAnswerOnTheFretboard", out bool showWrongAnswerOnTheFretboard))
            {
                _showWrongAnswerOnTheFretboard = showWrongAnswerOnTheFretboard;
            }
        }

        base.OnNavigatedTo(parameters);
    }

    protected override void InitializeGame()
    {       
        var distinctNotesOnFretboard = GetDistinctNotesInArea(StartFret, EndFret, StartString, EndString);

        // Entries are matched by offset, so entries that share an offset, such as two enharmonic
        // spellings, are kept or dropped together. A trained note that does not occur in the area
        // is never asked.
        var notesToTrain = NotesToTrain.Where(x => distinctNotesOnFretboard.Contains(x.ToOffset())).ToList();
        _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonicAndOctave>(notesToTrain.Select(x =>
        {
            return new NoteWithEnharmonicAndOctave
            {
                Note = x.Note,
                Enharmonic = x.Enharmonic,
                Octave = GetLowestOctaveOfNoteInFretsRange(x.ToOffset(), StartFret, EndFret, StartString, EndString)
            };
        }).ToList(), true);
    }

    protected override void AskQuestion()
    {
        _currentQuestion = _questionPool.GetNextItem();

        // Names the note by the question's own spelling, so an enharmonic entry is asked under
        // that name.
        Question = $"Find {NotesType.GetNameForNote(_currentQuestion)} on the fretboard";
    }

    protected override bool IsAnswerCorrect(FretboardLocation tapLocation)
    {
        // Compares only the pitch offset, so the note at any position and in any octave is
        // accepted, not only the octave that PlayQuestionSound plays.
        return FretboardNotes[tapLocation.String][tapLocation.Fret].Note == _currentQuestion.ToOffset();
    }

    protected override Task PlayAnswerSound(FretboardLocation tapLocation)
    {
        var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
        this._notePlayerService.PlayNote(note.Note, note.Octave);
        return Task.CompletedTask;
    }

    protected override Task PlayQuestionSound()
    {
        this._notePlayerService.PlayNote(_currentQuestion.ToOffset(), _currentQuestion.Octave);
        return Task.CompletedTask;
    }

    protected override bool IsQuestionAsked()
    {
        return _currentQuestion != null;
    }

    protected override void RevealAnswer(FretboardLocation tapLocation, bool isCorrectAnswer)
    {
        // First throws if there is no marker at the tapped position.
        var marker = Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        if (isCorrectAnswer)
        {
            marker.Color = MarkerSuccessColor;
            var note = FretboardNotes[tapLocation.String][tapLocation.Fret];
            // Labels the marker with the question's spelling rather than a NotesMap lookup, so it
            // reads the same as the question text.
            marker.Text = NotesType.GetNameForNote(_currentQuestion);
        }
        else
        {
            marker.Color = MarkerFailColor;

            if (_showWrongAnswerOnTheFretboard)
            {
                // Shows the name of the note actually tapped, taken from NotesMap.
                marker.Text = FretboardNotes[tapLocation.String][tapLocation.Fret].Note.MapToString(NotesMap);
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
        var marker = this.Markers.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
        // Hides the marker whether or not the answer was right, so no marker stays on the board
        // between questions.
        marker.IsVisible = false;
        this.RefreshMarkers();
    }
}
