using GuitarFretboard.Pages;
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
            await app.WaitUntil(() => app.CurrentPage is SelectScalePalettePage && select.CustomPalettes.SingleOrDefault()?.UnisonColor.ToArgbHex() == color.ToArgbHex());
        }
        bool Shown(Color color) => app.CurrentPage is FretboardPage && app.ViewModel<FretboardPageViewModel>().Markers.Any(x => x.IsVisible && x.Color.ToArgbHex() == color.ToArgbHex());

        await Open();
        select.AddScalePaletteCommand.Execute(null);
        await Colour(Colors.Red);
        select.SelectScalePaletteCommand.Execute(select.CustomPalettes.Single());
        await app.WaitUntil(() => Shown(Colors.Red));

        await Open();
        select.OpenContextMenuCommand.Execute(select.CustomPalettes.Single());
        await Answer("Edit");
        await Colour(Colors.Blue);
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => Shown(Colors.Blue));

        // Removing the selected palette selects the first system palette and hands it to the fretboard.
        await Open();
        select.OpenContextMenuCommand.Execute(select.CustomPalettes.Single());
        await Answer("Remove");
        await app.WaitUntil(() => !select.AnyCustomPalettes);
        Assert.Equal(select.Palettes.First().Id, app.Settings.SelectedScalePaletteId);
        select.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && !Shown(Colors.Blue) && Shown(select.Palettes.First().UnisonColor));
    }
}
