/*
 * Two modes and two orientations for the color slider picker control.
 */
namespace GuitarFretboard.Controls.ColorSliderPicker;

internal enum Orientation
{
    Horizontal,
    Vertical
}

internal enum Mode
{
    Value,
    Alpha
}
