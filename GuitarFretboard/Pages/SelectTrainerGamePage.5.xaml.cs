/*
 * Pairs an interval selectable list with a true flag, for use by the enclosing page's interval
 * selection helper.
 */
using GuitarFretboard.Models;
using GuitarFretboard.Trainers;
using GuitarFretboard.Utilities;
using GuitarFretboard.Widgets;
using Microsoft.Maui.Layouts;
using static GuitarFretboard.Utilities.Globals;

namespace GuitarFretboard.Pages;

public partial class SelectTrainerGamePage : BasePage
{
    private sealed partial class IntervalSelectionHelper
    {
        /// <summary>
        /// Returns the same list reference, with no check for null, plus a constant true as the
        /// tuple's second element.
        /// </summary>
        private static (IntervalWithEnharmonicSelectableList, bool) ToEnabledPair(IntervalWithEnharmonicSelectableList list) => (list, true);
    }
}
