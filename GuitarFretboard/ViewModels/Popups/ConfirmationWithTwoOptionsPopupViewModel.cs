/*
 * Shows a popup with a message, two accept buttons and a decline button, and reports which one was
 * chosen through a TaskCompletionSource that the caller passes in. Initialize copies the texts,
 * the layout flags and the completion source out of the navigation parameters. Each command
 * records its choice in _confirmationResult and navigates back. OnNavigatedFrom then completes the
 * caller's task with whatever was recorded. Because the result starts as Decline, leaving the
 * popup without pressing a button reports Decline.
 */
using System.Threading.Tasks;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

/// <summary>
/// Represents the ConfirmationWithTwoOptionsPopup Page's ViewModel.
/// </summary>
internal class ConfirmationWithTwoOptionsPopupViewModel : BaseViewModel
{
	#region Fields

	private string _message = null!;
	private string _accept1ButtonTitle = null!;
	private string _accept2ButtonTitle = null!;
	private string _declineButtonTitle = null!;
	private bool _closeWhenClickedOutside;
	private bool _centerText;

	/// <summary>
	/// Null until Initialize finds a "taskCompletionSource" parameter; without one, the choice is
	/// still recorded but never reported to anyone.
	/// </summary>
	private TaskCompletionSource<ConfirmationResult>? _taskCompletionSource;
	/// <summary>
	/// Starts as Decline so that any exit that skips all three commands still reports a defined
	/// answer.
	/// </summary>
	private ConfirmationResult _confirmationResult = ConfirmationResult.Decline;

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfirmationWithTwoOptionsPopupViewModel"/> class.
	/// </summary>
	/// <param name="navigationService">The navigation service.</param>
	/// <param name="telemetryService">The telemetry service.</param>
	public ConfirmationWithTwoOptionsPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService) : base(navigationService, telemetryService)
	{
		Accept1Command = new LockDelayAsyncCommand(ExecuteAccept1Command);
		Accept2Command = new LockDelayAsyncCommand(ExecuteAccept2Command);
		DeclineCommand = new LockDelayAsyncCommand(ExecuteDeclineCommand);
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets the Accept1 AsyncCommand.
	/// </summary>
	public LockDelayAsyncCommand Accept1Command { get; }

	/// <summary>
	/// Gets the Accept2 AsyncCommand.
	/// </summary>
	public LockDelayAsyncCommand Accept2Command { get; }

	/// <summary>
	/// Gets the Decline AsyncCommand.
	/// </summary>
	public LockDelayAsyncCommand DeclineCommand { get; }

	/// <summary>
	/// Screen events are not tracked for this popup, so the screen name is supplied but not sent as
	/// a screen event.
	/// </summary>
	public override string ScreenName => "Confirmation with two options popup";
	public override bool TrackScreenEvent => false;

	public string Message
	{
		get => _message;
		set => SetProperty(ref _message, value);
	}

	public string Accept1ButtonTitle
	{
		get => _accept1ButtonTitle;
		set => SetProperty(ref _accept1ButtonTitle, value);
	}

	public string Accept2ButtonTitle
	{
		get => _accept2ButtonTitle;
		set => SetProperty(ref _accept2ButtonTitle, value);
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

	#endregion

	#region Methods

	/// <summary>
	/// Every key is optional: a missing key leaves its property unchanged, so a button title that
	/// is not supplied stays null. The completion source has to arrive here for any command's
	/// choice to reach the caller.
	/// </summary>
	public override void Initialize(NavigationParameters parameters)
	{
		base.Initialize(parameters);

		if (parameters.TryGetValue("title", out string? title))
		{
			Title = title;
		}

		if (parameters.TryGetValue("message", out string? message))
		{
			Message = message;
		}

		if (parameters.TryGetValue("accept1ButtonTitle", out string? accept1ButtonTitle))
		{
			Accept1ButtonTitle = accept1ButtonTitle;
		}

		if (parameters.TryGetValue("accept2ButtonTitle", out string? accept2ButtonTitle))
		{
			Accept2ButtonTitle = accept2ButtonTitle;
		}

		if (parameters.TryGetValue("declineButtonTitle", out string? declineButtonTitle))
		{
			DeclineButtonTitle = declineButtonTitle;
		}

		if (parameters.TryGetValue("centerText", out bool centerText))
		{
			CenterText = centerText;
		}

		if (parameters.TryGetValue("closeWhenClickedOutside", out bool closeWhenClickedOutside))
		{
			CloseWhenClickedOutside = closeWhenClickedOutside;
		}

		if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<ConfirmationResult> taskCompletionSource))
		{
			_taskCompletionSource = taskCompletionSource;
		}
	}

	/// <summary>
	/// Completes the caller's task on every navigation away, whatever the navigation mode.
	/// TrySetResult keeps the first result if the task is already complete, rather than throwing.
	/// </summary>
	public override void OnNavigatedFrom(NavigationParameters parameters)
	{
		base.OnNavigatedFrom(parameters);

		// In case if the page was popped using the hardware back button
		_taskCompletionSource?.TrySetResult(_confirmationResult);
	}

	/// <summary>
	/// The choice is stored before navigating back, so it is already in place when OnNavigatedFrom
	/// reads _confirmationResult.
	/// </summary>
	private async Task ExecuteAccept1Command()
	{
		_confirmationResult = ConfirmationResult.Accept1;

		await _navigationService.GoBackAsync();
	}

	/// <summary>
	/// Same pattern as Accept1, reporting Accept2 instead.
	/// </summary>
	private async Task ExecuteAccept2Command()
	{
		_confirmationResult = ConfirmationResult.Accept2;

		await _navigationService.GoBackAsync();
	}

	/// <summary>
	/// Sets Decline explicitly, replacing any value stored earlier, so the decline button reports
	/// Decline.
	/// </summary>
	private async Task ExecuteDeclineCommand()
	{
		_confirmationResult = ConfirmationResult.Decline;

		await _navigationService.GoBackAsync();
	}

	#endregion
}
