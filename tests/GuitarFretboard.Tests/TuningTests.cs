/*
 * One end-to-end test drives the tuning screens through a TestApp, creating, editing, choosing and
 * removing a 7-string tuning named "Seven". Each step finds that tuning again by name through Row,
 * so the steps must run in this order. Popups are handled by waiting for the top popup's view
 * model type and calling its command, and each change is confirmed by waiting for both the page
 * and the data instead of asserting at once.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

public class TuningTests
{
    [Fact]
    public async Task A_7_string_tuning_is_made_edited_chosen_and_deleted()
    {
        var app = await TestApp.StartAsync();
        await app.NavigateAsync("SelectTuningPage");
        var select = app.ViewModel<SelectTuningPageViewModel>();
        await app.WaitUntil(() => !select.IsBusy);
        // Flattens groups of categories into single tunings, the add button included, and returns
        // null when nothing matches, which the removal wait relies on.
        Tuning Row(Func<Tuning, bool> match) => select.TuningCategoriesGroups.SelectMany(g => g).SelectMany(c => c).FirstOrDefault(match);
        async Task<T> Popup<T>() where T : class { await app.WaitUntil(() => app.TopPopup?.BindingContext is T); return app.ViewModel<T>(); }
        async Task Answer(string action) => (await Popup<ActionListPopupViewModel>()).SelectActionCommand.Execute(app.ViewModel<ActionListPopupViewModel>().Actions.First(x => (string)x.Action == action));

        // The seeded "Minor thirds" keeps a minor third (4 notes, both ends included) between neighbouring strings.
        var minorThirds = Row(x => x.Name == "Minor thirds").StringNotes.ToList();
        // Zip with Skip(1) pairs each string with the next, so the six seeded strings give five
        // pairs.
        Assert.All(minorThirds.Zip(minorThirds.Skip(1)), x => Assert.Equal(4, x.First.NumberOfNotesToIncluded(x.Second)));

        // Add: 7 strings with their default notes; the page refuses an empty name.
        select.SelectTuningCommand.Execute(Row(x => x.IsAddButton));
        await app.WaitUntil(() => app.CurrentPage is AddOrEditTuningPage);
        var add = app.ViewModel<AddOrEditTuningPageViewModel>();
        add.SelectNumberOfStringsCommand.Execute(null);
        (await Popup<SelectNumberPopupViewModel>()).SelectNumberCommand.Execute(7);
        (await Popup<ConfirmationPopupViewModel>()).AcceptCommand.Execute(null);
        await app.WaitUntil(() => add.StringNotes.Count() == 7 && app.TopPopup == null);
        // The name is still empty here, so accepting shows a message popup and the page stays
        // open.
        add.AcceptCommand.Execute(null);
        (await Popup<MessagePopupViewModel>()).AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.TopPopup == null);
        Assert.IsType<AddOrEditTuningPage>(app.CurrentPage);
        add.Name = "Seven";
        await Task.Delay(300);
        add.AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is SelectTuningPage && Row(x => x.Name == "Seven") != null);
        var saved = Row(x => x.Name == "Seven").StringNotes;
        // Default notes run from B1 on the first string to E4 on the last.
        Assert.Equal((PureNote.B, 1, PureNote.E, 4), (saved.First().Note, saved.First().Octave, saved.Last().Note, saved.Last().Octave));

        // Edit: the highest string becomes D.
        select.OpenContextMenuCommand.Execute(Row(x => x.Name == "Seven"));
        await Answer("Edit");
        await app.WaitUntil(() => app.CurrentPage is AddOrEditTuningPage);
        var edit = app.ViewModel<AddOrEditTuningPageViewModel>();
        // The editor's first entry maps to the saved tuning's last note, which is why the wait
        // below reads Last().
        edit.SelectNoteCommand.Execute(edit.StringNotes.First());
        var notes = await Popup<SelectNotePopupViewModel>();
        // The Enharmonic filter keeps First from taking another entry that also has the note D.
        notes.SelectNoteCommand.Execute(notes.Notes.First(x => x.NoteWithEnharmonic.Note == PureNote.D && x.NoteWithEnharmonic.Enharmonic == 0));
        await app.WaitUntil(() => app.TopPopup == null);
        edit.AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is SelectTuningPage && Row(x => x.Name == "Seven")?.StringNotes.Last().Note == PureNote.D);

        // Choose: back on the fretboard with 7 strings.
        var seven = Row(x => x.Name == "Seven");
        select.SelectTuningCommand.Execute(seven);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage);
        // The choice is stored in settings by Id, and the fretboard then rebuilds with seven
        // strings.
        Assert.Equal(seven.Id, app.Settings.SelectedTuningId);
        await app.WaitUntil(() => app.ViewModel<FretboardPageViewModel>().FretboardStrings.Count == 7);

        // Delete: the selection falls back to E standard, and the fretboard gets it.
        await app.NavigateAsync("SelectTuningPage");
        // Re-read after navigating so Row works on the list of the page now shown, once its
        // loading ends.
        select = app.ViewModel<SelectTuningPageViewModel>();
        await app.WaitUntil(() => !select.IsBusy);
        select.OpenContextMenuCommand.Execute(Row(x => x.Name == "Seven"));
        await Answer("Remove");
        (await Popup<ConfirmationPopupViewModel>()).AcceptCommand.Execute(null);
        await app.WaitUntil(() => !select.IsBusy && Row(x => x.Name == "Seven") == null);
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && app.ViewModel<FretboardPageViewModel>().FretboardStrings.Count == 6);
        // The tuning service no longer returns the id, so the removal reached storage and not only
        // the list.
        Assert.Null(await app.Services.GetRequiredService<Services.ITuningService>().GetTuning(seven.Id));
    }
}
