/*
 * Shows a message passed in as "message", with one button that goes back. When the popup is left,
 * it completes an optional TaskCompletionSource from the caller with true, so code awaiting it
 * resumes.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class UpgradedPopupViewModel : BaseViewModel
    {
        private string? _message;
        /// <summary>
        /// Completed with true whenever the popup is navigated away from, whatever the navigation
        /// mode.
        /// </summary>
        private TaskCompletionSource<bool>? _taskCompletionSource;

        public UpgradedPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService)
            : base(navigationService, telemetryService)
        {
            AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
        }

        public LockDelayAsyncCommand AcceptCommand { get; }

        public override string ScreenName => "Upgraded popup";

        public string? Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("message", out string? message))
            {
                Message = message;
            }
            if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<bool> taskCompletionSource))
            {
                _taskCompletionSource = taskCompletionSource;
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // With no task passed in, leaving the popup signals nothing; TrySetResult also keeps a
            // repeated departure from throwing.
            if (_taskCompletionSource != null)
            {
                _taskCompletionSource.TrySetResult(true);
            }
        }

        private async Task ExecuteAcceptCommand()
        {
            // Accept only closes the popup; the caller is notified through OnNavigatedFrom.
            await _navigationService.GoBackAsync(null);
        }
    }
}
