/*
 * Shows a PopupPage on Android by turning it into a native view and adding it on top of the
 * activity's DecorView. Detaching removes that view again. A layout listener keeps track of
 * whether the soft keyboard is shown, and the touch handler relies on that flag. Touches inside
 * the popup's first child are consumed. Other touches either close the keyboard or raise the
 * page's background click.
 */
using Android.App;
using Android.Views;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Platform;

namespace GuitarFretboard.Platforms.Android.Services.Navigation;

internal class PopupService : IPopupService
{
    public void AttachToWindow(PopupPage page, Microsoft.Maui.Controls.Window parentWindow)
    {
        var activity = parentWindow.Handler?.PlatformView as Activity;
        var decorView = activity?.Window?.DecorView as ViewGroup ?? throw new InvalidOperationException("DecorView of Activity not found");

        var handler = page.ToHandler(parentWindow.Handler!.MauiContext!);

        // Closes the keyboard whenever the popup appears or disappears.
        handler.PlatformView.ViewAttachedToWindow += (s, e) => decorView.Context!.HideKeyboard(decorView);
        handler.PlatformView.ViewDetachedFromWindow += (s, e) => decorView.Context!.HideKeyboard(decorView);

        // Captured by both the layout listener and the touch handler, so each popup keeps its own
        // flag.
        bool keyboardVisible = false;
        EventHandler onGlobalLayout = (s, e) =>
        {
            var activityRoot = decorView.FindViewById(global::Android.Resource.Id.Content)!;
            var r = new global::Android.Graphics.Rect();
            activityRoot.GetWindowVisibleDisplayFrame(r);

            int screenHeight = activityRoot.RootView!.Height;
            // This is the height hidden below the visible frame. For example, a 2000 px root with
            // a visible bottom at 1200 gives 800, which is above the 300 px threshold (15%), so
            // the keyboard counts as shown.
            int keypadHeight = screenHeight - r.Bottom;

            if (keypadHeight > screenHeight * 0.15)
            {
                if (!keyboardVisible)
                {
                    keyboardVisible = true;
                }
            }
            else
            {
                if (keyboardVisible)
                {
                    keyboardVisible = false;
                }
            }
        };
        // The listener is subscribed only while the view is attached, so a detached popup stops
        // observing layout.
        handler.PlatformView.ViewAttachedToWindow += (s, e) => handler.PlatformView.ViewTreeObserver!.GlobalLayout += onGlobalLayout;
        handler.PlatformView.ViewDetachedFromWindow += (s, e) => handler.PlatformView.ViewTreeObserver!.GlobalLayout -= onGlobalLayout;

        handler.PlatformView.Touch += (s, e) =>
        {
            var view = s as ViewGroup;
            if (page.Content != null && view!.ChildCount > 0)
            {
                var contentView = view.GetChildAt(0)!;
                var xUp = e.Event!.RawX;
                var yUp = e.Event.RawY;
                var x = contentView.GetX();
                var y = contentView.GetY();
                var width = contentView.Width;
                var height = contentView.Height;

                // Compares raw screen coordinates against the child's position relative to its
                // parent.
                if (xUp >= x && xUp <= (width + x) && yUp >= y && yUp <= (height + y))
                {
                    if (keyboardVisible)
                    {
                        view.Context!.HideKeyboard(view);
                        view.FindFocus()?.ClearFocus();
                    }
                    e.Handled = true;
                    return;
                }
            }

            // Outside touches act only on finger-up, but every touch event is marked handled
            // either way.
            if (e.Event?.Action == MotionEventActions.Up)
            {
                if (keyboardVisible)
                {
                    view!.Context!.HideKeyboard(view);
                    view!.FindFocus()?.ClearFocus();
                    e.Handled = true;
                    return;
                }

                // Raised only when the keyboard was already hidden, so the first outside tap just
                // closes the keyboard.
                page.SendBackgroundClick();
            }

            e.Handled = true;
        };

        decorView.AddView(handler.PlatformView);
    }

    /// <summary>
    /// Relies on the handler that AttachToWindow created, and removes its native view from its
    /// parent.
    /// </summary>
    public void DetachFromWindow(PopupPage page, Microsoft.Maui.Controls.Window parentWindow)
    {
        ((IPlatformViewHandler)page.Handler!).PlatformView!.RemoveFromParent();
    }
}
