/*
 * Bit flags, combinable: Left | Top is 0xA; no member is zero.
 */
namespace GuitarFretboard.Services.Navigation.Animations
{
    [Flags]
    public enum MoveAnimationOptions
    {
        Center = 0x1,
        Left = 0x2,
        Right = 0x4,
        Top = 0x8,
        Bottom = 0x10
    }
}
