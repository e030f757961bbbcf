namespace GuitarFretboard.Services.Timers
{
    /// <summary>
    /// Timer interface to access the native implementation.
    /// </summary>
    internal interface ITimer
    {
        TimeSpan Interval { get; set; }

        /// <summary>
        /// When false, the timer fires Tick once and then stops.
        /// </summary>
        bool IsRepeating { get; set; }

        bool IsRunning { get; }


        /// <summary>
        /// Raised on each elapsed interval while the timer is running.
        /// </summary>
        event Action Tick;

        void Start();

        void Stop();
    }
}
