/*
 * Drives the settings screens through their view models' commands and checks that each change
 * reaches the fretboard view model, and that it lasts through a restart or a backup and restore.
 * Each test starts the app with TestApp.StartAsync, opens SettingsPage, opens a sub-page with a
 * command, picks an option and closes back to the fretboard. Navigation is asynchronous, so every
 * step waits on the page type and then calls Settle. The fretboard view models captured at the
 * start are the ones asserted at the end. BackupOrRestore picks an action in the popup and answers
 * the activity result with a file URI of the zip.
 */
using Android.App;
using Android.Content;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.Services;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

public class SettingsTests
{
    [Fact]
    public async Task Frets_and_interval_naming_changed_in_settings_reach_the_fretboard_and_survive_a_restart()
    {
        var app = await TestApp.StartAsync();
        // This instance is read again by the final assertion, so the test passes only if the same
        // view model is updated when the fretboard page returns.
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;
        await app.NavigateAsync("SettingsPage");
        var settings = (SettingsPageViewModel)app.CurrentPage.BindingContext;
        // The property is set straight on the view model; the restart below shows whether the
        // value was also stored.
        settings.NumberOfFrets = 20;

        // The command navigates without being awaited, so the next line polls until the intervals
        // page is on top.
        settings.IntervalsTypeSettingsCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is IntervalsTypeSettingsPage);
        var intervalsType = (IntervalsTypeSettingsPageViewModel)app.CurrentPage.BindingContext;
        // Single throws unless exactly one listed item has the English type.
        intervalsType.SelectIntervalsTypeCommand.Execute(intervalsType.IntervalsTypes.Single(x => x.Type == IntervalsType.English));
        intervalsType.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is SettingsPage);
        // Settle waits 300 ms for work the view models start without awaiting it.
        await TestApp.Settle();
        settings.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage);
        await TestApp.Settle();

        // Comparing tuples checks both values in one assertion, and a failure shows both.
        Assert.Equal((20, IntervalsType.English), (fretboard.NumberOfFrets, fretboard.IntervalsType));
        // keepData: true starts again on the same data folder, so the second start reads what the
        // first one stored, with new view models.
        var restarted = await TestApp.StartAsync(keepData: true);
        var restartedFretboard = (FretboardPageViewModel)restarted.CurrentPage.BindingContext;
        Assert.Equal((20, IntervalsType.English), (restartedFretboard.NumberOfFrets, restartedFretboard.IntervalsType));
    }

    [Fact]
    public async Task A_restored_backup_brings_back_the_preferences_and_the_database()
    {
        var app = await TestApp.StartAsync();
        var favorites = app.Services.GetRequiredService<IFavoriteScaleService>();
        // The count is taken before the backup because the seed may already hold favorites.
        var favoritesAtBackup = (await favorites.GetAll()).Count();
        app.Settings.NumberOfFrets = 17;
        // A new GUID in the name keeps each run's zip apart in the shared temp folder.
        var zip = Path.Combine(Path.GetTempPath(), $"guitarfretboard-backup-{Guid.NewGuid()}.zip");
        await app.NavigateAsync("SettingsPage");

        // The request code goes with the activity result dispatched for the backup picker; restore
        // uses 2.
        await BackupOrRestore(app, "Backup", 1, zip);
        Assert.True(new FileInfo(zip).Length > 0);

        // Both the preferences (17 becomes 22) and the database (one more favorite) change after
        // the backup, so the restore has to roll back both.
        app.Settings.NumberOfFrets = 22;
        await favorites.Add(new FavoriteScale { ScaleId = 1 });
        Assert.Equal(favoritesAtBackup + 1, (await favorites.GetAll()).Count());

        await BackupOrRestore(app, "Restore", 2, zip);
        // The wait ends only when the fretboard page is on top and no longer busy, which means the
        // data has been reloaded after the restore.
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && app.CurrentPage.BindingContext is FretboardPageViewModel { IsBusy: false });

        Assert.Equal(17, app.Settings.NumberOfFrets);
        Assert.Equal(17, ((FretboardPageViewModel)app.CurrentPage.BindingContext).NumberOfFrets);
        Assert.Equal(favoritesAtBackup, (await favorites.GetAll()).Count());
    }

    [Fact]
    public async Task A_notes_type_chosen_in_settings_renames_the_notes_on_the_fretboard()
    {
        var app = await TestApp.StartAsync();
        var fretboard = app.ViewModel<FretboardPageViewModel>();
        // With the default naming at start, the root note is E.
        Assert.Equal("E", fretboard.SelectedRootNoteName);
        await app.NavigateAsync("SettingsPage");
        var settings = app.ViewModel<SettingsPageViewModel>();

        settings.NotesTypeSettingsCommand.Execute(null);
        // The wait also needs IsBusy to be false, because the notes types are listed only after
        // loading.
        await app.WaitUntil(() => app.CurrentPage is NotesTypeSettingsPage && !app.ViewModel<NotesTypeSettingsPageViewModel>().IsBusy);
        var notesType = app.ViewModel<NotesTypeSettingsPageViewModel>();
        notesType.SelectNotesTypeCommand.Execute(notesType.NotesTypes.Single(x => x.Type == NotesType.SolfegeFixedDo));
        notesType.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is SettingsPage);
        await TestApp.Settle();
        settings.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage);
        await TestApp.Settle();

        // With fixed-do solfege naming, the root E is expected to read Mi.
        Assert.Equal("Mi", fretboard.SelectedRootNoteName);
        // At least one visible marker must carry the new name, not just the selected-root label.
        Assert.Contains(fretboard.Markers, x => x.IsVisible && x.Text == "Mi");
    }

    [Fact]
    public async Task A_fret_given_two_dots_in_settings_shows_two_dots_on_the_fretboard()
    {
        var app = await TestApp.StartAsync();
        var fretboard = app.ViewModel<FretboardPageViewModel>();
        // Fret 7 starts as a one-dot fret.
        Assert.Contains(7, fretboard.OneDotFrets);
        await app.NavigateAsync("SettingsPage");
        var settings = app.ViewModel<SettingsPageViewModel>();

        settings.FretboardDotsSettingsCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardDotsSettingsPage && !app.ViewModel<FretboardDotsSettingsPageViewModel>().IsBusy);
        var dots = app.ViewModel<FretboardDotsSettingsPageViewModel>();
        // The command gets the option for fret 7; Single throws unless exactly one option has that
        // fret.
        dots.TwoDotsFretDotOptionCommand.Execute(dots.FretDotsOptions.Single(x => x.Fret == 7));
        // This page is left with AcceptCommand, not CloseCommand, and returns to SettingsPage.
        dots.AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is SettingsPage);
        await TestApp.Settle();
        settings.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage);
        await TestApp.Settle();

        // The fret must leave the one-dot list as well as join the two-dot list.
        Assert.DoesNotContain(7, fretboard.OneDotFrets);
        Assert.Contains(7, fretboard.TwoDotFrets);
    }

    /// <summary>Picks the action on the settings page, answers the document picker with the zip, and closes the message.</summary>
    private static async Task BackupOrRestore(TestApp app, string action, int requestCode, string zip)
    {
        ((SettingsPageViewModel)app.CurrentPage.BindingContext).BackupAndRestoreCommand.Execute(null);
        // The action list popup opens after the command returns, so the wait comes before TopPopup
        // is read.
        await TestApp.Settle();
        // TopPopup is the last PopupPage among the decor view's children.
        var actions = (ActionListPopupViewModel)app.TopPopup.BindingContext;
        // Action is cast to string and matched to "Backup" or "Restore"; Single throws if the
        // label is missing.
        actions.SelectActionCommand.Execute(actions.Actions.Single(x => (string)x.Action == action));
        await TestApp.Settle();

        // Stands in for the document picker: a Result.Ok with an Intent whose data is a file URI
        // of the zip, under the given request code.
        app.Activity.DispatchActivityResult(requestCode, Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(zip))));
        await TestApp.Settle();
        var message = (MessagePopupViewModel)app.TopPopup.BindingContext;
        // A "Success" title means the backup or restore finished without error.
        Assert.Equal("Success", message.Title);
        message.AcceptCommand.Execute(null);
        await TestApp.Settle();
    }
}
