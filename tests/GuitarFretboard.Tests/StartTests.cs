/*
 * Checks a first start through MainApplication and MainActivity to the fretboard with the seeded
 * tuning and scale, and that a second start on the same data folder keeps the stored preferences.
 */
using GuitarFretboard.Pages;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Tests;

public class StartTests
{
    [Fact]
    public async Task The_app_starts_through_MainApplication_and_MainActivity_to_the_fretboard_with_the_seed()
    {
        var app = await TestApp.StartAsync();

        Assert.IsType<FretboardPage>(app.CurrentPage);
        // The selected tuning id from preferences must resolve to a tuning in the seeded database.
        var tuning = await app.Services.GetRequiredService<Services.ITuningService>().GetTuning(app.Settings.SelectedTuningId);
        Assert.Equal("E STANDARD", tuning.SystemName);
        Assert.Equal("Ionian (Major)", ((FretboardPageViewModel)app.CurrentPage.BindingContext).SelectedScaleName);
    }

    [Fact]
    public async Task A_second_start_reuses_the_database_and_preferences()
    {
        var first = await TestApp.StartAsync();
        first.Settings.NumberOfFrets = 15;
        var firstTuningId = first.Settings.SelectedTuningId;

        // A new build of the same version: the version history still holds one version.
        var second = await TestApp.StartAsync(keepData: true, appBuild: "2");

        // Both values written by the first start are read back by the second.
        Assert.Equal(15, second.Settings.NumberOfFrets);
        Assert.Equal(firstTuningId, second.Settings.SelectedTuningId);
    }
}
