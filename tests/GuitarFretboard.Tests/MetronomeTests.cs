/*
 * Drives the metronome popup at 300 bpm, three beats a bar with the third silenced, then pauses
 * the activity and checks the samples played, their spacing, and that nothing sounds after the
 * pause.
 */
using Android.Media;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

public class MetronomeTests
{
    [Fact]
    public async Task The_metronome_plays_the_set_beats_at_the_bpm_and_stops_when_the_app_leaves_the_foreground()
    {
        var app = await TestApp.StartAsync();
        app.Settings.StopMetronomeWhenLeavingApp = true;
        app.Settings.MetronomeNumberOfBeats = 3;
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;
        fretboard.MetronomeCommand.Execute(null);
        await TestApp.Settle();
        var metronome = Assert.IsType<MetronomePopupViewModel>(app.TopPopup.BindingContext);
        metronome.Bpm = 300;
        metronome.BeatsAccents[2].Type = MetronomeBeatAccentType.Silence;
        metronome.BeatAccentChangedCommand.Execute(metronome.BeatsAccents[2]);

        metronome.PlayCommand.Execute(null);
        // This gives about 1.3 s of play at 200 ms a beat; the pause stops playback only because
        // StopMetronomeWhenLeavingApp was set above.
        await Task.Delay(1300);
        app.Activity.PerformPause();
        List<SoundPool.PlayedSound> plays;
        // The plays are copied under the list's lock before a further 500 ms wait, so the later
        // count check shows no sound was added after the pause.
        lock (SoundPool.Plays)
            plays = SoundPool.Plays.ToList();
        await Task.Delay(500);

        // 300 bpm: a beat every 200 ms; the third beat of each bar is silent.
        var names = plays.Select(x => Path.GetFileName(x.FilePath)).ToList();
        Assert.Equal(new[] { "ProTools_Marimba_Down.wav", "ProTools_Marimba_Up.wav", "ProTools_Marimba_Down.wav", "ProTools_Marimba_Up.wav" }, names.Take(4));
        // With the third beat silent, plays 0 and 2 are three beats apart: 3 × 200 = 600 ms,
        // accepted within 520..700.
        Assert.InRange((plays[2].Time - plays[0].Time).TotalMilliseconds, 520, 700);
        Assert.Equal(plays.Count, app.Sounds.Count);
        Assert.False(app.Services.GetRequiredService<Services.IMetronomeService>().IsPlaying);
    }
}
