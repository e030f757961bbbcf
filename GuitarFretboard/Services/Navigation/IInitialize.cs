namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// Provides initialization for objects.
    /// </summary>
    internal interface IInitialize
    {
        /// <summary>
        /// Called during initialization.
        /// </summary>
        /// <param name="parameters">Navigation parameter.</param>
        void Initialize(NavigationParameters parameters);
    }
}
