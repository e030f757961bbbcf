/*
 * Shows a message passed in as "message" and, when accepted, closes every open popup and opens the
 * "UpgradePage" screen.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class UpgradePopupViewModel : BaseViewModel
    {
        private string? _message;

        public UpgradePopupViewModel(INavigationService navigationService, ITelemetryService telemetryService)
            : base(navigationService, telemetryService)
        {
            AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
        }

        public LockDelayAsyncCommand AcceptCommand { get; }

        public override string ScreenName => "Upgrade popup";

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
        }

        private async Task ExecuteAcceptCommand()
        {
            // Popups are closed first, so the upgrade page opens on top of the underlying page and
            // not behind or within a popup.
            await _navigationService.CloseAllPopups();

            await _navigationService.NavigateAsync("UpgradePage", null);
        }
    }
}
