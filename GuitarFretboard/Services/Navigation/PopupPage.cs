/*
 * Defines a page that a popup layer shows over the current page. CloseWhenClickedOutside is a
 * bindable flag that defaults to true, and CloseOnBackgroundClick only reads it back.
 * SendBackgroundClick raises BackgroundClicked for its subscribers, and the four animation methods
 * pass Content and the page itself to the optional Animation.
 */
using GuitarFretboard.Services.Navigation.Animations.Base;

namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// A page shown over the current page by the popup layer; a tap outside its content raises
    /// BackgroundClicked.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenClickedOutsideProperty =
            BindableProperty.Create(nameof(CloseWhenClickedOutside), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenClickedOutside
        {
            get => (bool)GetValue(CloseWhenClickedOutsideProperty);
            set => SetValue(CloseWhenClickedOutsideProperty, value);
        }

        public bool CloseOnBackgroundClick => CloseWhenClickedOutside;

        public IPopupAnimation Animation { get; set; }

        public event Action BackgroundClicked;


        public void SendBackgroundClick() => BackgroundClicked?.Invoke();

        public void PreparingAnimation() => Animation?.Preparing(Content, this);

        /// <summary>
        /// With no Animation the null-conditional gives null, and ?? turns that into a completed
        /// task, so both task-returning methods can be awaited either way.
        /// </summary>
        public Task AppearingAnimation() => Animation?.Appearing(Content, this) ?? Task.CompletedTask;

        public Task DisappearingAnimation() => Animation?.Disappearing(Content, this) ?? Task.CompletedTask;

        public void DisposingAnimation() => Animation?.Disposing(Content, this);
    }
}
