/*
 * Empty bindable base, so the scale menu can hold groups, scales and root entries in one
 * collection.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    class SelectScaleMenuItem : BindableBase
    {
    }
}
