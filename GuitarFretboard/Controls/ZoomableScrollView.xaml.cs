/*
 * A ScrollView subclass that holds bindable settings for pinch zoom and vertical swipes, plus four
 * argument-less events. The class never reads these settings itself. It only stores them, and its
 * public Notify methods raise the matching events for whichever caller invokes them. Zoom bounds
 * and enable flags are therefore only honoured by code that reads them back.
 */
using System;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Controls
{
    public class ZoomableScrollView : ScrollView
    {
        /// <summary>
        /// Both enable flags default to false, so zoom and swipe stay off until a binding or setter
        /// turns them on.
        /// </summary>
        public static BindableProperty IsZoomEnabledProperty = BindableProperty.Create("IsZoomEnabled", typeof(bool), typeof(ZoomableScrollView), false, BindingMode.OneWay);
        public static BindableProperty IsSwipeEnabledProperty = BindableProperty.Create("IsSwipeEnabled", typeof(bool), typeof(ZoomableScrollView), false, BindingMode.OneWay);
        /// <summary>
        /// Zoom is TwoWay, so a bound source receives values written to this property. It starts at
        /// 1. Nothing here clamps it to the MinZoom to MaxZoom range, which is 0.5 to 2 by default.
        /// </summary>
        public static BindableProperty ZoomProperty = BindableProperty.Create("Zoom", typeof(double), typeof(ZoomableScrollView), 1d, BindingMode.TwoWay);
        public static BindableProperty MaxZoomProperty = BindableProperty.Create("MaxZoom", typeof(double), typeof(ZoomableScrollView), 2d, BindingMode.OneWay);
        public static BindableProperty MinZoomProperty = BindableProperty.Create("MinZoom", typeof(double), typeof(ZoomableScrollView), 0.5, BindingMode.OneWay);
        public static BindableProperty BottomPaddingToIgnoreSwipeStartedOnProperty = BindableProperty.Create("BottomPaddingToIgnoreSwipeStartedOn", typeof(double), typeof(ZoomableScrollView), default(double?), BindingMode.OneWay);

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public double MaxZoom
        {
            get { return (double)GetValue(MaxZoomProperty); }
            set { SetValue(MaxZoomProperty, value); }
        }

        public double MinZoom
        {
            get { return (double)GetValue(MinZoomProperty); }
            set { SetValue(MinZoomProperty, value); }
        }

        public bool IsZoomEnabled
        {
            get { return (bool)GetValue(IsZoomEnabledProperty); }
            set { SetValue(IsZoomEnabledProperty, value); }
        }

        public bool IsSwipeEnabled
        {
            get { return (bool)GetValue(IsSwipeEnabledProperty); }
            set { SetValue(IsSwipeEnabledProperty, value); }
        }

        public double BottomPaddingToIgnoreSwipeStartedOn
        {
            get { return (double)GetValue(BottomPaddingToIgnoreSwipeStartedOnProperty); }
            set { SetValue(BottomPaddingToIgnoreSwipeStartedOnProperty, value); }
        }

        /// <summary>
        /// These are plain Action events, so subscribers learn only that a gesture happened, with
        /// no position or scale data.
        /// </summary>
        public event Action ZoomGestureStarted = null;
        public event Action ZoomGestureEnded = null;
        public event Action SwipeDown = null;
        public event Action SwipeUp = null;

        /// <summary>
        /// The null-conditional invoke makes each Notify call do nothing when there are no
        /// subscribers.
        /// </summary>
        public void NotifyZoomGestureStarted() => ZoomGestureStarted?.Invoke();
        public void NotifyZoomGestureEnded() => ZoomGestureEnded?.Invoke();
        public void NotifySwipeDown() => SwipeDown?.Invoke();
        public void NotifySwipeUp() => SwipeUp?.Invoke();
    }
}
