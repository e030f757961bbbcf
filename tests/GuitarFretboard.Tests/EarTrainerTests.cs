/*
 * Integration tests for the ear trainer games, each run through a TestApp started with isPro set.
 * StartAsync sets a two-octave range, two answer options and ascending intervals, lets each test
 * pick its options, accepts the ready prompt and waits for the expected number of sounds. The
 * tests turn the played samples back into notes and semitone distances, check them against the
 * chosen options, and then AnswerAsync gives a wrong answer followed by the right one.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.EarTrainer;

namespace GuitarFretboard.Tests;

public class EarTrainerTests
{
    /// <summary>
    /// Opens the game on C3..C5 (semitones 25..49 above B0), answers "Are you ready?" and waits until the question's notes are played.
    /// </summary>
    private static async Task<(TestApp App, EarTrainerBaseViewModel Game)> StartAsync(TrainerGameType type, int notesPlayed, Action<SelectTrainerGamePageViewModel> chooseOptions)
    {
        var app = await Trainers.StartGameAsync(type, hub =>
        {
            hub.NoteRangeStartNoteValue.Value = 25;
            hub.NoteRangeEndNoteValue.Value = 49;
            hub.MaxAnswerOptions = 2;
            hub.SelectIntervalAscendingCommand.Execute(null);
            // Runs after the defaults above, so a test can override them, as the narrow-range test
            // does with the end note.
            chooseOptions(hub);
        }, isPro: true);
        await Trainers.AcceptReadyMessageAsync(app);
        // notesPlayed is 1 for a single note and 2 for an interval; with 0 the wait is met while
        // nothing has sounded.
        await app.WaitUntil(() => app.Sounds.Count == notesPlayed);
        return (app, app.ViewModel<EarTrainerBaseViewModel>());
    }

    /// <summary>A wrong answer replays the question (replay is on by default), the right one is marked and scored.</summary>
    private static async Task AnswerAsync(TestApp app, EarTrainerBaseViewModel game, string rightName)
    {
        var question = app.Sounds;
        await Trainers.AnswerWrongThenRightAsync(app, game.Answers, game.SelectAnswerCommand, x => x.Name == rightName, () => (game.Wins, game.QuestionNumber));
        Assert.Equal(question, app.Sounds.Skip(question.Count).Take(question.Count));
    }

    /// <summary>
    /// Twelve per octave plus the note's offset, so subtracting two samples gives their distance in
    /// semitones; the tests expect 4 for the third and 7 for the fifth.
    /// </summary>
    private static int Semitones(string sample)
    {
        var (note, octave) = Trainers.NoteOfSample(sample);
        return octave * 12 + (int)note;
    }

    /// <summary>
    /// Folds the distance into one octave before naming it, so 16 semitones is named like 4, and
    /// uses the IntervalsType naming so the name matches the answer picked by name in AnswerAsync.
    /// </summary>
    private static string IntervalName(TestApp app, int semitones) =>
        app.Settings.IntervalsType.GetNameForInterval(((IntervalOffset)(semitones % 12)).ToIntervalWithEnharmonic());

    [Fact]
    public async Task IdentifyNotePlaysANoteOfTheRangeAndScoresItsName()
    {
        var (app, game) = await StartAsync(TrainerGameType.IdentifyNoteEarTraining, 1, hub => Trainers.Choose(hub.NoteOptions, x => x.Name, "C", "G"));

        var (note, octave) = Trainers.NoteOfSample(app.Sounds[0]);
        Assert.Contains(note, new[] { NoteOffset.C, NoteOffset.G });
        // The range ends at C5, so octave 5 can only come from a C.
        Assert.InRange(octave, 3, 5);
        await AnswerAsync(app, game, app.Settings.NotesType.GetNameForNote(note.ToNoteWithEnharmonic()));
    }

    [Fact]
    public async Task IdentifyIntervalPlaysAnAscendingIntervalAndScoresItsName()
    {
        var (app, game) = await StartAsync(TrainerGameType.IdentifyIntervalEarTraining, 2, hub => Trainers.Choose(hub.IntervalsOptions, x => x.Name, "3", "5"));

        var distance = Semitones(app.Sounds[1]) - Semitones(app.Sounds[0]);
        Assert.Contains(distance, new[] { 4, 7 });
        await AnswerAsync(app, game, IntervalName(app, distance));
    }

    [Fact]
    public async Task IdentifyIntervalWithFixedRootPlaysTheRootFirstAndScoresTheIntervalName()
    {
        var (app, game) = await StartAsync(TrainerGameType.IdentifyIntervalWithFixedRootEarTraining, 2, hub =>
        {
            IPlatformApplication.Current.Services.GetRequiredService<Services.ISettingsService>().TrainerKeyNote = "C3".ToNoteWithEnharmonicAndOctave();
            Trainers.Choose(hub.IntervalsOptions, x => x.Name, "3", "5");
        });

        // The key note set on the settings service before the game starts becomes the first
        // sample, and the second is measured from it.
        Assert.Equal(Trainers.SampleName(NoteOffset.C, 3), app.Sounds[0]);
        var distance = Semitones(app.Sounds[1]) - Semitones(app.Sounds[0]);
        Assert.Contains(distance, new[] { 4, 7 });
        await AnswerAsync(app, game, IntervalName(app, distance));
    }

    [Fact]
    public async Task IdentifyIntervalOnARangeNarrowerThanEveryTrainedIntervalAsksNothingAndKeepsRunning()
    {
        // C3..D#3 holds no fifth.
        var (app, game) = await StartAsync(TrainerGameType.IdentifyIntervalEarTraining, 0, hub =>
        {
            hub.NoteRangeEndNoteValue.Value = 28;
            Trainers.Choose(hub.IntervalsOptions, x => x.Name, "5");
        });

        Assert.Empty(app.Sounds);
        Assert.DoesNotContain(game.Answers, x => x.IsVisible);
    }
}
