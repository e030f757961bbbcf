/*
 * A text check that reports pass or fail and has an error message.
 */
namespace GuitarFretboard.Miscellaneous;

internal interface ITextValidator
{
    string ErrorMessage { get; set; }

    bool Validate(string text);
}
