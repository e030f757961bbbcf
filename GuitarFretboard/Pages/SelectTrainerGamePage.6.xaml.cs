/*
 * Builds a menu page with four tappable labels, each opening a different trainer-game screen
 * through the shared main page. Every tap handler follows the same sequence: disable its own
 * label, wait the minimum animation delay, set the trainer-game flag on three training pages held
 * by the main page at fixed indices, navigate by page index, then re-enable the label. A
 * size-change handler restyles all four labels with rounded backgrounds sized from their current
 * heights.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic; // Добавлено для IReadOnlyList
using System.Threading.Tasks;

namespace GuitarFretboard.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTrainerGamePage : BasePage
    {
        public SelectTrainerGamePage()
        {
            // InitializeComponent must run first because it creates the four labels that the code
            // below styles and attaches gestures to.
            this.InitializeComponent();

            // The corner radius is half the label height, so the ends become full semicircles: a
            // label 40 units high gets radius 20. The brushes are rebuilt on each size change
            // because label heights are only final after layout.
            sizeChangedListener = (s, e) =>
            {
                selectExactFretTrainerGameLabel.Background = BrushHelper.GetTransparentRoundRectBrush(selectExactFretTrainerGameLabel.Height / 2);
                selectFretSliderTrainerGameLabel.Background = BrushHelper.GetTransparentRoundRectBrush(selectFretSliderTrainerGameLabel.Height / 2);
                selectFretlandListSliderTrainerGameLabel.Background = BrushHelper.GetTransparentRoundRectBrush(selectFretlandListSliderTrainerGameLabel.Height / 2);
                selectFullNoteListSliderTrainerGameLabel.Background = BrushHelper.GetTransparentRoundRectBrush(selectFullNoteListSliderTrainerGameLabel.Height / 2);
            };
            // The handler is attached to the page rather than to each label, so it runs whenever
            // the page is resized and updates all four labels together.
            this.SizeChanged += sizeChangedListener;

            // Exact-fret game. The label is disabled for the whole delay and navigation, so
            // repeated taps cannot start a second navigation while the first is still awaited.
            selectExactFretTrainerGameLabel.GestureRecognizers.Add(new TapGestureRecognizer(async (o, e) =>
            {
                selectExactFretTrainerGameLabel.IsEnabled = false;
                // The pause lets the tap animation play before the menu is replaced.
                await Task.Delay(Constants.MIN_ANIMATION_DURATION);
                // With no main page instance the tap does nothing further, and the label keeps the
                // disabled state set above.
                if (MainPage.Singleton != null)
                {
                    // These three lists hold the screens that receive the flag. Each is read from
                    // the main page at tap time, not cached when the page is built.
                    IReadOnlyList<ScreenBase> guitarFrets = MainPage.Singleton.guitarFrets;
                    IReadOnlyList<ScreenBase> fretboardListTraining = MainPage.Singleton.fretboardListTraining;
                    IReadOnlyList<ScreenBase> fullNoteListTraining = MainPage.Singleton.fullNoteListTraining;

                    // Each lookup checks the index against Count and matches the entry's type, so
                    // a shorter list or a different screen at that slot is skipped instead of
                    // throwing.
                    if (Constants.GUITAR_FRET_PAGE_INDEX < guitarFrets.Count &&
                        guitarFrets[Constants.GUITAR_FRET_PAGE_INDEX] is GuitarFretPage page)
                    {
                        // The same flag is set on all three training pages before navigating,
                        // whichever game is chosen.
                        page.FromPageTrainerGame = true;
                    }
                    if (Constants.FRETBOARD_LIST_PAGE_INDEX < fretboardListTraining.Count &&
                        fretboardListTraining[Constants.FRETBOARD_LIST_PAGE_INDEX] is FretboardListPage page1)
                    {
                        page1.FromPageTrainerGame = true;
                    }
                    if (Constants.FULL_NOTE_LIST_PAGE_INDEX < fullNoteListTraining.Count &&
                        fullNoteListTraining[Constants.FULL_NOTE_LIST_PAGE_INDEX] is FullNoteListPage page2)
                    {
                        page2.FromPageTrainerGame = true;
                    }

                    // The label is re-enabled only after the awaited navigation completes.
                    await MainPage.Singleton.GoFromMenuToContentPageAsync(Constants.FRETBOARD_NOTES_EXACT_FRET_TRAINER_GAME_PAGE_INDEX);
                    selectExactFretTrainerGameLabel.IsEnabled = true;
                }
            }));
            // Fret-slider game: the same steps as the exact-fret handler, with a different target
            // page index.
            selectFretSliderTrainerGameLabel.GestureRecognizers.Add(new TapGestureRecognizer(async (o, e) =>
            {
                selectFretSliderTrainerGameLabel.IsEnabled = false;
                // Same pause as the other handlers, so every game opens after the same minimum
                // animation time.
                await Task.Delay(Constants.MIN_ANIMATION_DURATION);               
                if (MainPage.Singleton != null)
                {
                    IReadOnlyList<ScreenBase> guitarFrets = MainPage.Singleton.guitarFrets;
                    IReadOnlyList<ScreenBase> fretboardListTraining = MainPage.Singleton.fretboardListTraining;
                    IReadOnlyList<ScreenBase> fullNoteListTraining = MainPage.Singleton.fullNoteListTraining;

                    // The same bounds and type checks guard each list before its flag is set.
                    if (Constants.GUITAR_FRET_PAGE_INDEX < guitarFrets.Count &&
                        guitarFrets[Constants.GUITAR_FRET_PAGE_INDEX] is GuitarFretPage page)
                    {
                        page.FromPageTrainerGame = true;
                    }
                    if (Constants.FRETBOARD_LIST_PAGE_INDEX < fretboardListTraining.Count &&
                        fretboardListTraining[Constants.FRETBOARD_LIST_PAGE_INDEX] is FretboardListPage page1)
                    {
                        page1.FromPageTrainerGame = true;
                    }
                    if (Constants.FULL_NOTE_LIST_PAGE_INDEX < fullNoteListTraining.Count &&
                        fullNoteListTraining[Constants.FULL_NOTE_LIST_PAGE_INDEX] is FullNoteListPage page2)
                    {
                        page2.FromPageTrainerGame = true;
                    }

                    // Navigates to the fret-slider game page by index.
                    await MainPage.Singleton.GoFromMenuToContentPageAsync(Constants.FRETBOARD_NOTES_FRET_SLIDER_TRAINER_GAME_PAGE_INDEX);
                    selectFretSliderTrainerGameLabel.IsEnabled = true;
                }
            }));
            // Fretboard-list slider game: same sequence, differing only in the page index passed
            // to navigation.
            selectFretlandListSliderTrainerGameLabel.GestureRecognizers.Add(new TapGestureRecognizer(async (o, e) =>
            {
                selectFretlandListSliderTrainerGameLabel.IsEnabled = false;
                await Task.Delay(Constants.MIN_ANIMATION_DURATION);

                if (MainPage.Singleton != null)
                {
                    IReadOnlyList<ScreenBase> guitarFrets = MainPage.Singleton.guitarFrets;
                    IReadOnlyList<ScreenBase> fretboardListTraining = MainPage.Singleton.fretboardListTraining;
                    IReadOnlyList<ScreenBase> fullNoteListTraining = MainPage.Singleton.fullNoteListTraining;

                    // The flags are set before navigating, so they are already in place when the
                    // game page opens.
                    if (Constants.GUITAR_FRET_PAGE_INDEX < guitarFrets.Count &&
                        guitarFrets[Constants.GUITAR_FRET_PAGE_INDEX] is GuitarFretPage page)
                    {
                        page.FromPageTrainerGame = true;
                    }
                    if (Constants.FRETBOARD_LIST_PAGE_INDEX < fretboardListTraining.Count &&
                        fretboardListTraining[Constants.FRETBOARD_LIST_PAGE_INDEX] is FretboardListPage page1)
                    {
                        page1.FromPageTrainerGame = true;
                    }
                    if (Constants.FULL_NOTE_LIST_PAGE_INDEX < fullNoteListTraining.Count &&
                        fullNoteListTraining[Constants.FULL_NOTE_LIST_PAGE_INDEX] is FullNoteListPage page2)
                    {
                        page2.FromPageTrainerGame = true;
                    }

                    // Navigates to the fretboard-list slider game, then re-enables the label after
                    // the transition ends.
                    await MainPage.Singleton.GoFromMenuToContentPageAsync(Constants.FRETBOARD_NOTES_FRETBOARDLIST_SLIDER_TRAINER_GAME_PAGE_INDEX);
                    selectFretlandListSliderTrainerGameLabel.IsEnabled = true;
                }
            }));
            // Full-note-list slider game, the fourth and last handler, built the same way as the
            // other three.
            selectFullNoteListSliderTrainerGameLabel.GestureRecognizers.Add(new TapGestureRecognizer(async (o, e) =>
            {
                selectFullNoteListSliderTrainerGameLabel.IsEnabled = false;
                await Task.Delay(Constants.MIN_ANIMATION_DURATION);
                if (MainPage.Singleton != null)
                {
                    IReadOnlyList<ScreenBase> guitarFrets = MainPage.Singleton.guitarFrets;
                    IReadOnlyList<ScreenBase> fretboardListTraining = MainPage.Singleton.fretboardListTraining;
                    IReadOnlyList<ScreenBase> fullNoteListTraining = MainPage.Singleton.fullNoteListTraining;

                    // As in the other handlers, a missing or differently typed entry leaves that
                    // page's flag unchanged.
                    if (Constants.GUITAR_FRET_PAGE_INDEX < guitarFrets.Count &&
                        guitarFrets[Constants.GUITAR_FRET_PAGE_INDEX] is GuitarFretPage page)
                    {
                        page.FromPageTrainerGame = true;
                    }
                    if (Constants.FRETBOARD_LIST_PAGE_INDEX < fretboardListTraining.Count &&
                        fretboardListTraining[Constants.FRETBOARD_LIST_PAGE_INDEX] is FretboardListPage page1)
                    {
                        page1.FromPageTrainerGame = true;
                    }
                    if (Constants.FULL_NOTE_LIST_PAGE_INDEX < fullNoteListTraining.Count &&
                        fullNoteListTraining[Constants.FULL_NOTE_LIST_PAGE_INDEX] is FullNoteListPage page2)
                    {
                        page2.FromPageTrainerGame = true;
                    }

                    // Navigates to the full-note-list slider game. The label stays disabled until
                    // this await returns.
                    await MainPage.Singleton.GoFromMenuToContentPageAsync(Constants.FRETBOARD_NOTES_FULLNOTE_LIST_SLIDER_TRAINER_GAME_PAGE_INDEX);
                    selectFullNoteListSliderTrainerGameLabel.IsEnabled = true;
                }
            }));
        }
    }
}
