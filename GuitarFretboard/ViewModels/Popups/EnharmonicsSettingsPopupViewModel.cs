/*
 * Lets the user toggle two enharmonic-correction settings, reading and writing them directly on
 * the settings service, and tells the previous page which settings changed. The constructor
 * snapshots both values. On back navigation, OnNavigatedFrom compares the current values with that
 * snapshot and adds one flag for each setting that differs.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

/// <summary>
/// Represents the EnharmonicsSettingsPopup Page's ViewModel.
/// </summary>
internal class EnharmonicsSettingsPopupViewModel : BaseViewModel
{
	#region Fields

	private readonly ISettingsService _settingsService;

	/// <summary>
	/// Baseline for OnNavigatedFrom. If a setting is toggled off and then on again, it compares
	/// equal and no flag is added.
	/// </summary>
	private readonly bool _initialIsCorrectIntervalsEnharmonics;
	private readonly bool _initialIsCorrectNotesEnharminics;

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="EnharmonicsSettingsPopupViewModel"/> class.
	/// </summary>
	/// <param name="navigationService">The navigation service.</param>
	/// <param name="telemetryService">The telemetry service.</param>
	/// <param name="settingsService">The settings service.</param>
	public EnharmonicsSettingsPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService) : base(navigationService, telemetryService)
	{
		_settingsService = settingsService;

		_initialIsCorrectIntervalsEnharmonics = _settingsService.IsCorrectIntervalsEnharmonics;
		_initialIsCorrectNotesEnharminics = _settingsService.IsCorrectNotesEnharmonics;
	}
	#endregion

	public override string ScreenName => "Enharmonics settings popup";

	#region Properties

	public bool IsCorrectIntervalsEnharmonics
	{
		get => _settingsService.IsCorrectIntervalsEnharmonics;
		// Writes straight through to the settings service without a local copy, and records a
		// telemetry property on every assignment, including one that leaves the value unchanged.
		set
		{
			_settingsService.IsCorrectIntervalsEnharmonics = value;

			_telemetryService.TrackProperty(nameof(IsCorrectIntervalsEnharmonics), value.ToString());
		}
	}

	public bool IsCorrectNotesEnharmonics
	{
		get => _settingsService.IsCorrectNotesEnharmonics;
		set
		{
			_settingsService.IsCorrectNotesEnharmonics = value;

			_telemetryService.TrackProperty(nameof(IsCorrectNotesEnharmonics), value.ToString());
		}
	}

	#endregion

	#region Methods

	public override void OnNavigatedFrom(NavigationParameters parameters)
	{
		base.OnNavigatedFrom(parameters);

		// Flags are added only when going back, and only for a setting that differs from its
		// snapshot. A flag's value is always true; an unchanged setting simply has no key.
		if (parameters.NavigationMode == NavigationMode.Back)
		{
			if (_initialIsCorrectIntervalsEnharmonics != IsCorrectIntervalsEnharmonics)
			{
				parameters.Add("isCorrectIntervalsEnharmonicsChanged", true);
			}

			if (_initialIsCorrectNotesEnharminics != IsCorrectNotesEnharmonics)
			{
				parameters.Add("isCorrectNotesEnharmonicsChanged", true);
			}
		}
	}

	#endregion
}
