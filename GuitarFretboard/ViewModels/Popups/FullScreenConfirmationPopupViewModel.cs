using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

/// <summary>
/// Same parameters and result as the confirmation popup; only the page shows them full screen.
/// </summary>
internal class FullScreenConfirmationPopupViewModel : ConfirmationPopupViewModel
{
	public FullScreenConfirmationPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService)
		: base(navigationService, telemetryService)
	{
	}
}
