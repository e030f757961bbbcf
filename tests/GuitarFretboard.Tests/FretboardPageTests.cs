using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.Services;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;
using Android.Views;
using SkiaSharp;

namespace GuitarFretboard.Tests;

/// <summary>The fretboard page: taps, key, favourites, menu, snapshot.</summary>
public class FretboardPageTests
{
    [Fact]
    public async Task A_tap_through_the_fretboard_control_plays_the_note_and_toggles_its_interval()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        // Lays out the Fretboard so that taps given in its coordinates reach a note.
        var fretboard = app.LayOutFretboard();

        // Editing starts locked: a tap plays the note and changes nothing.
        await Tap(fretboard, x: 123, y: 270);
        // The point (123, 270) is the first fret of the low E string, so the played sample is F in
        // octave 2.
        await app.WaitUntil(() => app.Sounds.Contains("GuitarNote_F2.mp3"));
        // The scale name is unchanged, so the locked tap edited nothing.
        Assert.Equal("Ionian (Major)", vm.SelectedScaleName);

        // Unlocked, F on the low E string's first fret (not in E major) adds its interval.
        vm.LockEditingCommand.Execute(null);
        // The lock command toggles, so this second run unlocks editing, as the later check of
        // IsEditingLocked shows.
        await Tap(fretboard, x: 123, y: 270);
        await app.WaitUntil(() => app.Sounds.Count(x => x == "GuitarNote_F2.mp3") == 2);
        // With F added, the notes no longer match the selected scale, and the name falls back to
        // "Select scale".
        await app.WaitUntil(() => vm.SelectedScaleName == "Select scale");
        // String index 5 is the low E, so the new marker sits on its first fret.
        Assert.Contains(vm.Markers, x => x.String == 5 && x.Fret == 1 && x.IsVisible);
        Assert.False(app.Settings.IsEditingLocked);
    }

    [Fact]
    public async Task Ghost_notes_show_the_notes_outside_the_scale()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        // Counted before ghost notes are turned on, to compare against afterwards.
        var visible = vm.Markers.Count(x => x.IsVisible);

        vm.ShowGhostNotesCommand.Execute(null);

        Assert.True(app.Settings.IsGhostNotesVisible);
        Assert.True(vm.Markers.Count(x => x.IsVisible) > visible);
    }

    [Fact]
    public async Task Changing_the_key_moves_the_root()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();

        var popup = await app.RunUntilPopup<SelectNotePopup>(vm.SelectKeyCommand);
        var notes = (SelectNotePopupViewModel)popup.BindingContext;
        // Enharmonic 0 picks the plain G and not another spelling of the same pitch.
        notes.SelectNoteCommand.Execute(notes.Notes.First(x => x.NoteWithEnharmonic.Note == PureNote.G && x.NoteWithEnharmonic.Enharmonic == 0));
        await app.WaitUntil(() => app.TopPopup is null);
        await TestApp.Settle();

        Assert.Equal(NoteOffset.G, app.Settings.Key.ToOffset());
        Assert.Equal("G", vm.SelectedRootNoteName);
    }

    [Fact]
    public async Task Next_scale_goes_through_the_favourite_scales()
    {
        var app = await TestApp.StartAsync();
        var scales = app.Services.GetRequiredService<IScaleService>();
        var favorites = app.Services.GetRequiredService<IFavoriteScaleService>();
        // The favourites are written straight through the service with Order 0 and 1, which sets
        // the order Next scale follows.
        await favorites.Add(new FavoriteScale { ScaleId = (await scales.GetScaleBySystemName("DORIAN")).Id, Order = 0 });
        await favorites.Add(new FavoriteScale { ScaleId = (await scales.GetScaleBySystemName("BLUES")).Id, Order = 1 });
        // The parameter makes the page reload its favourites, since they were changed behind its
        // back.
        await app.GoBackAsync(new NavigationParameters { { "refreshFavoriteScales", true } });
        var vm = app.ViewModel<FretboardPageViewModel>();

        vm.NextScaleCommand.Execute(null);
        await app.WaitUntil(() => vm.SelectedScaleName == "Dorian");
        // Settling lets the first scale change finish before the second is asked for.
        await TestApp.Settle();
        vm.NextScaleCommand.Execute(null);
        await app.WaitUntil(() => vm.SelectedScaleName == "Blues");
    }

    [Fact]
    public async Task A_swipe_on_the_fretboard_plays_the_selected_pattern_from_its_lowest_note_or_switches_the_pattern()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        vm.OpenPatternMenuCommand.Execute(null);
        await app.WaitUntil(() => vm.PatternMenuItems.OfType<PatternItem>().Any());
        // Swipe playing needs a selected pattern; the first in the menu is used.
        vm.SelectPatternCommand.Execute(vm.PatternMenuItems.OfType<PatternItem>().First());
        await app.WaitUntil(() => vm.IsPatternSelected);
        app.Settings.IsPlayBySwipeEnabled = true;
        // At 6000 beats a minute each note follows the last by 60 / 6000 = 0.01 seconds, which
        // keeps the wait short.
        app.Settings.SwipePlayNotesSequentiallyBpm = 6000;
        var scrollView = ((IVisualTreeElement)app.CurrentPage).GetVisualTreeDescendants().OfType<Controls.ZoomableScrollView>().Single();
        ((IView)scrollView).Arrange(new Rect(0, 0, 1000, 320));
        scrollView.BottomPaddingToIgnoreSwipeStartedOn = 40;
        var played = app.Sounds.Count;

        // The touch starting at y 600 plays nothing while the one at y 500 below plays, so 600
        // falls in the bottom band the padding excludes.
        await Touch(scrollView, MotionEventActions.Down, (0, 100, 600));
        await Touch(scrollView, MotionEventActions.Up, (0, 100, 200));
        Assert.Equal(played, app.Sounds.Count);

        await Touch(scrollView, MotionEventActions.Down, (0, 100, 500));
        await Touch(scrollView, MotionEventActions.Up, (0, 100, 200));
        // The selected pattern has 17 notes, and each is played once.
        await app.WaitUntil(() => app.Sounds.Count == played + 17);
        var sounds = app.Sounds.Skip(played).ToList();
        // Sorting by pitch leaves the list unchanged, so the notes were played from the lowest
        // upward.
        Assert.Equal(sounds.OrderBy(Pitch), sounds);

        // With play by swipe off, a swipe switches the pattern; here there is no other, and the app says so.
        app.Settings.IsPlayBySwipeEnabled = false;
        await Touch(scrollView, MotionEventActions.Down, (0, 100, 500));
        await Touch(scrollView, MotionEventActions.Up, (0, 100, 200));
        await app.WaitUntil(() => app.TopPopup is MessagePopup);
        Assert.StartsWith("There is only one pattern", ((MessagePopupViewModel)app.TopPopup.BindingContext).Message);
        // The switch attempt played no sound.
        Assert.Equal(played + 17, app.Sounds.Count);
    }

    [Fact]
    public async Task A_pinch_on_the_fretboard_zooms_it_and_reset_zoom_in_the_settings_brings_it_back()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        var scrollView = ((IVisualTreeElement)app.CurrentPage).GetVisualTreeDescendants().OfType<Controls.ZoomableScrollView>().Single();
        var width = app.LayOutFretboard().Width;

        await Touch(scrollView, MotionEventActions.Down, (0, 400, 300));
        // Two fingers 100 px apart at the start of the pinch.
        await Touch(scrollView, MotionEventActions.PointerDown, (0, 400, 300), (1, 500, 300));
        // Spreading them to 140 px apart gives a scale of 140 / 100 = 1.4.
        await Touch(scrollView, MotionEventActions.Move, (0, 380, 300), (1, 520, 300));
        await Touch(scrollView, MotionEventActions.PointerUp, (0, 380, 300), (1, 520, 300));
        await Touch(scrollView, MotionEventActions.Up, (0, 380, 300));
        // The laid-out width grows by that 1.4 factor, within half a unit.
        Assert.Equal(width * 1.4, app.LayOutFretboard().Width, 0.5);

        vm.MenuItemSelectedCommand.Execute(vm.MenuItems.Single(x => x.Action == MenuAction.Settings));
        await app.WaitUntil(() => app.CurrentPage is SettingsPage);
        // Resetting the zoom returns to the fretboard page at its first width.
        app.ViewModel<SettingsPageViewModel>().ResetZoomCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is FretboardPage);
        await TestApp.Settle();
        Assert.Equal(width, app.LayOutFretboard().Width, 0.5);
    }

    /// <summary>Fingers (id, x, y in pixels) touching the scroll view that holds the fretboard.</summary>
    private static async Task Touch(Controls.ZoomableScrollView scrollView, MotionEventActions action, params (int, float, float)[] pointers)
    {
        ((IPlatformViewHandler)scrollView.Handler).PlatformView.DispatchTouchEvent(new MotionEvent(action, pointers));
        // Settles after each event so a gesture's steps are handled in order.
        await TestApp.Settle();
    }

    /// <summary>
    /// Turns a sample name into a sortable pitch: octave times 12 plus the note's place from C. For
    /// example, "GuitarNote_FSharp2.mp3" gives "FSharp2", so 2 × 12 + 6 = 30.
    /// </summary>
    private static int Pitch(string sample)
    {
        // Only the last character is read as the octave, so the names here are taken to carry
        // one-digit octaves.
        var note = sample.Split('_')[1].Replace(".mp3", "");
        return int.Parse(note[^1..]) * 12 + Array.IndexOf(new[] { "C", "CSharp", "D", "DSharp", "E", "F", "FSharp", "G", "GSharp", "A", "ASharp", "B" }, note[..^1]);
    }

    [Theory]
    [InlineData(MenuAction.Settings, typeof(SettingsPage))]
    [InlineData(MenuAction.Tuning, typeof(SelectTuningPage))]
    [InlineData(MenuAction.ScalePalette, typeof(SelectScalePalettePage))]
    [InlineData(MenuAction.FretboardStyle, typeof(SelectFretboardPalettePage))]
    [InlineData(MenuAction.Trainer, typeof(SelectTrainerGamePage))]
    internal async Task Each_menu_item_opens_its_page(MenuAction action, Type page)
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();

        // Each menu item is found by its action, and the page it opens is checked by its exact
        // type.
        vm.MenuItemSelectedCommand.Execute(vm.MenuItems.Single(x => x.Action == action));

        await app.WaitUntil(() => app.CurrentPage.GetType() == page);
    }

    [Fact]
    public async Task A_snapshot_with_a_title_is_saved_to_the_gallery_as_a_png_of_the_fretboard()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        var pictures = Path.Combine(Stubs.Device.ExternalStorageDirectory, "Pictures");
        app.LayOutFretboard();

        var popup = await app.RunUntilPopup<SnapshotPopup>(vm.SnapshotCommand);
        // A long number typed into FROM is cut to four digits, not parsed whole.
        var fromEntry = ((IVisualTreeElement)popup).GetVisualTreeDescendants().OfType<Entry>().Single(x => x.Text == app.Settings.SnapshotFromFret.ToString());
        var fromFret = fromEntry.Text;
        fromEntry.Text = "12345678901234";
        // The entry keeps only the first four characters typed.
        Assert.Equal("1234", fromEntry.Text);
        // The old value is restored so the snapshot is saved with the usual range.
        fromEntry.Text = fromFret;
        ((SnapshotPopupViewModel)popup.BindingContext).SaveCommand.Execute(null);
        // Waits for exactly one PNG, so a second file would fail the wait.
        await app.WaitUntil(() => Directory.Exists(pictures) && Directory.GetFiles(pictures, "*.png").Length == 1);
        await TestApp.Settle();

        using var image = SKBitmap.Decode(Directory.GetFiles(pictures, "*.png").Single());
        // The decoded image must be wider than 1000 and taller than 100 pixels.
        Assert.True(image.Width > 1000 && image.Height > 100);
    }

    private static async Task Tap(Fretboard fretboard, float x, float y)
    {
        // The tap point is given in device-independent units and multiplied by the display density
        // to get the pixels the Android event expects.
        var density = (float)Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Density;
        fretboard.PlatformView.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Down, x * density, y * density));
        // Down then Up at the same point make a single tap.
        fretboard.PlatformView.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Up, x * density, y * density));
        await TestApp.Settle();
    }
}
