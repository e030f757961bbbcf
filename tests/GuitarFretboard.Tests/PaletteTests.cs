/*
 * Walks scale palettes and fretboard palettes through the select page, the add-or-edit page and
 * the action-list context menu, and checks that each change reaches the fretboard page. Colours
 * are compared as ARGB hex strings. A removed selected palette falls back to the first system
 * palette. In the fretboard tests, Pro is switched on to save custom palettes, and a free user
 * gets the upgrade popup instead. Each step waits on a page or popup condition before driving the
 * next command.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.Services;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

public class PaletteTests
{
    [Fact]
    public async Task A_scale_palette_with_my_colour_is_added_chosen_shown_edited_and_deleted()
    {
        var app = await TestApp.StartAsync();
        SelectScalePalettePageViewModel select = null;
        // Open reassigns the captured select, so the waits in Colour and the later commands always
        // read the view model of the page opened last.
        async Task Open() { await app.NavigateAsync("SelectScalePalettePage"); select = app.ViewModel<SelectScalePalettePageViewModel>(); await app.WaitUntil(() => !select.IsBusy); }
        async Task Answer(string action)
        {
            await app.WaitUntil(() => app.TopPopup?.BindingContext is ActionListPopupViewModel);
            var list = app.ViewModel<ActionListPopupViewModel>();
            list.SelectActionCommand.Execute(list.Actions.First(x => (string)x.Action == action));
        }
        async Task Colour(Color color)
        {
            await app.WaitUntil(() => app.CurrentPage is AddOrEditScalePalettePage);
            var edit = app.ViewModel<AddOrEditScalePalettePageViewModel>();
            edit.SelectColorCommand.Execute(color);
            edit.AcceptCommand.Execute(null);
            // SingleOrDefault keeps the wait going while no custom palette exists yet; the wait
            // ends only back on the select page with the palette's unison colour equal to the
            // chosen one.
            await app.WaitUntil(() => app.CurrentPage is SelectScalePalettePage && select.CustomPalettes.SingleOrDefault()?.UnisonColor.ToArgbHex() == color.ToArgbHex());
        }
        // A palette counts as shown when any visible fretboard marker carries its colour.
        bool Shown(Color color) => app.CurrentPage is FretboardPage && app.ViewModel<FretboardPageViewModel>().Markers.Any(x => x.IsVisible && x.Color.ToArgbHex() == color.ToArgbHex());

        await Open();
        select.AddScalePaletteCommand.Execute(null);
        await Colour(Colors.Red);
        // Choosing the new custom palette returns to the fretboard, which must then show red
        // markers.
        select.SelectScalePaletteCommand.Execute(select.CustomPalettes.Single());
        await app.WaitUntil(() => Shown(Colors.Red));

        await Open();
        select.OpenContextMenuCommand.Execute(select.CustomPalettes.Single());
        await Answer("Edit");
        await Colour(Colors.Blue);
        // The edit is only handed to the fretboard on close; the wait then looks for blue markers.
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => Shown(Colors.Blue));

        // Removing the selected palette selects the first system palette and hands it to the fretboard.
        await Open();
        select.OpenContextMenuCommand.Execute(select.CustomPalettes.Single());
        await Answer("Remove");
        await app.WaitUntil(() => !select.AnyCustomPalettes);
        // The setting is checked right after removal, before closing, so the fallback is already
        // stored while the select page is still open.
        Assert.Equal(select.Palettes.First().Id, app.Settings.SelectedScalePaletteId);
        select.CloseCommand.Execute(null);
        // Both conditions are required: the removed blue palette is gone and the first system
        // palette's unison colour is on the markers.
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && !Shown(Colors.Blue) && Shown(select.Palettes.First().UnisonColor));
    }

    /// <summary>Opens the fretboard style page from the fretboard page's menu and waits for its palettes.</summary>
    private static async Task<SelectFretboardPalettePageViewModel> OpenFretboardStyle(TestApp app)
    {
        var fretboard = app.ViewModel<FretboardPageViewModel>();
        await TestApp.Settle(); // a person's taps on the menu are more than its 250 ms lock apart
        // The settle before this keeps the menu tap apart from any earlier one, as the comment
        // above says.
        fretboard.MenuItemSelectedCommand.Execute(fretboard.MenuItems.Single(x => x.Action == MenuAction.FretboardStyle));
        await app.WaitUntil(() => app.CurrentPage is SelectFretboardPalettePage && !app.ViewModel<SelectFretboardPalettePageViewModel>().IsBusy);
        return app.ViewModel<SelectFretboardPalettePageViewModel>();
    }

    /// <summary>On the palette editor, sets the fretboard colour and accepts.</summary>
    private static async Task SetFretboardColour(TestApp app, Color color)
    {
        await app.WaitUntil(() => app.CurrentPage is AddOrEditFretboardPalettePage);
        var edit = app.ViewModel<AddOrEditFretboardPalettePageViewModel>();
        // The fretboard colour is set through the picker in order: open it on the FretboardColor
        // setting, select, close the picker, then accept the palette.
        edit.OpenColorPickerCommand.Execute(edit.ColorSettings.Single(x => x.SystemName == "FretboardColor"));
        edit.SelectColorCommand.Execute(color);
        edit.CloseColorPickerCommand.Execute(null);
        edit.AcceptCommand.Execute(null);
    }

    [Fact]
    public async Task A_fretboard_palette_and_an_inlays_type_chosen_show_on_the_fretboard()
    {
        var app = await TestApp.StartAsync();
        // Pro is set first so the style page allows choosing palettes past the free ones.
        app.Settings.IsPro = true;
        var fretboard = app.ViewModel<FretboardPageViewModel>();

        var select = await OpenFretboardStyle(app);
        var chosen = select.Palettes.Last().FretboardPalette;
        // The last palette must differ from the current one, or the wait below could pass without
        // any change.
        Assert.NotEqual(chosen.Id, fretboard.FretboardPalette.Id);
        select.SelectFretboardPaletteCommand.Execute(select.Palettes.Last());
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && fretboard.FretboardPalette.Id == chosen.Id);

        select = await OpenFretboardStyle(app);
        // Closing the page, not the inlay choice itself, is what brings the fretboard back for the
        // check.
        select.SelectInlaysTypeCommand.Execute(select.InlaysTypes.First(x => x.InlaysType == InlaysType.Trapezium));
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && fretboard.InlaysType == InlaysType.Trapezium);
    }

    [Fact]
    public async Task A_custom_fretboard_palette_with_my_colour_is_added_chosen_edited_and_deleted_in_Pro()
    {
        var app = await TestApp.StartAsync();
        app.Settings.IsPro = true;
        var fretboard = app.ViewModel<FretboardPageViewModel>();
        // Unlike the scale test, being shown here means the fretboard palette's own FretboardColor
        // equals the colour.
        bool Shown(Color color) => app.CurrentPage is FretboardPage && fretboard.FretboardPalette.FretboardColor.ToArgbHex() == color.ToArgbHex();

        var select = await OpenFretboardStyle(app);
        select.AddFretboardPaletteCommand.Execute(null);
        await SetFretboardColour(app, Colors.Red);
        // The wait also holds until exactly one custom palette exists with the red fretboard
        // colour.
        await app.WaitUntil(() => app.CurrentPage is SelectFretboardPalettePage && select.CustomPalettes.SingleOrDefault()?.FretboardPalette.FretboardColor.ToArgbHex() == Colors.Red.ToArgbHex());
        select.SelectFretboardPaletteCommand.Execute(select.CustomPalettes.Single());
        await app.WaitUntil(() => Shown(Colors.Red));

        // Editing the selected palette hands the edited copy to the fretboard on close.
        select = await OpenFretboardStyle(app);
        select.OpenContextMenuCommand.Execute(select.CustomPalettes.Single());
        await Answer(app, "Edit");
        await SetFretboardColour(app, Colors.Blue);
        await app.WaitUntil(() => app.CurrentPage is SelectFretboardPalettePage && select.CustomPalettes.Single().FretboardPalette.FretboardColor.ToArgbHex() == Colors.Blue.ToArgbHex());
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => Shown(Colors.Blue));

        // Removing the selected palette falls back to the first system palette.
        select = await OpenFretboardStyle(app);
        select.OpenContextMenuCommand.Execute(select.CustomPalettes.Single());
        await Answer(app, "Remove");
        await app.WaitUntil(() => !select.AnyCustomPalettes);
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && fretboard.FretboardPalette.Id == select.Palettes.First().FretboardPalette.Id);
        // The stored palettes, read from the service, hold only system ones after the removal.
        Assert.DoesNotContain(await app.Services.GetRequiredService<IFretboardPaletteService>().GetFretboardPalettes(), x => !x.IsSystem);
    }

    [Fact]
    public async Task A_free_user_gets_the_upgrade_popup_instead_of_saving_a_custom_fretboard_palette()
    {
        var app = await TestApp.StartAsync();
        var select = await OpenFretboardStyle(app);

        // Adding a palette as a free user first raises a message popup; accepting it still opens
        // the editor.
        var warning = await app.RunUntilPopup<MessagePopup>(select.AddFretboardPaletteCommand);
        ((MessagePopupViewModel)warning.BindingContext).AcceptCommand.Execute(null);
        await SetFretboardColour(app, Colors.Red);

        // Accepting the editor brings up the upgrade popup, and the next line checks that no
        // custom palette was stored.
        await app.WaitUntil(() => app.TopPopup is UpgradePopup);
        Assert.DoesNotContain(await app.Services.GetRequiredService<IFretboardPaletteService>().GetFretboardPalettes(), x => !x.IsSystem);
    }

    /// <summary>
    /// Waits for the action-list popup, then picks the first action whose string equals the given
    /// one.
    /// </summary>
    private static async Task Answer(TestApp app, string action)
    {
        await app.WaitUntil(() => app.TopPopup?.BindingContext is ActionListPopupViewModel);
        var list = app.ViewModel<ActionListPopupViewModel>();
        list.SelectActionCommand.Execute(list.Actions.First(x => (string)x.Action == action));
    }
}
