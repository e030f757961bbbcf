/*
 * Replaces the Android renderer for every Xamarin.Forms Entry. It removes the native background
 * and padding and sets a black text cursor, using a different Android API depending on the OS
 * version.
 */
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using GuitarFretboard.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(BorderlessEntryRenderer))]
namespace GuitarFretboard.Droid.Renderers
{
    internal class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Control is null until the native EditText exists, so styling is skipped in that
            // case.
            if (Control != null)
            {
                Control.SetBackground(null);
                Control.SetPadding(0, 0, 0, 0);
                // SetTextCursorDrawable exists from API 29. Older versions have no public setter,
                // so the TextView field named mCursorDrawableRes is written through JNI instead.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                {
                    Control.SetTextCursorDrawable(Resource.Color.black);
                }
                else
                {
                    var textviewClass = JNIEnv.FindClass(typeof(TextView));
                    var mCursorDrawableResProperty = JNIEnv.GetFieldID(textviewClass, "mCursorDrawableRes", "I");

                    JNIEnv.SetField(Control.Handle, mCursorDrawableResProperty, Resource.Color.black);
                }
            }
        }
    }
}
