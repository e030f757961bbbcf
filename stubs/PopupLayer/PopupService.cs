// Stands in for the app's Android popup layer (Platforms/Android/Services/Navigation/PopupService.cs), which needs MAUI's Android view handlers; compiled into the app, it keeps the attached popups per window without a view.
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.Platforms.Android.Services.Navigation;

internal class PopupService : IPopupService
{
    private readonly Dictionary<Window, List<PopupPage>> _attached = new();

    public IReadOnlyList<PopupPage> AttachedPopups(Window window) => _attached.TryGetValue(window, out var popups) ? popups : [];

    public void AttachToWindow(PopupPage page, Window parentWindow)
    {
        if (!_attached.TryGetValue(parentWindow, out var popups))
            _attached[parentWindow] = popups = new List<PopupPage>();

        popups.Add(page);
    }

    public void DetachFromWindow(PopupPage page, Window parentWindow)
    {
        if (_attached.TryGetValue(parentWindow, out var popups))
            popups.Remove(page);
    }
}
