using Microsoft.Maui.Handlers;

namespace GuitarFretboard.Handlers;

/// <summary>
/// Handler registered for Controls.ZoomableScrollView. On Android it is where pinch-to-zoom
/// (ZoomGestureStarted/Ended, Zoom within MinZoom..MaxZoom) and vertical swipes (SwipeUp/SwipeDown,
/// ignoring swipes that start within BottomPaddingToIgnoreSwipeStartedOn) are detected on the
/// native scroll view, as the old head's ZoomableScrollViewRenderer did. This build targets plain
/// net10.0, which has no native view to attach gestures to, so it behaves as MAUI's
/// ScrollViewHandler.
/// </summary>
public class ZoomableScrollViewHandler : ScrollViewHandler
{
}
