namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// A page indicates before being navigated from or navigated backward
    /// that it needs to confirm the navigation.
    /// </summary>
    public interface IConfirmNavigation
    {
        /// <summary>
        /// Called to confirm the navigation.
        /// </summary>
        /// <returns>True when navigation is allowed.</returns>
        Task<bool> CanNavigateAsync();
    }
}
