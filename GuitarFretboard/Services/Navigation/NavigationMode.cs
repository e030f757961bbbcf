namespace GuitarFretboard.Services.Navigation
{
    /// <summary>
    /// Specifies the reason for navigation
    /// </summary>
    public enum NavigationMode
    {
        /// <summary>
        /// This value indicates that a navigation request 
        /// is occuring for the first time
        /// </summary>
        New = 0,
        /// <summary>
        /// This value indicates that a navigation request 
        /// is occuring due to ab GoBack operation
        /// </summary>
        Back
    }
}
