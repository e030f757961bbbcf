/*
 * Exercises the scale menu: marking a favourite, searching by name and by notes, adding, editing
 * and removing a custom scale, and using the scale information page to highlight a chord or switch
 * to a mode. Shared helpers open each page or popup and wait until its view model is no longer
 * busy before it is used. Several helpers wait 300 ms before firing a command. Results are checked
 * on the fretboard page's view model or read back from the scale and favourite services.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.Services;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

public class ScaleTests
{
	[Fact]
	public async Task FavoriteAndSearchesInTheScaleMenuThenTheChoiceGoesToTheFretboard()
	{
		var app = await TestApp.StartAsync();
		var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;
		var selectScale = await OpenSelectScalePage(app, fretboard);

		// Running the add-favourite command before selecting Dorian marks Dorian as a favourite
		// rather than choosing it, as the wait below shows.
		selectScale.AddFavoriteScaleCommand.Execute(null);
		selectScale.SelectScaleCommand.Execute(ScaleItems(selectScale).First(x => x.Name == "Dorian"));
		await app.WaitUntil(() => ScaleItems(selectScale).Any(x => x.Scale.IsFavorite && x.Name == "Dorian"));
		// The favourite service then holds exactly one scale.
		Assert.Single(await app.Services.GetRequiredService<IFavoriteScaleService>().GetAll());

		var find = await OpenFindScalePopup(app, selectScale);
		find.SelectSearchTypeCommand.Execute(find.SearchTypes.Single(x => x.Type == ScaleSearchType.Name));
		// A name that matches nothing closes the popup and leaves the menu in its no-results
		// state.
		find.SearchText = "No such scale";
		find.SearchCommand.Execute(null);
		await app.WaitUntil(() => app.TopPopup == null && selectScale.NoResults);

		// C, Eb and G, and no other note: the minor triad on C.
		find = await OpenFindScalePopup(app, selectScale);
		find.SelectSearchTypeCommand.Execute(find.SearchTypes.Single(x => x.Type == ScaleSearchType.Notes));
		// DSharp is the offset used for E♭.
		foreach (var note in new[] { NoteOffset.C, NoteOffset.DSharp, NoteOffset.G })
			find.SelectNoteOffsetCommand.Execute(find.NoteOffsetsOptions.Single(x => x.Note == note));
		// Turning off extra notes restricts results to scales of exactly these three notes, which
		// is why every result must have three intervals.
		find.CanHaveMoreNotes = false;
		find.SearchCommand.Execute(null);
		await app.WaitUntil(() => app.TopPopup == null && !selectScale.IsBusy && !selectScale.NoResults);
		var found = selectScale.ScalesMenu.SelectMany(x => x).OfType<ScaleWithRootItem>().ToList();
		Assert.All(found, x => Assert.Equal(3, x.Scale.Intervals.Count()));
		// Single requires exactly one minor scale rooted on C among the results.
		var minorOnC = found.Single(x => x.Scale.Name == "Minor" && x.RootNoteName == "C");

		selectScale.SelectScaleWithRootCommand.Execute(minorOnC);
		await app.WaitUntil(() => app.CurrentPage is FretboardPage);
		Assert.Equal("Minor", fretboard.SelectedScaleName);
		Assert.Equal("C", fretboard.SelectedRootNoteName);
	}

	[Fact]
	public async Task CustomScaleIsAddedEditedAndDeleted()
	{
		var app = await TestApp.StartAsync();
		var scales = app.Services.GetRequiredService<IScaleService>();
		var selectScale = await OpenSelectScalePage(app, (FretboardPageViewModel)app.CurrentPage.BindingContext);

		selectScale.AddCustomScaleCommand.Execute(null);
		// Each given interval is toggled on the editor, so a new scale gets exactly "1 b3 4 5", as
		// its serialized intervals show.
		var edit = await EditScale(app, "My scale", "1", "b3", "4", "5");
		Assert.False(edit.IsEditMode);
		var custom = ScaleItems(selectScale).Single(x => x.Scale.IsCustom);
		Assert.Equal("1 b3 4 5", (await scales.GetScale(custom.Scale.Id)).Intervals.Serialize());

		// A free user has one custom scale.
		await Task.Delay(300);
		selectScale.AddCustomScaleCommand.Execute(null);
		await app.WaitUntil(() => app.TopPopup is UpgradePopup);
		// Going back dismisses the upgrade popup and leaves the one custom scale.
		await app.GoBackAsync(null);

		await ChooseFromContextMenu(app, selectScale, custom, "Edit");
		// In edit mode the existing intervals stay selected, so toggling only b7 yields "1 b3 4 5
		// b7".
		edit = await EditScale(app, "My minor scale", "b7");
		Assert.True(edit.IsEditMode);
		// The menu item seen before the edit carries the new name, so the test goes on using it.
		Assert.Equal("My minor scale", custom.Name);
		Assert.Equal("1 b3 4 5 b7", (await scales.GetScale(custom.Scale.Id)).Intervals.Serialize());

		await Task.Delay(300);
		await ChooseFromContextMenu(app, selectScale, custom, "Remove");
		await app.WaitUntil(() => app.TopPopup is ConfirmationPopup);
		((ConfirmationPopupViewModel)app.TopPopup.BindingContext).AcceptCommand.Execute(null);
		await app.WaitUntil(() => !ScaleItems(selectScale).Any(x => x.Scale.IsCustom));
		// After the confirmed removal, the scale service returns null for the old id.
		Assert.Null(await scales.GetScale(custom.Scale.Id));
	}

	[Fact]
	public async Task ScaleInformationHighlightsAChordAndPicksAMode()
	{
		var app = await TestApp.StartAsync();
		var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;
		// The default scale is checked first, so the second degree below is known to be Dorian.
		Assert.Equal("Ionian (Major)", fretboard.SelectedScaleName);

		var info = await OpenInformationPage(app, fretboard);
		var second = info.ScaleDegreesInfo.ElementAt(1);
		Assert.Equal("Dorian", second.Mode.Name);
		var chord = second.Chords.First(x => x.Scale.Name == "Minor");
		info.HighlightChordCommand.Execute(chord);
		await app.WaitUntil(() => app.CurrentPage is FretboardPage);
		// The highlighted chord's name is the degree's note name followed by the chord scale's
		// name.
		Assert.Equal($"{second.NoteName} Minor", fretboard.HighlightedChordName);

		info = await OpenInformationPage(app, fretboard);
		Assert.True(info.IsChordHighlighted);
		// Selecting the degree's mode switches the fretboard to Dorian and clears the chord
		// highlight.
		info.SelectScaleCommand.Execute(info.ScaleDegreesInfo.ElementAt(1));
		await app.WaitUntil(() => app.CurrentPage is FretboardPage);
		Assert.Equal("Dorian", fretboard.SelectedScaleName);
		Assert.Null(fretboard.HighlightedChordName);
	}

	static async Task<SelectScalePageViewModel> OpenSelectScalePage(TestApp app, FretboardPageViewModel fretboard)
	{
		fretboard.SelectScaleCommand.Execute(null);
		// The property pattern waits for both the right page and a view model that has finished
		// loading.
		await app.WaitUntil(() => app.CurrentPage is SelectScalePage { BindingContext: SelectScalePageViewModel { IsBusy: false } });
		return (SelectScalePageViewModel)app.CurrentPage.BindingContext;
	}

	static async Task<FindScalePopupViewModel> OpenFindScalePopup(TestApp app, SelectScalePageViewModel selectScale)
	{
		await Task.Delay(300);
		selectScale.SearchCommand.Execute(null);
		await app.WaitUntil(() => app.TopPopup is FindScalePopup);
		return (FindScalePopupViewModel)app.TopPopup.BindingContext;
	}

	internal static async Task<InformationPageViewModel> OpenInformationPage(TestApp app, FretboardPageViewModel fretboard)
	{
		await Task.Delay(300);
		fretboard.OpenInformationPageCommand.Execute(null);
		// This helper is internal because PopupTests also opens the information page through it.
		await app.WaitUntil(() => app.CurrentPage is InformationPage { BindingContext: InformationPageViewModel { IsBusy: false } });
		return (InformationPageViewModel)app.CurrentPage.BindingContext;
	}

	/// <summary>
	/// Names the scale, toggles the given intervals and accepts; the page goes back to the menu.
	/// </summary>
	static async Task<AddOrEditScalePageViewModel> EditScale(TestApp app, string name, params string[] intervals)
	{
		await app.WaitUntil(() => app.CurrentPage is AddOrEditScalePage { BindingContext: AddOrEditScalePageViewModel { IsBusy: false } });
		var edit = (AddOrEditScalePageViewModel)app.CurrentPage.BindingContext;
		edit.Name = name;
		foreach (var interval in intervals)
			edit.SelectIntervalCommand.Execute(edit.IntervalsOptions.SelectMany(x => x).Single(x => x.Interval.Serialize() == interval));
		edit.AcceptCommand.Execute(null);
		// The returned view model stays usable after the page has gone back, so callers can read
		// IsEditMode.
		await app.WaitUntil(() => app.CurrentPage is SelectScalePage);
		return edit;
	}

	static async Task ChooseFromContextMenu(TestApp app, SelectScalePageViewModel selectScale, ScaleItem item, string action)
	{
		selectScale.OpenContextMenuCommand.Execute(item);
		await app.WaitUntil(() => app.TopPopup is ActionListPopup);
		var actions = (ActionListPopupViewModel)app.TopPopup.BindingContext;
		// Single fails the test if the menu offers no matching action or more than one.
		actions.SelectActionCommand.Execute(actions.Actions.Single(x => (string)x.Action == action));
	}

	/// <summary>
	/// The menu is a list of groups; flattening it and keeping ScaleItem entries gives the scales
	/// that the tests look up by name.
	/// </summary>
	static IEnumerable<ScaleItem> ScaleItems(SelectScalePageViewModel selectScale) =>
		selectScale.ScalesMenu.SelectMany(x => x).OfType<ScaleItem>();
}
