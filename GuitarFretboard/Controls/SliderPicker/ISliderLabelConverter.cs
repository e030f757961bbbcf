/*
 * Turns a slider value into label text, given the label's type.
 */
namespace GuitarFretboard.Controls.SliderPicker;

internal interface ISliderLabelConverter
{
    string Convert(int value, bool isAlt, LabelType type);
}
