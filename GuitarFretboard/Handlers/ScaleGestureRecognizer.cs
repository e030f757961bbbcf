/*
 * Tracks pointers from Android motion events and turns a pinch with two or more fingers into a
 * clamped scale factor. Each event first updates the pointer list. It then drives a two-state
 * machine: a second pointer starts a gesture and fixes the starting span and scale, and later
 * events rescale by the span ratio until fewer than two pointers remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GuitarFretboard.Handlers
{
    internal class ScaleGestureRecognizer
    {
        public double Scale { get; set; } = 1.0;
        /// <summary>
        /// With the default MaxScale of 1.0, a pinch can only shrink the scale until the limits are
        /// set from outside.
        /// </summary>
        public double MaxScale { get; set; } = 1.0;
        public double MinScale { get; set; } = 0.1f;

        public event Action<double> ScaleChanged;
        public event Action GestureStarted;
        public event Action GestureEnded;

        private List<Pointer> _pointers = new List<Pointer>();
        private bool _scaling;
        private double _initialSpan;
        private double _initialScale;

        public bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            // Update the pointer models:
            for (var p = 0; p < e.PointerCount; p++)
            {
                // The masked action is applied to every pointer the event carries, so one Move
                // refreshes all tracked positions.
                var pointerId = e.GetPointerId(p);

                var pointer = _pointers.Find(x => x.Id == pointerId);

                switch (e.ActionMasked)
                {
                    case Android.Views.MotionEventActions.Down:
                    case Android.Views.MotionEventActions.PointerDown:

                        if (pointer == null)
                        {
                            pointer = new Pointer { Id = pointerId };
                            _pointers.Add(pointer);
                        }

                        pointer.X = e.GetX(p);
                        pointer.Y = e.GetY(p);

                        break;

                    case Android.Views.MotionEventActions.Move:

                        // A pointer that was never seen going down is skipped rather than tracked.
                        if (pointer == null)
                            continue;

                        pointer.X = e.GetX(p);
                        pointer.Y = e.GetY(p);

                        break;

                    case Android.Views.MotionEventActions.Up:
                    case Android.Views.MotionEventActions.Cancel:
                    case Android.Views.MotionEventActions.PointerUp:

                        if (pointer != null)
                            _pointers.Remove(pointer);

                        break;
                }
            }

            if (_scaling)
            {
                if (_pointers.Count > 1)
                {
                    var currentSpan = CalculateSpan();

                    // The new scale is the starting scale times the span ratio, clamped between
                    // MinScale and MaxScale: starting at 1.0 with span 100, a span of 80 gives
                    // 0.8.
                    Scale = Math.Max(Math.Min((_initialScale * (currentSpan / _initialSpan)), MaxScale), MinScale);

                    // At a limit the baseline moves to the current span, so reversing direction
                    // changes the scale at once. For example, when capped at 1.0 with span 150, a
                    // span of 120 then gives 0.8.
                    if (Scale == MaxScale || Scale == MinScale)
                    {
                        _initialSpan = currentSpan;
                        _initialScale = Scale;
                    }

                    ScaleChanged?.Invoke(Scale);
                }
                else
                {
                    _scaling = false;
                    GestureEnded?.Invoke();
                }
            }
            else
            {
                if (_pointers.Count > 1)
                {
                    _scaling = true;
                    _initialSpan = CalculateSpan();
                    _initialScale = Scale;

                    GestureStarted?.Invoke();
                }
            }

            // Always returns true, so the renderer reports the touch as handled whenever zoom is
            // enabled.
            return true;
        }

        /// <summary>
        /// Span is the largest distance of any pointer from their centroid, so fingers at (0, 0)
        /// and (200, 0) give 100. It needs pointers to average, and callers only call it with two
        /// or more.
        /// </summary>
        private double CalculateSpan()
        {
            float x = 0, y = 0;

            foreach (var p in _pointers)
            {
                x += p.X;
                y += p.Y;
            }

            float cx = x / _pointers.Count;
            float cy = y / _pointers.Count;

            // Do the Span calculation:
            var span = _pointers.Max(p => CalculateDistance(p.X, p.Y, cx, cy));

            return span;
        }

        private double CalculateDistance(double x1, double y1, double x2, double y2)
        {
            var dx = Math.Pow(x1 - x2, 2);
            var dy = Math.Pow(y1 - y2, 2);

            return Math.Abs(Math.Sqrt(dx + dy));
        }

        /// <summary>
        /// Holds the last known position, in view pixels, of one pointer, identified by its Android
        /// pointer id.
        /// </summary>
        private class Pointer
        {
            public int Id { get; set; }
            public float X { get; set; }
            public float Y { get; set; }
        }
    }
}
