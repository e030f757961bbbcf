/*
 * Empty bindable base type, so pattern menu entries share one item type.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    class PatternMenuItem : BindableBase
    {
    }
}
