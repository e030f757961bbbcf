/*
 * Android renderer that adds pinch-zoom to a ZoomableScrollView on top of normal scrolling. Every
 * touch goes through the base scroll view first. When zoom is enabled, the touch also goes through
 * a scale gesture recognizer, whose scale changes and gesture start and end events are written
 * back to the element. Zoom, its limits and the enabled flag flow the other way through the
 * property-change events of whichever element is attached.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using GuitarFretboard.Controls;
using GuitarFretboard.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ZoomableScrollView), typeof(ZoomableScrollViewRenderer))]
namespace GuitarFretboard.Droid.Renderers
{
	internal class ZoomableScrollViewRenderer : ScrollViewRenderer
	{
		private readonly ScaleGestureRecognizer _scaleGestureRecognizer;
		private bool _isZoomEnabled;

		public ZoomableScrollViewRenderer(Context context) : base(context)
		{
			_scaleGestureRecognizer = new ScaleGestureRecognizer();
			_scaleGestureRecognizer.ScaleChanged += ScaleGestureRecognizer_ScaleChanged;
			_scaleGestureRecognizer.GestureStarted += ScaleGestureRecognizer_GestureStarted;
			_scaleGestureRecognizer.GestureEnded += ScaleGestureRecognizer_GestureEnded;
		}

		protected override void OnElementChanged(VisualElementChangedEventArgs e)
		{
			base.OnElementChanged(e);

			// Unhooking the old element stops its property changes from steering this renderer's
			// recognizer after it has been replaced.
			if (e.OldElement != null)
			{
				e.OldElement.PropertyChanged -= ZoomableScrollViewRenderer_PropertyChanged;
			}

			if (e.NewElement != null)
			{
				var view = (ZoomableScrollView)e.NewElement;

				_scaleGestureRecognizer.Scale = view.Zoom;
				_scaleGestureRecognizer.MaxScale = view.MaxZoom;
				_scaleGestureRecognizer.MinScale = view.MinZoom;
				_isZoomEnabled = view.IsZoomEnabled;

				e.NewElement.PropertyChanged += ZoomableScrollViewRenderer_PropertyChanged;
			}
		}

		/// <summary>
		/// A gesture-driven Zoom change raises PropertyChanged, which copies the same value back
		/// into Scale.
		/// </summary>
		private void ScaleGestureRecognizer_ScaleChanged(double scale)
		{
			if (Element == null)
				return;

			((ZoomableScrollView)Element).Zoom = scale;
		}

		private void ScaleGestureRecognizer_GestureStarted()
		{
			if (Element == null)
				return;

			((ZoomableScrollView)Element).NotifyZoomGestureStarted();
		}

		private void ScaleGestureRecognizer_GestureEnded()
		{
			if (Element == null)
				return;

			((ZoomableScrollView)Element).NotifyZoomGestureEnded();
		}

		private void ZoomableScrollViewRenderer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (Element == null)
				return;

			var s = (ZoomableScrollView)Element;

			if (e.PropertyName == ZoomableScrollView.ZoomProperty.PropertyName)
				_scaleGestureRecognizer.Scale = (float)s.Zoom;
			if (e.PropertyName == ZoomableScrollView.MaxZoomProperty.PropertyName)
				_scaleGestureRecognizer.MaxScale = (float)s.MaxZoom;
			if (e.PropertyName == ZoomableScrollView.MinZoomProperty.PropertyName)
				_scaleGestureRecognizer.MinScale = (float)s.MinZoom;
			if (e.PropertyName == ZoomableScrollView.IsZoomEnabledProperty.PropertyName)
				_isZoomEnabled = s.IsZoomEnabled;
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			// The base dispatch always runs, so scrolling and child views still get the touch;
			// with zoom enabled, its result is replaced by the recognizer's.
			var dispatchValue = base.DispatchTouchEvent(e);

            if (!_isZoomEnabled)
                return dispatchValue;

            return _scaleGestureRecognizer.OnTouchEvent(e);
		}
	}
}
