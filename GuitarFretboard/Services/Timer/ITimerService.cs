using GuitarFretboard.Services.Timers;

namespace GuitarFretboard.Services.Timer
{
    /// <summary>
    /// Service Interface which provides dispatcher timers for any platform.
    /// </summary>
    internal interface ITimerService
    {
        /// <summary>
        /// Returns a new timer each call, so callers own and stop their own instance.
        /// </summary>
        ITimer Create();
    }
}
