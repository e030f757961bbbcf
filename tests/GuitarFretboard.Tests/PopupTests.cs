/*
 * Checks popups on the Android activity: each one adds a view on top of the decor view, a touch on
 * its content keeps it, and a touch elsewhere removes it. Other tests drive choices through popups
 * (highlighted intervals with a colour, a chord badge's shape and colour, note spelling) and check
 * that the result reaches the fretboard page's markers or settings.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Tests;

public class PopupTests
{
    [Fact]
    public async Task A_popup_shows_over_the_activity_and_a_touch_outside_its_content_closes_it()
    {
        var app = await TestApp.StartAsync();
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;

        // Each of these three commands opens a popup, and the same touch checks run on each.
        foreach (var command in new[] { fretboard.SelectHighlightedIntervalsCommand, fretboard.OpenEnharmonicsSettingsCommand, fretboard.MetronomeCommand })
        {
            command.Execute(null);
            await app.WaitUntil(() => app.TopPopup != null);
            // The popup is the decor view's last child, and its first child is the content that
            // the touches aim at.
            var popupView = (Android.Views.ViewGroup)app.DecorView.GetChildAt(app.DecorView.ChildCount - 1);
            var content = popupView.GetChildAt(0);

            // A touch at the centre of the content must leave the popup open.
            TouchPopup(app, content.GetX() + content.Width / 2f, content.GetY() + content.Height / 2f);
            await TestApp.Settle();
            Assert.NotNull(app.TopPopup);

            // A touch at (5, 5) pixels is treated as outside the content; the popup must close and
            // its view must leave the decor view, which then holds only its first child again.
            TouchPopup(app, 5, 5);
            await TestApp.Settle();
            Assert.Null(app.TopPopup);
            Assert.Equal(1, app.DecorView.ChildCount);
        }
    }

    /// <summary>A finger down and up at (x, y) pixels of the screen, on the popup on top.</summary>
    internal static void TouchPopup(TestApp app, float x, float y)
    {
        // Both events go to the decor view's last child, that is, to the popup on top, with a Down
        // followed by an Up at the same point.
        var popupView = app.DecorView.GetChildAt(app.DecorView.ChildCount - 1);
        popupView.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Down, x, y));
        popupView.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Up, x, y));
    }

    [Fact]
    public async Task Intervals_and_a_colour_picked_in_the_highlight_popup_reach_the_fretboard()
    {
        var app = await TestApp.StartAsync();
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;

        fretboard.SelectHighlightedIntervalsCommand.Execute(null);
        await TestApp.Settle();
        var highlights = Assert.IsType<SelectIntervalsHighlightsPopupViewModel>(app.TopPopup.BindingContext);
        // The SUS2 chord-root colour override is flagged Pro in the highlight popup.
        Assert.True(highlights.OverrideChordRootNoteColors.Single(x => x.SystemName == "SUS2").IsPro);
        highlights.HighlightIntervalCommand.Execute(highlights.IntervalHighlights.Single(x => x.Interval == IntervalOffset.PerfectFifth));
        // The string key chooses which colour the picker edits; here it is the highlight colour.
        highlights.SelectColorCommand.Execute("highlightColor");
        await TestApp.Settle();

        var picker = Assert.IsType<ColorPickerPopupViewModel>(app.TopPopup.BindingContext);
        picker.SelectColorCommand.Execute(Colors.Red);
        picker.AcceptColorCommand.Execute(null);
        await TestApp.Settle();
        // Accepting the picker returns to the same highlight popup instance rather than closing
        // all popups.
        Assert.Same(highlights, app.TopPopup.BindingContext);
        // Going back closes the highlight popup; the intervals and the colour are then in the
        // settings and the fretboard is in highlighted-intervals mode.
        await app.GoBackAsync();

        Assert.Null(app.TopPopup);
        Assert.Equal(new[] { IntervalOffset.PerfectFifth }, app.Settings.HighlightedIntervals);
        Assert.Equal(Colors.Red.ToArgbHex(), app.Settings.HighlightedIntervalsColor.ToArgbHex());
        Assert.True(fretboard.IsHighlightedIntervals);
    }

    [Fact]
    public async Task A_badge_shape_and_colour_set_from_the_scale_information_reach_the_highlighted_chord()
    {
        var app = await TestApp.StartAsync();
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;
        var info = await ScaleTests.OpenInformationPage(app, fretboard);
        // This highlights the minor chord on the scale's second degree; the information page is
        // then reopened to reach its settings command.
        info.HighlightChordCommand.Execute(info.ScaleDegreesInfo.ElementAt(1).Chords.First(x => x.Scale.Name == "Minor"));
        await app.WaitUntil(() => app.CurrentPage is FretboardPage && fretboard.HighlightedChordName != null);
        info = await ScaleTests.OpenInformationPage(app, fretboard);

        var settings = (ScaleChordHighlightSettingsPopupViewModel)(await app.RunUntilPopup<ScaleChordHighlightSettingsPopup>(info.SettingsCommand)).BindingContext;
        settings.ChangeBadgeShapeCommand.Execute(MarkerBadgeBackgroundType.Square);
        var picker = (ColorPickerPopupViewModel)(await app.RunUntilPopup<ColorPickerPopup>(settings.ChangeCustomChordHighlightBadgeBackgroundColorCommand)).BindingContext;
        picker.SelectColorCommand.Execute(Colors.Red);
        picker.AcceptColorCommand.Execute(null);
        await app.WaitUntil(() => app.TopPopup is ScaleChordHighlightSettingsPopup);
        // A system back press closes the settings popup and leaves the information page in place.
        app.Activity.OnBackPressedDispatcher.OnBackPressed();
        await app.WaitUntil(() => app.TopPopup == null);
        Assert.IsType<InformationPage>(app.CurrentPage);
        info.CloseCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage);
        await TestApp.Settle();

        // Only visible markers that show a badge are checked, and at least one must exist, so the
        // assertions cannot pass on an empty list.
        var badges = fretboard.Markers.Where(x => x.IsVisible && x.IsBadgeVisible).ToList();
        Assert.NotEmpty(badges);
        Assert.All(badges, x => Assert.Equal(MarkerBadgeBackgroundType.Square, x.BadgeBackground));
        Assert.All(badges, x => Assert.Equal(Colors.Red.ToArgbHex(), x.BadgeBackgroundColor.ToArgbHex()));
    }

    [Fact]
    public async Task Turning_off_correct_note_spelling_names_the_fourth_of_F_major_A_sharp()
    {
        var app = await TestApp.StartAsync();
        var fretboard = (FretboardPageViewModel)app.CurrentPage.BindingContext;
        var notes = (SelectNotePopupViewModel)(await app.RunUntilPopup<SelectNotePopup>(fretboard.SelectKeyCommand)).BindingContext;
        // Enharmonic 0 picks plain F as the key.
        notes.SelectNoteCommand.Execute(notes.Notes.First(x => x.NoteWithEnharmonic.Note == PureNote.F && x.NoteWithEnharmonic.Enharmonic == 0));
        await app.WaitUntil(() => app.TopPopup is null && fretboard.SelectedRootNoteName == "F");
        await TestApp.Settle();
        // With correct spelling on, the fourth of F major is shown as B♭.
        Assert.Contains(fretboard.Markers, x => x.IsVisible && x.Text == "B♭");

        var enharmonics = (EnharmonicsSettingsPopupViewModel)(await app.RunUntilPopup<EnharmonicsSettingsPopup>(fretboard.OpenEnharmonicsSettingsCommand)).BindingContext;
        // Turning the option off and going back makes the same marker read A♯, and no marker reads
        // B♭.
        enharmonics.IsCorrectNotesEnharmonics = false;
        await app.GoBackAsync();

        Assert.Contains(fretboard.Markers, x => x.IsVisible && x.Text == "A♯");
        Assert.DoesNotContain(fretboard.Markers, x => x.IsVisible && x.Text == "B♭");
    }
}
