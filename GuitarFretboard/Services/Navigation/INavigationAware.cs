namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// Provides awareness for page navigation.
    /// </summary>
    internal interface INavigationAware
    {
        /// <summary>
        /// Called when the page is navigated from.
        /// </summary>
        /// <param name="parameters">Navigation Parameter</param>
        void OnNavigatedFrom(NavigationParameters parameters);


        /// <summary>
        /// Called when the page is navigated to.
        /// </summary>
        /// <param name="parameters">Navigation Parameter</param>
        void OnNavigatedTo(NavigationParameters parameters);   
    }
}
