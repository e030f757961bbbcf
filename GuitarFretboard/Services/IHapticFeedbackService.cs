/*
 * Triggers haptic feedback for a tap and for a long press.
 */
namespace GuitarFretboard.Services;

internal interface IHapticFeedbackService
{
    void PerformTap();
    void PerformLongPress();
}
