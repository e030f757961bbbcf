/*
 * Triggers the device's default haptic feedback: a click for taps and a long-press effect for long
 * presses.
 */
using Microsoft.Maui.Devices;

namespace GuitarFretboard.Services
{
    internal class HapticFeedbackService : IHapticFeedbackService
    {
        public void PerformTap()
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.Click);
        }

        public void PerformLongPress()
        {
            HapticFeedback.Default.Perform(HapticFeedbackType.LongPress);
        }
    }
}
