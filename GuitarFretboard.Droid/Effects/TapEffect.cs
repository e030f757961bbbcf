/*
 * Passes taps from the Android view to the shared tap effect. On attach it finds the element's
 * shared TapEffect and hooks the native view's Touch event, and on detach it unhooks it. A press
 * stores where the finger went down. The release converts both positions from pixels to
 * density-independent units and reports a tap only if the finger moved less than 8 units.
 */
using Android.Views;
using GuitarFretboard.Droid.Effects;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName(nameof(GuitarFretboard))]
[assembly: ExportEffect(typeof(TapEffect), nameof(TapEffect))]
namespace GuitarFretboard.Droid.Effects
{
    public class TapEffect : PlatformEffect
    {
        private global::GuitarFretboard.Effects.TapEffect _elementEffect;
        private Android.Views.View _view;

        private float _tapX, _tapY;

        protected override void OnAttached()
        {
            _elementEffect = (global::GuitarFretboard.Effects.TapEffect)Element.Effects.First(x => x is global::GuitarFretboard.Effects.TapEffect);

            // Views with a native control receive touches on that control; views without one use
            // the container.
            _view = Control != null ? Control : Container;

            _view.Touch += View_Touch;
        }

        protected override void OnDetached()
        {
            _view.Touch -= View_Touch;
        }

        private void View_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            MotionEvent e1 = e.Event;

            switch (e1.ActionMasked)
            {
                case MotionEventActions.Down:
                    _tapX = e1.GetX(e1.ActionIndex);
                    _tapY = e1.GetY(e1.ActionIndex);
                    break;

                case MotionEventActions.Up:
                    var tapX = e1.GetX(e1.ActionIndex);
                    var tapY = e1.GetY(e1.ActionIndex);

                    // Example at density 2: down at (100, 100) px and up at (110, 100) px become
                    // (50, 50) and (55, 50) units, a distance of 5, so a tap is reported at (55,
                    // 50).
                    var dX = _view.Context.FromPixels(tapX);
                    var dY = _view.Context.FromPixels(tapY);
                    var startX = _view.Context.FromPixels(_tapX);
                    var startY = _view.Context.FromPixels(_tapY);
                    var distance = Math.Abs(Math.Sqrt(Math.Pow(dX - startX, 2) + Math.Pow(dY - startY, 2)));

                    if (distance < 8)
                    {
                        _elementEffect.NotifyTapped(dX, dY);
                    }

                    break;
            }
        }
    }
}
