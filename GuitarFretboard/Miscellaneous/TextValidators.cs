/*
 * Validators behind ITextValidator: one rejects null or whitespace-only text; the other accepts
 * digit-only text whose int value falls inside an inclusive range.
 */
using GuitarFretboard.Extensions;

namespace GuitarFretboard.Miscellaneous;

internal class TextIsNotEmptyValidator : ITextValidator
{
    public string ErrorMessage { get; set; }

    public bool Validate(string text)
    {
        return !string.IsNullOrWhiteSpace(text);
    }
}

internal class TextIsNumberAndInRangeValidator : ITextValidator
{
    public string ErrorMessage { get; set; }
    public int RangeStart { get; set; }
    public int RangeEnd { get; set; }

    public bool Validate(string text)
    {
        if (string.IsNullOrWhiteSpace(text) || !text.IsDigitsOnly()) return false;
        // TryParse still rejects digit-only text that overflows int, such as 99999999999.
        if (!int.TryParse(text, out var bpm)) return false;
        return bpm >= RangeStart && bpm <= RangeEnd;
    }
}
