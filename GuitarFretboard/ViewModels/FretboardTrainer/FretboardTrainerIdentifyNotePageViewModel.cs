/*
 * Runs a trainer that marks one fretboard position with "?" and asks the user to pick its note
 * name from a set of buttons. InitializeGame builds a location list for each note in NotesToTrain
 * and a random pool of the notes that have at least one location, then creates _maxAnswerOptions
 * answer slots. AskQuestion draws a note, picks one of its locations to get the string, fret and
 * octave, fills the slots with the correct note plus random wrong ones, and shows only that
 * marker. Answers are compared by offset, so any spelling of the right pitch is accepted.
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

namespace GuitarFretboard.ViewModels.FretboardTrainer;

internal class FretboardTrainerIdentifyNotePageViewModel : FretboardTrainerNoteBaseViewModel
{
    protected class NoteTrainerAnswer : TrainerAnswer
    {
        public NoteWithEnharmonic Note { get; set; }
    }

    protected class IdentifyNoteQuestion
    {
        public NoteWithEnharmonicAndOctave Note { get; set; }
        public int String { get; set; }
        public int Fret { get; set; }
    }

    /// <summary>
    /// Created on the first AskQuestion and reused after that; IsQuestionAsked treats null as no
    /// question asked yet.
    /// </summary>
    private IdentifyNoteQuestion _currentQuestion;
    private RandomItemRetrieverWithoutRepeats<NoteWithEnharmonic> _questionPool;
    private int _maxAnswerOptions;

    public FretboardTrainerIdentifyNotePageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService, ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService, IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService, IDialogsService dialogsService) : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService, scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService)
    {
    }

    public override bool IsFindTrainer => false;

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        if (parameters.NavigationMode == NavigationMode.New)
        {
            if (parameters.TryGetValue<int>("maxAnswerOptions", out var maxAnswerOptions))
                _maxAnswerOptions = maxAnswerOptions;
        }

        base.OnNavigatedTo(parameters);
    }

    /// <summary>
    /// One entry per trained note, each holding the fretboard positions where that note occurs and
    /// a random picker over them.
    /// </summary>
    private List<NoteLocationsWithRandomRetriever> _noteLocations;

    protected override void InitializeGame()
    {
        _noteLocations = GetNoteLocationWithRandomRetiever(NotesToTrain);
        // Matching by offset drops trained notes that have no position on the fretboard, so they
        // can never be asked.
        var questionPoll = NotesToTrain.Where(x => _noteLocations.Any(y => y.NoteWithEnharmonic.ToOffset() == x.ToOffset())).ToList();
        _questionPool = new RandomItemRetrieverWithoutRepeats<NoteWithEnharmonic>(questionPoll, true);

        Answers = IEnumerableExtensions.CreateMany(x => new NoteTrainerAnswer(), _maxAnswerOptions);
    }

    protected override void AskQuestion()
    {
        var question = _questionPool.GetNextItem();
        // The entry is found by exact note and enharmonic, and GetRandomLocation supplies the
        // string, fret and octave used for display and playback.
        var noteLocation = _noteLocations.First(x => x.NoteWithEnharmonic.Note == question.Note && x.NoteWithEnharmonic.Enharmonic == question.Enharmonic).GetRandomLocation();
        _currentQuestion ??= new IdentifyNoteQuestion();
        _currentQuestion.Fret = noteLocation.Fret;
        _currentQuestion.String = noteLocation.String;
        // The Note object is reused and filled field by field, so the octave always comes from the
        // chosen location.
        _currentQuestion.Note ??= new();
        _currentQuestion.Note.Note = question.Note;
        _currentQuestion.Note.Enharmonic = question.Enharmonic;
        _currentQuestion.Note.Octave = noteLocation.Octave;

        // Notes with the same offset as the question are left out, so no second correct choice
        // appears.
        var notCorrectAnswers = NotesToTrain.Where(x => x.ToOffset() != _currentQuestion.Note.ToOffset()).ToList();
        notCorrectAnswers.Shuffle();
        var answers = notCorrectAnswers.GetRandomSubRange(_maxAnswerOptions - 1);
        answers.Add(_currentQuestion.Note);
        // Orders the choices by offset and then by descending Enharmonic, giving a fixed pitch
        // order that does not reveal which button is correct.
        answers = answers.GroupBy(x => x.ToOffset()).OrderBy(x => x.Key).SelectMany(x => x.OrderBy(a => -a.Enharmonic)).ToList();

        int answerIndex = 0;
        Answers.ForEach(x =>
        {
            // Slots beyond the number of choices, for example when few notes are being trained,
            // are hidden.
            if (answerIndex >= answers.Count)
                x.IsVisible = false;
            else
            {
                var noteTrainerAnswer = (NoteTrainerAnswer)x;
                noteTrainerAnswer.Note = answers[answerIndex];
                noteTrainerAnswer.Name = NotesType.GetNameForNote(answers[answerIndex]);
                x.IsVisible = true;
            }
            answerIndex++;
        });

        // Only markers in the fret range are reset; exactly the question's marker becomes visible,
        // which RevealAnswer depends on because it relabels the first visible marker.
        Markers.Where(x => x.Fret >= StartFret && x.Fret <= EndFret).ForEach(x =>
        {
            x.IsVisible = x.String == _currentQuestion.String && x.Fret == _currentQuestion.Fret;
            x.Text = "?";
            x.Color = MarkerQuestionColor;
        });

        RefreshMarkers();
    }

    protected override bool IsQuestionAsked() => _currentQuestion is not null;

    protected override bool IsAnswerCorrect(TrainerAnswer answer)
    {
        var noteTrainerAnswer = (NoteTrainerAnswer)answer;
        // Comparing offsets means, for example, a sharp and the flat of the same pitch both count
        // as correct.
        return noteTrainerAnswer.Note.ToOffset() == _currentQuestion.Note.ToOffset();
    }

    protected override Task PlayQuestionSound()
    {
        // Playback uses the offset and the octave of the chosen location, so the note sounds at
        // the pitch of the marked position.
        _notePlayerService.PlayNote(_currentQuestion.Note.ToOffset(), _currentQuestion.Note.Octave);

        return Task.CompletedTask;
    }

    protected override Task PlayAnswerSound(TrainerAnswer answer)
    {
        // Only a correct answer replays the note.
        if (answer.IsCorrect)
            _notePlayerService.PlayNote(_currentQuestion.Note.ToOffset(), _currentQuestion.Note.Octave);

        return Task.CompletedTask;
    }

    protected override void RevealAnswer(TrainerAnswer answer)
    {
        var questionTextMarker = Markers.First(x => x.IsVisible);
        questionTextMarker.Text = NotesType.GetNameForNote(_currentQuestion.Note);
        questionTextMarker.Color = MarkerSuccessColor;

        RefreshMarkers();
    }

    protected override bool IsAnswerValid(FretboardLocation tapLocation) => false;
}
