/*
 * Fretboard location subtype that adds no members; its type alone marks it apart from other
 * locations.
 */
using GuitarFretboard.Controls.Fretboard;

namespace GuitarFretboard.Models
{
    class TimeoutFretboardLocation : FretboardLocation
    {
    }
}
