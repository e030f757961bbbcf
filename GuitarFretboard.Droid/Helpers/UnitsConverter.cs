/*
 * Converts a length in density-independent pixels to device pixels using the application's display
 * metrics, truncating any fraction.
 */
using Android.App;
using Android.Util;
using Xamarin.Forms;

namespace GuitarFretboard.Droid.Helpers
{
    internal class UnitsConverter
    {
        public static int DpToPx(float dp)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics);
        }
    }
}
