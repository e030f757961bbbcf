using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Tests;

public class PopupTests
{
    [Fact]
    public async Task Intervals_and_a_colour_picked_in_the_highlight_popup_reach_the_fretboard()
    {
        var app = await TestApp.StartAsync();
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;

        fretboard.SelectHighlightedIntervalsCommand.Execute(null);
        await TestApp.Settle();
        var highlights = Assert.IsType<SelectIntervalsHighlightsPopupViewModel>(app.TopPopup.BindingContext);
        Assert.True(highlights.OverrideChordRootNoteColors.Single(x => x.SystemName == "SUS2").IsPro);
        highlights.HighlightIntervalCommand.Execute(highlights.IntervalHighlights.Single(x => x.Interval == IntervalOffset.PerfectFifth));
        highlights.SelectColorCommand.Execute("highlightColor");
        await TestApp.Settle();

        var picker = Assert.IsType<ColorPickerPopupViewModel>(app.TopPopup.BindingContext);
        picker.SelectColorCommand.Execute(Colors.Red);
        picker.AcceptColorCommand.Execute(null);
        await TestApp.Settle();
        Assert.Same(highlights, app.TopPopup.BindingContext);
        await app.GoBackAsync();

        Assert.Null(app.TopPopup);
        Assert.Equal(new[] { IntervalOffset.PerfectFifth }, app.Settings.HighlightedIntervals);
        Assert.Equal(Colors.Red.ToArgbHex(), app.Settings.HighlightedIntervalsColor.ToArgbHex());
        Assert.True(fretboard.IsHighlightedIntervals);
    }
}
