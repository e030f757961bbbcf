using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels.MelodyTrainer;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

public class MelodyTrainerTests
{
    private static readonly int[] CMajor = [0, 2, 4, 5, 7, 9, 11];

    /// <summary>
    /// Opens the game on a 4-note melody in C major around the root C3, in C3..C4 (the default range and root),
    /// checks the melody keeps to them, and plays it: the samples sound in the melody's order.
    /// </summary>
    private static async Task<(TestApp App, MelodyTrainerBaseViewModel Game)> StartAndPlayAsync(TrainerGameType type, bool isPro = true)
    {
        var app = await Trainers.StartGameAsync(type, hub =>
        {
            hub.SelectMajorScaleIntervalsExclusiveByOffsetCommand.Execute(null);
            hub.NumberOfNotes = 4;
            var settings = IPlatformApplication.Current.Services.GetRequiredService<Services.ISettingsService>();
            settings.IsMelodyTrainerReplayEnabled = false;
            // The demo melodies were last granted yesterday.
            settings.MelodyTrainerLastDateDemoMelodiesGranted = DateTime.Today.AddDays(-1);
        }, isPro);
        var game = app.ViewModel<MelodyTrainerBaseViewModel>();
        await app.WaitUntil(() => game.Questions?.All(x => x.Note != null) == true);

        Assert.Equal("C", game.RootNoteName);
        Assert.All(game.Questions, x => Assert.Contains((int)x.Note.Note, CMajor));
        Assert.All(game.Questions, x => Assert.InRange(x.Note.Octave * 12 + (int)x.Note.Note, 36, 48));

        game.PlayMelodyCommand.Execute(null);
        await app.WaitUntil(() => !game.IsMelodyPlaying);
        Assert.Equal(game.Questions.Select(x => Trainers.SampleName(x.Note.Note, x.Note.Octave)), app.Sounds);
        return (app, game);
    }

    private static int Distance(MelodyTrainerQuestion from, MelodyTrainerQuestion to) =>
        to.Note.Octave * 12 + (int)to.Note.Note - (from.Note.Octave * 12 + (int)from.Note.Note);

    /// <summary>
    /// Answers the selected (second) note wrong, then right: each pick is scored and marks the note, and the right
    /// one moves on to the next note.
    /// </summary>
    private static void AnswerWrongThenRight(MelodyTrainerBaseViewModel game, Func<MelodyTrainerQuestion, MelodyTrainerAnswer, bool> isRight)
    {
        var cell = game.Questions[1];
        Assert.True(cell.IsSelected);
        foreach (var right in new[] { false, true })
        {
            game.SelectAnswerCommand.Execute(game.AnswerOptions.First(x => x.IsVisible && isRight(cell, x.Answer) == right));
            Assert.True(cell.IsHighlighted);
            Assert.Equal(right, cell.IsCorrect);
        }
        Assert.Equal((1, 2), (game.Wins, game.QuestionNumber));
        Assert.True(game.Questions[2].IsSelected);
    }

    [Fact]
    public async Task NotesMarksAndScoresNoteNamesAndGrantsTheDaysDemoMelodiesToAFreeUser()
    {
        var (app, game) = await StartAndPlayAsync(TrainerGameType.MelodyNotes, isPro: false);
        Assert.Equal(AppConstants.NumberOfDemoTrainerMelodiesPerDay - 1, app.Settings.MelodyTrainerNumberOfDemoMelodiesLeft);
        Assert.Equal(DateTime.Today, app.Settings.MelodyTrainerLastDateDemoMelodiesGranted);

        bool IsRight(MelodyTrainerQuestion cell, MelodyTrainerAnswer answer) => answer.Name == app.Settings.NotesType.GetNameForNote(cell.Note.Note.ToNoteWithEnharmonic());
        AnswerWrongThenRight(game, IsRight);

        // Out of demo melodies: once this melody is answered, the next one is refused with the upgrade offer.
        app.Settings.MelodyTrainerNumberOfDemoMelodiesLeft = 0;
        foreach (var cell in game.Questions.Skip(2))
            game.SelectAnswerCommand.Execute(game.AnswerOptions.First(x => x.IsVisible && IsRight(cell, x.Answer)));
        Assert.True(game.CanGenerateNextMelody);
        game.NextMelodyCommand.Execute(null);
        await app.WaitUntil(() => app.TopPopup?.BindingContext is ConfirmationPopupViewModel);
    }

    [Fact]
    public async Task IntervalRelativeToRootMarksAndScoresTheIntervalFromTheRoot()
    {
        var (app, game) = await StartAndPlayAsync(TrainerGameType.MelodyIntervalRelativeToRoot);

        AnswerWrongThenRight(game, (cell, answer) =>
            answer.Name == app.Settings.IntervalsType.GetNameForInterval(((IntervalOffset)(int)cell.Note.Note).ToIntervalWithEnharmonic()));
    }

    [Fact]
    public async Task IntervalRelativeToPreviousNoteMarksAndScoresTheStepFromThePreviousNote()
    {
        var (_, game) = await StartAndPlayAsync(TrainerGameType.MelodyIntervalRelativeToPreviousNote);

        AnswerWrongThenRight(game, (cell, answer) => answer.Direction == Distance(game.Questions[0], cell));
    }

    [Fact]
    public async Task DirectionWithIntervalMarksAndScoresTheDirectionOfTheStep()
    {
        var (app, game) = await StartAndPlayAsync(TrainerGameType.MelodyDirectionWithInterval);
        // A repeated note offers no wrong direction; the next melody is asked for then.
        while (Distance(game.Questions[0], game.Questions[1]) == 0)
        {
            game.NextMelodyCommand.Execute(null);
            await TestApp.Settle();
        }

        // The two buttons, the step up and the same step down, read apart; the one whose arrow points the melody's way is right.
        var buttons = ((IVisualTreeElement)app.CurrentPage).GetVisualTreeDescendants().OfType<Controls.Button>()
            .Where(x => x.IsVisible && x.CommandParameter is MelodyTrainerAnswerOption).ToList();
        Assert.Equal(2, buttons.Select(x => x.Text).Distinct().Count());
        var arrow = Distance(game.Questions[0], game.Questions[1]) > 0 ? "↑" : "↓";
        AnswerWrongThenRight(game, (cell, answer) => buttons.Single(x => ((MelodyTrainerAnswerOption)x.CommandParameter).Answer == answer).Text.EndsWith(arrow));
    }
}
