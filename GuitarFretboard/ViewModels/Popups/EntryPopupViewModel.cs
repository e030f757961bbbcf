/*
 * Shows a text-entry popup and hands the entered text back to the caller through a
 * TaskCompletionSource passed in the navigation parameters. Initialize copies the texts, keyboard,
 * validators and completion source from the parameters. The accept command runs the validators
 * and, if all of them pass, marks the popup as accepted and navigates back. The decline command
 * clears that mark and navigates back. On back navigation, OnNavigatedFrom completes the caller's
 * task with the text if the popup was accepted, or with null otherwise, so a null result means the
 * user did not accept.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui;

namespace GuitarFretboard.ViewModels.Popups;

/// <summary>
/// Represents the EntryPopup Page's ViewModel.
/// </summary>
internal class EntryPopupViewModel : BaseViewModel
{
	#region Fields

	private readonly IDialogsService _dialogsService;

	private string _description = null!;
	private string _acceptButtonTitle = null!;
	private string _declineButtonTitle = null!;
	private bool _closeWhenClickedOutside;
	/// <summary>
	/// A null result means the popup was declined or dismissed. A string, possibly empty, means it
	/// was accepted.
	/// </summary>
	private TaskCompletionSource<string?>? _taskCompletionSource;
	/// <summary>
	/// Stays false unless the accept command passes validation, so leaving by the back button
	/// reports null.
	/// </summary>
	private bool _accepted;
	private IEnumerable<ITextValidator>? _validators;
	/// <summary>
	/// Starts empty, so a caller that passes no "text" gets an empty entry and never a null Text.
	/// </summary>
	private string _text = string.Empty;

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="EntryPopupViewModel"/> class.
	/// </summary>
	/// <param name="navigationService">The navigation service.</param>
	/// <param name="telemetryService">The telemetry service.</param>
	/// <param name="dialogsService">The dialogs service.</param>
	public EntryPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService, IDialogsService dialogsService) : base(navigationService, telemetryService)
	{
		_dialogsService = dialogsService;

		AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
		DeclineCommand = new LockDelayAsyncCommand(ExecuteDeclineCommand);
	}
	#endregion

	#region Properties

	/// <summary>
	/// Gets the Accept AsyncCommand.
	/// </summary>
	public LockDelayAsyncCommand AcceptCommand { get; }

	/// <summary>
	/// Gets the Decline AsyncCommand.
	/// </summary>
	public LockDelayAsyncCommand DeclineCommand { get; }

	public override string ScreenName => "Entry popup";
	public override bool TrackScreenEvent => false;

	public string Text
	{
		get => _text;
		set => SetProperty(ref _text, value);
	}

	public string Description
	{
		get => _description;
		set => SetProperty(ref _description, value);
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

	/// <summary>
	/// Assigned only from the "keyboard" parameter in Initialize. Its private setter raises no
	/// change notification.
	/// </summary>
	public Keyboard? Keyboard { get; private set; }

	#endregion

	#region Methods

	public override void Initialize(NavigationParameters parameters)
	{
		base.Initialize(parameters);

		if (parameters.TryGetValue("title", out string? title))
		{
			// A null title becomes an empty string. The other strings keep a null value if null is
			// passed.
			Title = title ?? string.Empty;
		}

		if (parameters.TryGetValue("text", out string? text))
		{
			Text = text;
		}

		if (parameters.TryGetValue("description", out string? description))
		{
			Description = description;
		}

		if (parameters.TryGetValue("acceptButtonTitle", out string? acceptButtonTitle))
		{
			AcceptButtonTitle = acceptButtonTitle;
		}

		if (parameters.TryGetValue("declineButtonTitle", out string? declineButtonTitle))
		{
			DeclineButtonTitle = declineButtonTitle;
		}

		if (parameters.TryGetValue("closeWhenClickedOutside", out bool closeWhenClickedOutside))
		{
			CloseWhenClickedOutside = closeWhenClickedOutside;
		}

		if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<string?> taskCompletionSource))
		{
			_taskCompletionSource = taskCompletionSource;
		}

		if (parameters.TryGetValue("keyboard", out Keyboard? keyboard))
		{
			Keyboard = keyboard;
		}

		if (parameters.TryGetValue("validators", out IEnumerable<ITextValidator>? validators))
		{
			_validators = validators;
		}
	}

	public override void OnNavigatedFrom(NavigationParameters parameters)
	{
		base.OnNavigatedFrom(parameters);

		// Only back navigation completes the task, and TrySetResult leaves a task that is already
		// complete untouched. For example, accepting with Text "Open G" yields "Open G", while
		// declining with the same text yields null.
		if (parameters.NavigationMode == NavigationMode.Back)
		{
			// In case if the page was popped using the hardware back button
			_taskCompletionSource?.TrySetResult(_accepted ? Text ?? string.Empty : null);
		}
	}

	/// <summary>
	/// Validators run in order and stop at the first failure. That failure's ErrorMessage is shown,
	/// _accepted is not changed and the popup stays open. With no validators, or when all of them
	/// pass, the text is accepted.
	/// </summary>
	private async Task ExecuteAcceptCommand()
	{
		if (_validators is not null)
		{
			foreach (ITextValidator validator in _validators)
			{
				if (!validator.Validate(Text))
				{
					await _dialogsService.ShowMessage("Validation Error", validator.ErrorMessage);
					return;
				}
			}
		}

		_accepted = true;

		await _navigationService.GoBackAsync();
	}

	private async Task ExecuteDeclineCommand()
	{
		// Resets the flag so that a decline reports null even though Text may hold input.
		_accepted = false;

		await _navigationService.GoBackAsync();
	}

	#endregion
}
