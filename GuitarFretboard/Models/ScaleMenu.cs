/*
 * Observable list of scale menu entries, so bound views update when items are added or removed.
 */
using System.Collections.ObjectModel;

namespace GuitarFretboard.Models
{
    class ScaleMenu : ObservableCollection<SelectScaleMenuItem>
    {
    }
}
