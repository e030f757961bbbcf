/*
 * A named block of text.
 */
namespace GuitarFretboard.Models
{
    class TextSection
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
