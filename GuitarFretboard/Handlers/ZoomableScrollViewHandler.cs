using Android.Views;
using GuitarFretboard.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace GuitarFretboard.Handlers;

/// <summary>
/// Handler registered for Controls.ZoomableScrollView. It follows the touches of the Android scroll view: a pinch zooms
/// (ZoomGestureStarted/Ended, Zoom within MinZoom..MaxZoom) as the old head's ZoomableScrollViewRenderer did, and a
/// vertical swipe of one finger raises SwipeUp/SwipeDown, unless it starts within BottomPaddingToIgnoreSwipeStartedOn of
/// the bottom.
/// </summary>
public class ZoomableScrollViewHandler : ScrollViewHandler, IPlatformViewHandler
{
	/// <summary>
	/// A swipe is a move of at least this many dp, more vertical than horizontal.
	/// </summary>
	private const int SwipeDistance = 50; //dp

	/// <summary>
	/// Zoom and its limits are copied to the recognizer on attach and on each change, so a zoom set from shared code
	/// becomes the base for the next pinch.
	/// </summary>
	public static readonly IPropertyMapper<ZoomableScrollView, ZoomableScrollViewHandler> ZoomableScrollViewMapper = new PropertyMapper<ZoomableScrollView, ZoomableScrollViewHandler>(Mapper)
	{
		[nameof(ZoomableScrollView.Zoom)] = (handler, view) => handler._scaleGestureRecognizer.Scale = view.Zoom,
		[nameof(ZoomableScrollView.MaxZoom)] = (handler, view) => handler._scaleGestureRecognizer.MaxScale = view.MaxZoom,
		[nameof(ZoomableScrollView.MinZoom)] = (handler, view) => handler._scaleGestureRecognizer.MinScale = view.MinZoom,
	};

	private readonly ScaleGestureRecognizer _scaleGestureRecognizer = new();
	private bool _isSwiping;
	private float _swipeStartX;
	private float _swipeStartY;

	public ZoomableScrollViewHandler() : base(ZoomableScrollViewMapper)
	{
		// Writing Zoom back comes to the mapper, which sets the recognizer's Scale to the same value.
		_scaleGestureRecognizer.ScaleChanged += scale => ScrollView.Zoom = scale;
		_scaleGestureRecognizer.GestureStarted += () => ScrollView.NotifyZoomGestureStarted();
		_scaleGestureRecognizer.GestureEnded += () => ScrollView.NotifyZoomGestureEnded();
	}

	private ZoomableScrollView ScrollView => (ZoomableScrollView)VirtualView;

	// On a device MAUI's ScrollViewHandler makes the Android scroll view; plain net10.0's makes none, so it is made here.
	protected override object CreatePlatformView() => new Android.Views.View(Microsoft.Maui.ApplicationModel.Platform.AppContext);

	protected override void ConnectHandler(object platformView)
	{
		base.ConnectHandler(platformView);
		((Android.Views.View)platformView).Touch += PlatformView_Touch;
	}

	protected override void DisconnectHandler(object platformView)
	{
		((Android.Views.View)platformView).Touch -= PlatformView_Touch;
		base.DisconnectHandler(platformView);
	}

	/// <summary>
	/// Left unhandled, a touch scrolls the view as usual; with zoom enabled the recognizer's result, always true, is used.
	/// </summary>
	private void PlatformView_Touch(object sender, Android.Views.View.TouchEventArgs e)
	{
		if (ScrollView.IsZoomEnabled)
			e.Handled = _scaleGestureRecognizer.OnTouchEvent(e.Event);

		if (ScrollView.IsSwipeEnabled)
			DetectSwipe(e.Event, ((Android.Views.View)sender).Context);
	}

	private void DetectSwipe(MotionEvent e, Android.Content.Context context)
	{
		switch (e.ActionMasked)
		{
			case MotionEventActions.Down:
				_swipeStartX = e.GetX();
				_swipeStartY = e.GetY();
				_isSwiping = ScrollView.Height - context.FromPixels(_swipeStartY) >= ScrollView.BottomPaddingToIgnoreSwipeStartedOn;
				break;
			// A second finger makes it a pinch, not a swipe.
			case MotionEventActions.PointerDown:
			case MotionEventActions.Cancel:
				_isSwiping = false;
				break;
			case MotionEventActions.Up when _isSwiping:
				_isSwiping = false;
				var distanceX = context.FromPixels(e.GetX() - _swipeStartX);
				var distanceY = context.FromPixels(e.GetY() - _swipeStartY);
				if (Math.Abs(distanceY) < SwipeDistance || Math.Abs(distanceY) <= Math.Abs(distanceX))
					break;
				if (distanceY < 0)
					ScrollView.NotifySwipeUp();
				else
					ScrollView.NotifySwipeDown();
				break;
		}
	}
}
