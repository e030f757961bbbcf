/*
 * Code-behind for a BasePopup whose constructor only loads the controls declared in its XAML.
 */
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Pages.Popups
{
    public partial class ActionListPopup : BasePopup
    {
        public ActionListPopup()
        {
            InitializeComponent();
        }
    }
}
