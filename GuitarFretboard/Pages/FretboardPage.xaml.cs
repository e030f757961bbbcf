/*
 * Connects the fretboard page's zoomable scroll view and fretboard control to
 * FretboardPageViewModel. Swipe and zoom-end gestures go to the view model, and the view model
 * drives the view back through two events and a snapshot delegate. These hooks move whenever the
 * binding context changes, detaching from the old view model before attaching to the new one.
 */
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FretboardPage : BasePage
{
    FretboardPageViewModel _viewModel;

    public FretboardPage()
    {
        InitializeComponent();

        scrollView.ZoomGestureEnded += OnZoomGestureEnded;
        // The null-conditional makes swipes that arrive before a view model is bound do nothing.
        scrollView.SwipeUp += () => _viewModel?.SwipeUpCommand.Execute(null);
        scrollView.SwipeDown += () => _viewModel?.SwipeDownCommand.Execute(null);
    }

    /// <summary>
    /// The navigation service sets the view model after construction, so its events are hooked here.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Unhooking first stops a replaced view model from calling back into this page.
        if (_viewModel != null)
        {
            _viewModel.CenterFretsRangeRequested -= OnCenterFretsRangeRequested;
            _viewModel.FretboardRefreshRequested -= OnFretboardRefreshRequested;
            _viewModel.SnapshotRequested = null;
        }

        _viewModel = BindingContext as FretboardPageViewModel;

        if (_viewModel != null)
        {
            _viewModel.CenterFretsRangeRequested += OnCenterFretsRangeRequested;
            _viewModel.FretboardRefreshRequested += OnFretboardRefreshRequested;
            _viewModel.SnapshotRequested = TakeSnapshot;
        }
    }

    void OnFretboardRefreshRequested()
    {
        fretboard.InvalidateSurface();
    }

    /// <summary>
    /// Scrolls so that the middle of the fret range sits in the middle of the visible area.
    /// </summary>
    void OnCenterFretsRangeRequested(int fromFret, int toFret)
    {
        // Fret positions are unzoomed board units; multiplying by Zoom turns the midpoint into a
        // scroll-content x coordinate.
        var centerX = (fretboard.GetFretStartX(fromFret) + fretboard.GetFretEndX(toFret)) / 2 * fretboard.Zoom;
        var maxScrollX = scrollView.ContentSize.Width - scrollView.Width;
        // Clamped to 0..maxScrollX: with content width 2000, view width 400 and centerX 1900, the
        // target 1700 becomes 1600.
        var scrollX = Math.Max(0, Math.Min(centerX - scrollView.Width / 2, maxScrollX));

        _ = scrollView.ScrollToAsync(scrollX, 0, true);
    }

    byte[] TakeSnapshot(SnapshotOptions options)
    {
        switch (options.Type)
        {
            case FretboardSnapshotType.Visible:
                // The scroll position is in zoomed pixels, the fretboard range in unzoomed board units.
                var startX = (float)(scrollView.ScrollX / fretboard.Zoom);
                var endX = Math.Min((float)((scrollView.ScrollX + scrollView.Width) / fretboard.Zoom), fretboard.FretboardWidth);
                return fretboard.SnapshotRange(options.HeightResolution, startX, endX, options.Title);
            case FretboardSnapshotType.FretsRange:
                // ToFret is capped at NumberOfFrets, so a range past the board's end stops at the
                // last fret.
                return fretboard.SnapshotFretRange(options.HeightResolution, options.FromFret, Math.Min(options.ToFret, fretboard.NumberOfFrets), options.Title);
            default:
                return fretboard.Snapshot(options.HeightResolution, options.Title);
        }
    }

    void OnZoomGestureEnded()
    {
        _viewModel?.SaveZoom();
    }
}
