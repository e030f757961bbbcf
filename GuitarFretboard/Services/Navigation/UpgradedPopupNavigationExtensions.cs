using System.Threading.Tasks;

namespace GuitarFretboard.Services.Navigation
{
    internal static class UpgradedPopupNavigationExtensions
    {
        /// <summary>
        /// Opens UpgradedPopup with the message and completes when the popup is left.
        /// </summary>
        public static async Task OpenUpgradedpopupAndAwait(this INavigationService navigationService, string message)
        {
            var tcs = new TaskCompletionSource<bool>();

            var parameters = new NavigationParameters
            {
                { "message", message },
                { "taskCompletionSource", tcs }
            };

            await navigationService.NavigateAsync("UpgradedPopup", parameters);

            await tcs.Task;
        }
    }
}
