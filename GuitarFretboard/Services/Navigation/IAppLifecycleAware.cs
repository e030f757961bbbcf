namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// Provides awareness to the app lifecycle.
    /// </summary>
    internal interface IAppLifecycleAware
    {
        /// <summary>
        /// Called when app goes to background (sleep, stopped).
        /// </summary>
        void OnAppSleep();


        /// <summary>
        /// Called when app comes back to foreground (resume, restart).
        /// </summary>
        void OnAppResume();
    }
}
