/*
 * Declares popup animation: separate in and out durations, synchronous Preparing and Disposing,
 * and awaitable Appearing and Disappearing, each given the content view and page.
 */
namespace GuitarFretboard.Services.Navigation.Animations.Base
{
    public interface IPopupAnimation
    {
        TimeSpan DurationIn { get; set; }

        TimeSpan DurationOut { get; set; }


        void Preparing(View content, PopupPage page);

        void Disposing(View content, PopupPage page);


        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }
}
