/*
 * Declares attaching and detaching a popup page to a parent window.
 */
namespace GuitarFretboard.Services.Navigation
{
    internal interface IPopupService
    {
        void AttachToWindow(PopupPage page, Window parentWindow);

        void DetachFromWindow(PopupPage page, Window parentWindow);
    }
}
