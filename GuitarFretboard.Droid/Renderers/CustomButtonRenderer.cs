/*
 * Replaces the Android renderer for every Xamarin.Forms Button so that button text keeps the case
 * it was given instead of the native all-caps style.
 */
using Android.Content;
using GuitarFretboard.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(CustomButtonRenderer))]
namespace GuitarFretboard.Droid.Renderers
{
    internal class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            Control.SetAllCaps(false);
        }
    }
}
