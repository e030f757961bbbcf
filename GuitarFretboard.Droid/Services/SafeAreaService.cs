/*
 * Reports zero safe-area insets on all four sides.
 */
using GuitarFretboard.Services;

namespace GuitarFretboard.Droid.Services
{
    public class SafeAreaService : ISafeAreaService
    {
        public double Top => 0;

        public double Bottom => 0;

        public double Left => 0;

        public double Right => 0;
    }
}
