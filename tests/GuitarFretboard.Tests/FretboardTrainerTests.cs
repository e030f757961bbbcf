/*
 * Drives each trainer game from the hub to its first answers: Trainers starts a game on the
 * options a test picks, accepts the ready message and answers by name, while FretboardTrainerTests
 * answers with taps on the board and checks markers, colours, score and the drawn image. Each game
 * these tests start runs as a pro user on frets 0 to 4, and the tests rebuild the note grid from
 * the selected tuning so they can tell right places from wrong ones. A test waits for each answer
 * command to stop running before it gives the next answer.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.FretboardTrainer;
using GuitarFretboard.ViewModels.Popups;
using SkiaSharp;

namespace GuitarFretboard.Tests;

/// <summary>
/// Shared by the trainer tests: opens a game from the trainer hub (SelectTrainerGamePage) on the options the test
/// chooses, and answers as a player does.
/// </summary>
internal static class Trainers
{
    /// <summary>
    /// Wraps an option chooser that has no awaited work so it fits the asynchronous overload.
    /// </summary>
    public static Task<TestApp> StartGameAsync(TrainerGameType type, Action<SelectTrainerGamePageViewModel> chooseOptions, bool isPro = false) =>
        StartGameAsync(type, hub => { chooseOptions(hub); return Task.CompletedTask; }, isPro);

    public static async Task<TestApp> StartGameAsync(TrainerGameType type, Func<SelectTrainerGamePageViewModel, Task> chooseOptions, bool isPro = false)
    {
        var app = await TestApp.StartAsync();
        // IsPro is set before the hub opens, since a pro game picked by a free user opens the
        // upgrade popup instead.
        app.Settings.IsPro = isPro;
        await app.NavigateAsync("SelectTrainerGamePage");
        var hub = app.ViewModel<SelectTrainerGamePageViewModel>();
        // The game is looked up by type across all the hub's categories; Single fails if the type
        // is listed twice.
        hub.SelectGameCommand.Execute(hub.TrainerGameCategories.SelectMany(x => x.Games).Single(x => x.Type == type));
        await chooseOptions(hub);
        hub.StartCommand.Execute(null);
        // The game page has its own view model, so a BindingContext other than the hub means the
        // game page is showing.
        await app.WaitUntil(() => app.CurrentPage.BindingContext != hub);
        await TestApp.Settle();
        return app;
    }

    /// <summary>The fretboard and ear games start after "Are you ready?" is answered.</summary>
    public static async Task AcceptReadyMessageAsync(TestApp app)
    {
        await app.WaitUntil(() => app.TopPopup?.BindingContext is MessagePopupViewModel);
        ((MessagePopupViewModel)app.TopPopup.BindingContext).AcceptCommand.Execute(null);
        // The game starts only once the ready popup has closed.
        await app.WaitUntil(() => app.TopPopup == null);
        await TestApp.Settle();
    }

    /// <summary>
    /// Each option is selected when its name is in the list and cleared otherwise, so any defaults
    /// the hub had are replaced.
    /// </summary>
    public static void Choose<T>(IEnumerable<T> options, Func<T, string> name, params string[] names) where T : Selectable
    {
        foreach (var option in options)
            option.IsSelected = names.Contains(name(option));
    }

    /// <summary>
    /// Chooses a wrong answer, then a right one (the game keeps its question until it is answered right): each is
    /// highlighted and marked as it is, and scored.
    /// </summary>
    public static async Task AnswerWrongThenRightAsync(TestApp app, IEnumerable<TrainerAnswer> answers, LockAsyncCommand select,
        Func<TrainerAnswer, bool> isRight, Func<(int Wins, int Questions)> score)
    {
        // Takes the first visible wrong answer, then the one visible right answer; Single fails if
        // the right answer shows more than once or not at all.
        var choices = new[] { answers.First(x => x.IsVisible && !isRight(x)), answers.Single(x => x.IsVisible && isRight(x)) };
        foreach (var answer in choices)
        {
            select.Execute(answer);
            // The highlight is checked straight after Execute, before the command finishes.
            Assert.True(answer.IsHighlighted);
            Assert.Equal(answer == choices[1], answer.IsCorrect);
            // The next answer is given only once the previous one has been handled.
            await app.WaitUntil(() => !select.IsRunning);
        }
        // One right answer out of two given makes one win over two questions.
        Assert.Equal((1, 2), score());
    }

    /// <summary>
    /// For example, FSharp in octave 2 gives "GuitarNote_FSharp2.mp3".
    /// </summary>
    public static string SampleName(NoteOffset note, int octave) => $"GuitarNote_{note}{octave}.mp3";

    public static (NoteOffset Note, int Octave) NoteOfSample(string sample)
    {
        var name = Path.GetFileNameWithoutExtension(sample).Split('_')[1];
        // The last character is the octave and the rest the note's enum name, so "FSharp2" gives
        // FSharp and 2; octaves are read as one digit.
        return (Enum.Parse<NoteOffset>(name[..^1]), name[^1] - '0');
    }
}

public class FretboardTrainerTests
{
    private static Task<(TestApp App, FretboardTrainerBaseViewModel Game, List<List<FretboardNote>> Notes)> StartAsync(
        TrainerGameType type, Action<SelectTrainerGamePageViewModel> chooseOptions) =>
        StartAsync(type, hub => { chooseOptions(hub); return Task.CompletedTask; });

    /// <summary>
    /// Narrows every game to frets 0 to 4 before the test's own options are chosen, then returns
    /// the app, its game view model and the note grid.
    /// </summary>
    private static async Task<(TestApp App, FretboardTrainerBaseViewModel Game, List<List<FretboardNote>> Notes)> StartAsync(
        TrainerGameType type, Func<SelectTrainerGamePageViewModel, Task> chooseOptions)
    {
        var app = await Trainers.StartGameAsync(type, hub =>
        {
            hub.StartFret = 0;
            hub.EndFret = 4;
            return chooseOptions(hub);
        }, isPro: true);
        await Trainers.AcceptReadyMessageAsync(app);
        var tuning = await app.Services.GetRequiredService<ITuningService>().GetTuning(app.Settings.SelectedTuningId);
        // The grid is built from the same tuning and fret count as the game's board, so it is
        // indexed by string, then fret, as the overlays and markers are.
        var notes = app.Services.GetRequiredService<IFretboardService>().GenerateFretboardNotes<FretboardNote>(app.Settings.NumberOfFrets, tuning.StringNotes);
        return (app, app.ViewModel<FretboardTrainerBaseViewModel>(), notes);
    }

    /// <summary>
    /// Taps a wrong, then a right place among the open ones (inside the area, not masked, no marker shown): the
    /// marker shows the result and the score counts it.
    /// </summary>
    private static async Task TapWrongThenRightAsync(TestApp app, FretboardTrainerBaseViewModel game, List<List<FretboardNote>> notes, Func<NoteOffset, bool> isRight)
    {
        // The marker colours are read from the app's resources.
        var resources = Application.Current.Resources;
        foreach (var right in new[] { false, true })
        {
            // An open place has its overlay hidden (it is inside the area, not masked) and no
            // marker yet; the first whose note is wrong, then the first right, is tapped.
            var place = game.FretLocationOverlays.First(x => !x.IsVisible && !Marker(game, x).IsVisible && isRight(notes[x.String][x.Fret].Note) == right);
            game.FretboardTapCommand.Execute(new FretboardLocation { String = place.String, Fret = place.Fret });
            Assert.Equal(right, game.IsAnswerResultCorrect);
            Assert.True(Marker(game, place).IsVisible);
            // The marker takes the success or fail colour from the resources.
            Assert.Equal(resources[right ? "TrainerMarkerBackgroundSuccessColor" : "TrainerMarkerBackgroundFailColor"], Marker(game, place).Color);
            // Waits for the tap to be handled before the next one.
            await app.WaitUntil(() => !game.FretboardTapCommand.IsRunning);
        }
        // Two taps, one right, give one win over two questions.
        Assert.Equal((1, 2), (game.Wins, game.QuestionNumber));
    }

    /// <summary>
    /// Takes the first marker at the tapped string and fret.
    /// </summary>
    private static Marker Marker(FretboardTrainerBaseViewModel game, FretboardLocation place) => game.Markers.First(x => x.String == place.String && x.Fret == place.Fret);

    [Theory]
    [InlineData(TrainerGameType.FindNote)]
    [InlineData(TrainerGameType.FindNoteOnFret)]
    [InlineData(TrainerGameType.FindNoteOnString)]
    [InlineData(TrainerGameType.FindAllNotes)]
    [InlineData(TrainerGameType.FindAllNotesGuidedByString)]
    [InlineData(TrainerGameType.FindAllNotesGuidedByFret)]
    [InlineData(TrainerGameType.FindAllNotesStartGuidedByString)]
    [InlineData(TrainerGameType.FindAllNotesStartGuidedByFret)]
    public async Task FindNoteGameMarksAndScoresTapsOnAndOffTheNote(TrainerGameType type)
    {
        // With C the only note chosen, each question asks for C.
        var (app, game, notes) = await StartAsync(type, hub => Trainers.Choose(hub.NoteOptions, x => x.Name, "C"));

        Assert.Contains("C", game.Question);
        await TapWrongThenRightAsync(app, game, notes, note => note == NoteOffset.C);
    }

    [Theory]
    [InlineData(TrainerGameType.FindInterval)]
    [InlineData(TrainerGameType.FindIntervalOnFret)]
    [InlineData(TrainerGameType.FindIntervalOnString)]
    public async Task FindIntervalGameMarksAndScoresTapsOnAndOffTheFifthOfTheRoot(TrainerGameType type)
    {
        var (app, game, notes) = await StartAsync(type, hub => Trainers.Choose(hub.IntervalsOptions, x => x.Name, "5"));

        // Before any answer, only the root's marker is showing.
        var root = game.Markers.Single(x => x.IsVisible);
        // The fifth lies seven semitones above the root, wrapping past twelve; an offset of 10
        // gives (10 + 7) % 12 = 5.
        var fifth = (NoteOffset)(((int)notes[root.String][root.Fret].Note + 7) % 12);
        await TapWrongThenRightAsync(app, game, notes, note => note == fifth);
    }

    [Theory]
    [InlineData(TrainerGameType.ScaleNotes)]
    [InlineData(TrainerGameType.ScaleIntervals)]
    public async Task FindScaleGameMarksAndScoresTapsOnAndOffTheScale(TrainerGameType type)
    {
        var (app, game, notes) = await StartAsync(type, async hub =>
        {
            // The callback receives only the hub, so the scale service is taken from the running
            // app.
            hub.Scale = await IPlatformApplication.Current.Services.GetRequiredService<IScaleService>().GetScaleBySystemName("IONIAN");
            hub.ScaleKey = "C".ToNoteWithEnharmonic();
        });

        Assert.Contains("C Ionian", game.Question);
        var cMajor = new[] { NoteOffset.C, NoteOffset.D, NoteOffset.E, NoteOffset.F, NoteOffset.G, NoteOffset.A, NoteOffset.B };
        // Any of the seven notes of C major is a right place.
        await TapWrongThenRightAsync(app, game, notes, cMajor.Contains);
    }

    [Fact]
    public async Task IdentifyNoteMarksAndScoresTheNameOfTheMarkedNote()
    {
        var (app, game, notes) = await StartAsync(TrainerGameType.IdentifyNote, hub =>
        {
            Trainers.Choose(hub.NoteOptions, x => x.Name, "C", "G");
            // With two notes chosen and at most two answers, the answers shown are C and G, one
            // wrong and one right.
            hub.MaxAnswerOptions = 2;
        });

        // The asked note's marker shows "?".
        var asked = game.Markers.Single(x => x.IsVisible && x.Text == "?");
        // The answer is named in the note naming chosen in settings.
        var name = app.Settings.NotesType.GetNameForNote(notes[asked.String][asked.Fret].Note.ToNoteWithEnharmonic());
        await Trainers.AnswerWrongThenRightAsync(app, game.Answers, game.SelectAnswerCommand, x => x.Name == name, () => (game.Wins, game.QuestionNumber));
    }

    [Fact]
    public async Task IdentifyIntervalMarksAndScoresTheIntervalOfTheMarkedNotes()
    {
        var (app, game, notes) = await StartAsync(TrainerGameType.IdentifyInterval, hub =>
        {
            Trainers.Choose(hub.IntervalsOptions, x => x.Name, "3", "5");
            hub.MaxAnswerOptions = 2;
        });

        var root = game.Markers.Single(x => x.IsVisible && x.Text == "1");
        var asked = game.Markers.Single(x => x.IsVisible && x.Text == "?");
        // The asked note's distance from the root in semitones, kept in 0 to 11 by adding 12
        // first; for example from 9 to 1 gives (1 − 9 + 12) % 12 = 4, the major third.
        var offset = ((int)notes[asked.String][asked.Fret].Note - (int)notes[root.String][root.Fret].Note + 12) % 12;
        // Only the third and the fifth were chosen, so any offset other than 4 is the fifth.
        await Trainers.AnswerWrongThenRightAsync(app, game.Answers, game.SelectAnswerCommand, x => x.Name == (offset == 4 ? "3" : "5"), () => (game.Wins, game.QuestionNumber));
    }

    /// <summary>
    /// In a game of each kind, the drawn fretboard shows the question, the answer (the right name where the game takes
    /// names, a wrong tap's marker where it takes taps), then the next question or the wrong marker cleared.
    /// </summary>
    [Theory]
    [InlineData(TrainerGameType.IdentifyNote)]
    [InlineData(TrainerGameType.FindNoteOnFret)]
    [InlineData(TrainerGameType.FindAllNotes)]
    public async Task FretboardDrawsTheQuestionAndTheAnswer(TrainerGameType type)
    {
        var app = await Trainers.StartGameAsync(type, hub =>
        {
            (hub.StartFret, hub.EndFret, hub.MaxAnswerOptions) = (0, 4, 2);
            Trainers.Choose(hub.NoteOptions, x => x.Name, "C", "G");
        }, isPro: true);
        var fretboard = app.LayOutFretboard();
        // The last image the fretboard drew, encoded to PNG bytes so two draws can be compared.
        byte[] Drawn() => fretboard.LastImage.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        // The first image is taken before the ready message is accepted, with no question on the
        // board.
        var drawn = new List<byte[]> { Drawn() };
        await Trainers.AcceptReadyMessageAsync(app);
        var game = app.ViewModel<FretboardTrainerBaseViewModel>();
        var tuning = await app.Services.GetRequiredService<ITuningService>().GetTuning(app.Settings.SelectedTuningId);
        var notes = app.Services.GetRequiredService<IFretboardService>().GenerateFretboardNotes<FretboardNote>(app.Settings.NumberOfFrets, tuning.StringNotes);
        // The second image is taken once the first question is set.
        drawn.Add(Drawn());

        if (game.IsFindTrainer)
        {
            // A place holding neither C nor G is a wrong tap in both find games used here.
            var place = game.FretLocationOverlays.First(x => !x.IsVisible && notes[x.String][x.Fret].Note is not (NoteOffset.C or NoteOffset.G));
            game.FretboardTapCommand.Execute(new FretboardLocation { String = place.String, Fret = place.Fret });
        }
        else
        {
            var asked = game.Markers.Single(x => x.IsVisible && x.Text == "?");
            var name = app.Settings.NotesType.GetNameForNote(notes[asked.String][asked.Fret].Note.ToNoteWithEnharmonic());
            // The right name is chosen, so the drawn board shows the answer.
            game.SelectAnswerCommand.Execute(game.Answers.Single(x => x.IsVisible && x.Name == name));
        }
        // Taken straight after the answer, while its command may still be running.
        drawn.Add(Drawn());
        await app.WaitUntil(() => !game.FretboardTapCommand.IsRunning && !game.SelectAnswerCommand.IsRunning);
        // Taken once the command has finished, showing the next question or the wrong marker
        // cleared.
        drawn.Add(Drawn());

        // Find all draws nothing for its question (it is told above the board); the others draw theirs.
        Assert.Equal(type != TrainerGameType.FindAllNotes, !drawn[0].SequenceEqual(drawn[1]));
        // Each of the three images after the start differs from the one before it.
        Assert.All(drawn.Skip(1).Zip(drawn.Skip(2)), x => Assert.NotEqual(x.First, x.Second));
    }

    [Fact]
    public async Task ProGameIsLockedForAFreeUser()
    {
        var app = await TestApp.StartAsync();
        app.Settings.IsPro = false;
        await app.NavigateAsync("SelectTrainerGamePage");
        var hub = app.ViewModel<SelectTrainerGamePageViewModel>();
        // The game selected before the attempt is kept to compare with afterwards.
        var selected = hub.SelectedGame;

        // Picks the first pro game while the user is free.
        hub.SelectGameCommand.Execute(hub.TrainerGameCategories.SelectMany(x => x.Games).First(x => x.IsPro));
        await app.WaitUntil(() => app.TopPopup?.BindingContext is UpgradePopupViewModel);

        // The hub keeps its earlier game, so a locked pro game is never selected.
        Assert.Same(selected, hub.SelectedGame);
    }
}
