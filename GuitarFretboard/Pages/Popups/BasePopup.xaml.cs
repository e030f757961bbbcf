/*
 * Popup page base type that derives from PopupPage and adds no behavior of its own.
 */
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Pages.Popups
{
    public class BasePopup : PopupPage
    {
        public BasePopup()
        {
            
        }
    }
}
