/*
 * Shows a confirmation popup whose title, message, button labels, text centering and
 * close-on-outside-click flag come from navigation parameters in Initialize. The caller can also
 * pass a TaskCompletionSource<bool>, which OnNavigatedFrom completes with whether the accept
 * command ran. Both buttons only record the choice and navigate back without parameters, so the
 * answer travels only through that task. Screen events are not tracked for this popup.
 */
using System;
using System.Threading.Tasks;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

internal class ConfirmationPopupViewModel : BaseViewModel
{
	private string _message;
	private string _acceptButtonTitle;
	private string _declineButtonTitle;
	private bool _closeWhenClickedOutside;
	private bool _centerText;
	/// <summary>
	/// Supplied by the caller, who awaits its task; stays null when none was passed, and then the
	/// choice is reported nowhere.
	/// </summary>
	private TaskCompletionSource<bool> _taskCompletionSource;
	/// <summary>
	/// Defaults to false, so any exit from the popup other than through the accept command reports
	/// false.
	/// </summary>
	private bool _accepted;

	public ConfirmationPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService)
		: base(navigationService, telemetryService)
	{
		AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand, 250);
		DeclineCommand = new LockDelayAsyncCommand(ExecuteDeclineCommand, 250);
	}

	/// <summary>
	/// Occurs when <see cref="AcceptButtonTitle"/> is clicked.
	/// </summary>
	public LockDelayAsyncCommand AcceptCommand { get; }

	/// <summary>
	/// Occurs when <see cref="DeclineButtonTitle"/> is clicked.
	/// </summary>
	public LockDelayAsyncCommand DeclineCommand { get; }

	public override string ScreenName => "Confirmation popup";
	public override bool TrackScreenEvent => false;

	public string Message
	{
		get => _message;
		set => SetProperty(ref _message, value);
	}

	public string AcceptButtonTitle
	{
		get => _acceptButtonTitle;
		set => SetProperty(ref _acceptButtonTitle, value);
	}

	public string DeclineButtonTitle
	{
		get => _declineButtonTitle;
		set => SetProperty(ref _declineButtonTitle, value);
	}

	public bool CloseWhenClickedOutside
	{
		get => _closeWhenClickedOutside;
		set => SetProperty(ref _closeWhenClickedOutside, value);
	}

	public bool CenterText
	{
		get => _centerText;
		set => SetProperty(ref _centerText, value);
	}

	public override void Initialize(NavigationParameters parameters)
	{
		base.Initialize(parameters);

		if (parameters.TryGetValue("title", out string title))
			Title = title;

		if (parameters.TryGetValue("message", out string message))
			Message = message;

		if (parameters.TryGetValue("acceptButtonTitle", out string acceptButtonTitle))
			AcceptButtonTitle = acceptButtonTitle;
		
		if (parameters.TryGetValue("declineButtonTitle", out string declineButtonTitle))
			DeclineButtonTitle = declineButtonTitle;

		if (parameters.TryGetValue("centerText", out bool centerText))
			CenterText = centerText;

		if (parameters.TryGetValue("closeWhenClickedOutside", out bool closeWhenClickedOutside))
			CloseWhenClickedOutside = closeWhenClickedOutside;

		if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<bool> taskCompletionSource))
			_taskCompletionSource = taskCompletionSource;
	}

	public override void OnNavigatedFrom(NavigationParameters parameters)
	{
		base.OnNavigatedFrom(parameters);

		if (_taskCompletionSource != null)
			_taskCompletionSource.TrySetResult(_accepted);
	}

	private async Task ExecuteAcceptCommand()
	{
		// Set before navigating back so the value is in place when OnNavigatedFrom completes the
		// task.
		_accepted = true;
		await _navigationService.GoBackAsync(null);
	}

	private async Task ExecuteDeclineCommand()
	{
		_accepted = false;
		await _navigationService.GoBackAsync(null);
	}
}
