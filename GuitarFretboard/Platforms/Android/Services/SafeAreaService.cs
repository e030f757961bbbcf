/*
 * Reports a safe-area inset of zero on every edge on Android.
 */
using GuitarFretboard.Services;

namespace GuitarFretboard.Platforms.Android.Services;

public class SafeAreaService : ISafeAreaService
{
    public double Top => .0;

    public double Bottom => .0;

    public double Left => .0;

    public double Right => .0;
}
