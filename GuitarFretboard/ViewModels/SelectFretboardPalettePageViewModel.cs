/*
 * View model for a page where the user picks a fretboard palette and an inlay style. On a forward
 * arrival it snapshots the inlay settings, loads the palettes into separate system and custom
 * lists, and builds the inlay choices. When the user returns from another page with a
 * "fretboardPaletteAddedOrModified" id, it only reloads the palettes. Picking a palette stores its
 * id in settings and goes back with it. On back navigation, OnNavigatedFrom hands back the
 * selected palette if it was refreshed, and flags which inlay values differ from the snapshot.
 * _selectedFretboardPaletteNeedsRefresh links the editor return, removal and selection paths.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Resources;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels;

class SelectFretboardPalettePageViewModel : BaseViewModel
{
	readonly IFretboardPaletteService _fretboardPaletteService;
	readonly ISettingsService _settingsService;
	readonly IDialogsService _dialogsService;
	readonly IPurchaseService _purchaseService;
	IEnumerable<FretboardPaletteItem> _palettes;
	IEnumerable<FretboardPaletteItem> _customPalettes;
	bool _anyCustomPalettes;
	/// <summary>
	/// Exposed through OneDotFrets and TwoDotFrets; nothing in this class changes them.
	/// </summary>
	IEnumerable<int> _oneDotFrets = new[] { 3 };
	IEnumerable<int> _twoDotFrets = new[] { 5 };
	IEnumerable<InlaysTypeSelectable> _inlaysTypes;
	InlaysType _inlaysType;
	float _fretInlayRadius;
	/// <summary>
	/// Both initial values are captured only on a forward arrival and compared in OnNavigatedFrom
	/// to decide which change flags to pass back.
	/// </summary>
	InlaysType _initialInlaysType;
	float _initialFretInlayRadius;
	/// <summary>
	/// Set when the selected palette was edited or removed. Cleared when the user picks a palette,
	/// because that path passes the chosen palette back itself.
	/// </summary>
	bool _selectedFretboardPaletteNeedsRefresh;

	public SelectFretboardPalettePageViewModel(
		INavigationService navigationService,
		ITelemetryService telemetryService,
		IFretboardPaletteService fretboardPaletteService,
		ISettingsService settingsService,
		IDialogsService dialogsService,
		IPurchaseService purchaseService)
		: base(navigationService, telemetryService)
	{
		_fretboardPaletteService = fretboardPaletteService;
		_settingsService = settingsService;
		_dialogsService = dialogsService;
		_purchaseService = purchaseService;

		// The four palette commands use a 250 ms delay between taps. The inlay command is a plain
		// LockCommand that runs synchronously.
		CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, delayBetweenTap: 250);
		SelectFretboardPaletteCommand = new LockDelayAsyncCommand<FretboardPaletteItem>(ExecuteSelectFretboardPaletteCommand, delayBetweenTap: 250);
		AddFretboardPaletteCommand = new LockDelayAsyncCommand(ExecuteAddFretboardPaletteCommand, delayBetweenTap: 250);
		OpenContextMenuCommand = new LockDelayAsyncCommand<FretboardPaletteItem>(ExecuteOpenContextMenuCommand, delayBetweenTap: 250);
		SelectInlaysTypeCommand = new LockCommand<InlaysTypeSelectable>(ExzecuteSelectInlaysTypeCommand);
	}

	public LockDelayAsyncCommand CloseCommand { get; }

	public LockDelayAsyncCommand<FretboardPaletteItem> SelectFretboardPaletteCommand { get; }

	public LockDelayAsyncCommand<FretboardPaletteItem> OpenContextMenuCommand { get; }

	public LockDelayAsyncCommand AddFretboardPaletteCommand { get; }

	public LockCommand<InlaysTypeSelectable> SelectInlaysTypeCommand { get; }

	public override string ScreenName => "Select fretboard palette";

	public IEnumerable<FretboardPaletteItem> Palettes
	{
		get => _palettes;
		set => SetProperty(ref _palettes, value);
	}

	public IEnumerable<FretboardPaletteItem> CustomPalettes
	{
		get => _customPalettes;
		set => SetProperty(ref _customPalettes, value);
	}

	public bool AnyCustomPalettes
	{
		get => _anyCustomPalettes;
		set => SetProperty(ref _anyCustomPalettes, value);
	}

	public IEnumerable<int> OneDotFrets => _oneDotFrets;
	public IEnumerable<int> TwoDotFrets => _twoDotFrets;

	public IEnumerable<InlaysTypeSelectable> InlaysTypes
	{
		get => _inlaysTypes;
		set => SetProperty(ref _inlaysTypes, value);
	}

	public InlaysType InlaysType
	{
		get => _inlaysType;
		set => SetProperty(ref _inlaysType, value);
	}

	public float FretInlayRadius
	{
		get => _fretInlayRadius;
		set => SetProperty(ref _fretInlayRadius, value);
	}

	public override void Initialize(NavigationParameters parameters)
	{
		base.Initialize(parameters);
		// Stays true until LoadFretboardPalettes finishes and clears it.
		IsBusy = true;
	}

	public override async void OnNavigatedTo(NavigationParameters parameters)
	{
		base.OnNavigatedTo(parameters);

		// A back arrival leaves the inlay values and their snapshot untouched. Palettes reload
		// only when an added or modified palette id comes back.
		if (parameters.NavigationMode == NavigationMode.Back)
		{
			if (parameters.TryGetValue("fretboardPaletteAddedOrModified", out int fretboardPaletteId))
			{
				if (_settingsService.SelectedFretboardPaletteId == fretboardPaletteId)
				{
					// When there is a selected custom fretboard palette and we added new custom fretboard (was pro), then editted selected custom fretboard palette, we need to reopen this page and update selected fretboardpalette, otherwise when we go back it will save the one previously selected
					_selectedFretboardPaletteNeedsRefresh = true;
				}

				await LoadFretboardPalettes();
			}

			return;
		}

		// The snapshot is taken before any inlay command can run, so later choices show up as
		// differences on the way out.
		FretInlayRadius = _settingsService.FretInlayRadius;
		InlaysType = _settingsService.InlaysType;
		_initialFretInlayRadius = FretInlayRadius;
		_initialInlaysType = InlaysType;
		await LoadFretboardPalettes();
		// Runs after the palettes load and marks its selected entry from settings, not from the
		// properties above.
		LoadInlayTypes();
	}

	public override void OnNavigatedFrom(NavigationParameters parameters)
	{
		base.OnNavigatedFrom(parameters);

		if (parameters.NavigationMode == NavigationMode.Back)
		{
			if (_selectedFretboardPaletteNeedsRefresh)
			{
				// Runs when the selected custom palette was edited, or when the selected one was
				// removed and the first system palette took its place, and nothing was selected
				// since.
				FretboardPalette fretboardPalette = Palettes.Concat(CustomPalettes).First(x => x.FretboardPalette.Id == _settingsService.SelectedFretboardPaletteId).FretboardPalette;
				parameters.Add("fretboardPalette", fretboardPalette);
			}

			// Each inlay value is flagged separately against its snapshot. Telemetry is sent once
			// if either changed, as the type and the radius with two decimals, e.g. "Dots 5.00".
			if (_initialInlaysType != InlaysType)
			{
				parameters.Add("inlaysTypeChanged", true);
			}

			if (_initialFretInlayRadius != FretInlayRadius)
			{
				parameters.Add("fretInlayRadiusChanged", true);
			}

			if (_initialInlaysType != InlaysType || _initialFretInlayRadius != FretInlayRadius)
			{
				_telemetryService.TrackProperty("FretboardInlaysType", $"{InlaysType} {FretInlayRadius:N2}");
			}
		}
	}

	async Task ExecuteCloseCommand()
	{
		await _navigationService.GoBackAsync();
	}

	async Task ExecuteAddFretboardPaletteCommand()
	{
		// Free users see the warning but still go on to the editor.
		if (!_purchaseService.IsPro)
		{
			// pro
			await _dialogsService.ShowMessage("Warning", "Custom fretboard palettes are not available in the free version of the app. You won't be able to save custom fretboard palette. After closing this message you will be presented with a demo of editor available in the pro version of the app.", "OK");
		}

		_telemetryService.TrackAction("AddFretboardPalette");

		var parameters = new NavigationParameters
		{
			{ "fretboardPalette", Palettes.First().FretboardPalette },
			{ "usePaletteAsBaseForNew", true }
		};
		await _navigationService.NavigateAsync("AddOrEditFretboardPalettePage", parameters);
	}

	async Task ExecuteOpenContextMenuCommand(FretboardPaletteItem fretboardPaletteItem)
	{
		FretboardPalette fretboardPalette = fretboardPaletteItem.FretboardPalette;
		string[] actions;

		// System palettes can only serve as a base for a new palette; only custom ones can be
		// edited or removed.
		if (fretboardPalette.IsSystem)
		{
			actions = new[] { "Add new" };
		}
		else
		{
			actions = new[] { "Edit", "Remove", "Add new" };
		}

		// Any result other than the three labels, such as a dismissed list, matches neither branch
		// and nothing happens.
		string action = await _dialogsService.ShowActionList(actions);

		if (action == "Edit"
			|| action == "Add new"
			)
		{
			if (!_purchaseService.IsPro)
			{
				// pro
				await _dialogsService.ShowMessage("Warning", "Custom fretboard palettes are not available in the free version of the app. You won't be able to save custom fretboard palette. After closing this message you will be presented with a demo of editor available in the pro version of the app.", "OK");
			}

			// "Edit" passes the palette as is; "Add new" passes it with usePaletteAsBaseForNew
			// true, so the same editor page handles both.
			_telemetryService.TrackAction(action == "Add new" ? "AddFretboardPaletteBasedOn" : "EditFretboardPalette");

			var parameters = new NavigationParameters
				{
					{ "fretboardPalette", fretboardPalette },
					{ "usePaletteAsBaseForNew", action == "Add new" }
				};

			await _navigationService.NavigateAsync("AddOrEditFretboardPalettePage", parameters);
		}

		if (action == "Remove")
		{
			_telemetryService.TrackAction("RemoveFretboardPalette");

			// The selection moves to the first system palette before deletion, so the settings
			// never hold the deleted id; OnNavigatedFrom then hands that palette back.
			if (_settingsService.SelectedFretboardPaletteId == fretboardPalette.Id)
			{
				// The first system palette is selected instead and handed back on close.
				_selectedFretboardPaletteNeedsRefresh = true;
				_settingsService.SelectedFretboardPaletteId = Palettes.First().FretboardPalette.Id;
			}

			await _fretboardPaletteService.DeleteFretboardPalette(fretboardPalette.Id);
			// Reloading rebuilds both lists and AnyCustomPalettes, so the removed item disappears.
			await LoadFretboardPalettes();
		}
	}

	async Task ExecuteSelectFretboardPaletteCommand(FretboardPaletteItem paletteItem)
	{
		FretboardPalette fretboardPalette = paletteItem.FretboardPalette;

		// For pro users LoadFretboardPalettes has already cleared IsPro on every palette, so only
		// free users are sent to the upgrade popup here.
		if (fretboardPalette.IsPro && !_purchaseService.IsPro)
		{
			var parameters = new NavigationParameters
			{
				{ "message", $"This fretboard palette is not available in the free version of the app. Please upgrade to get access to all pro fretboard palettes and to be able to add unlimited number of custom fretboard palettes" },
				{ NavigatedFromScreenName, ScreenName }
			};

			await _navigationService.NavigateAsync("UpgradePopup", parameters);
			return;
		}

		if (fretboardPalette.IsSystem)
		{
			_telemetryService.TrackProperty("SystemFretboardPaletteSelected", fretboardPalette.SystemName);
		}
		else
		{
			_telemetryService.TrackAction("FretboardPaletteSelected");
		}

		// Cleared because this path passes the chosen palette back in navParameters.
		_selectedFretboardPaletteNeedsRefresh = false;
		_settingsService.SelectedFretboardPaletteId = fretboardPalette.Id;

		var navParameters = new NavigationParameters
		{
			{ "fretboardPalette", fretboardPalette }
		};

		await _navigationService.GoBackAsync(navParameters);
	}

	void ExzecuteSelectInlaysTypeCommand(InlaysTypeSelectable inlaysType)
	{
		// Marks the tapped entry selected and clears all others.
		InlaysTypes.ForEach(x => x.IsSelected = x == inlaysType);

		// The view properties and the settings are both updated at once. The change persists
		// immediately and OnNavigatedFrom compares the properties with the snapshot.
		InlaysType = inlaysType.InlaysType;
		FretInlayRadius = inlaysType.FretInlayRadius;
		_settingsService.InlaysType = inlaysType.InlaysType;
		_settingsService.FretInlayRadius = inlaysType.FretInlayRadius;
	}

	async Task LoadFretboardPalettes()
	{
		// The gauge set follows the equal-gauge setting. Each item below builds its preview
		// strings for 6 strings with these gauges.
		var gauges = _settingsService.IsAllStringsSameGauge ? AppConstants.StringsEqualGauges : AppConstants.StringsGauges;
		IEnumerable<FretboardPalette> fretboardPalettes = await _fretboardPaletteService.GetFretboardPalettes();

		// This mutates the palette objects returned by the service, not copies made here.
		if (_purchaseService.IsPro)
		{
			// pro
			// To let setting page know that all pro items are free now
			fretboardPalettes.ForEach(x => x.IsPro = false);
		}

		// System and custom palettes are each sorted by Order. ToList materializes them, so items
		// and their strings are built once instead of on every enumeration.
		Palettes = fretboardPalettes
			.Where(x => x.IsSystem)
			.OrderBy(x => x.Order)
			.Select(x =>
			{
				var fretboardPalette = new FretboardPaletteItem
				{
					FretboardPalette = x
				};

				fretboardPalette.UpdateFretboardStrings(6, gauges);

				return fretboardPalette;
			})
			.ToList();

		var customPalettes = fretboardPalettes
			.Where(x => !x.IsSystem)
			.OrderBy(x => x.Order)
			.Select(x =>
			{
				var fretboardPalette = new FretboardPaletteItem
				{
					FretboardPalette = x
				};

				fretboardPalette.UpdateFretboardStrings(6, gauges);

				return fretboardPalette;
			})
			.ToList();

		// Computed from the materialized list so the view can tell when the custom section is
		// empty.
		AnyCustomPalettes = customPalettes.Any();
		CustomPalettes = customPalettes;

		// Ends the busy state set in Initialize; reloads reach this too.
		IsBusy = false;
	}

	void LoadInlayTypes()
	{
		// Several entries share an InlaysType with different radii, e.g. Dots at 10 and at 5, so a
		// choice is identified by the type and radius together.
		var inlayTypes = new List<InlaysTypeSelectable>
		{
			new InlaysTypeSelectable{ Icon = ImageResources.None, InlaysType = InlaysType.None, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.DoubleDotVertical, InlaysType = InlaysType.Dots, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.DoubleDotVerticalSmall, InlaysType = InlaysType.Dots, FretInlayRadius = 5 },
			new InlaysTypeSelectable{ Icon = ImageResources.DoubleDotHorizontal, InlaysType = InlaysType.HorizontalDots, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.DoubleDotHorizontalSmall, InlaysType = InlaysType.HorizontalDots, FretInlayRadius = 5 },
			new InlaysTypeSelectable{ Icon = ImageResources.Thombus, InlaysType = InlaysType.Thombus, FretInlayRadius = 20 },
			new InlaysTypeSelectable{ Icon = ImageResources.ThombusSmall, InlaysType = InlaysType.Thombus, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.Trapezium, InlaysType = InlaysType.Trapezium, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.Tooth, InlaysType = InlaysType.Teeth, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.SharkTooth, InlaysType = InlaysType.SharkTeeth, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.ThombusVertical, InlaysType = InlaysType.VerticalThombus, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.RectangleVertical, InlaysType = InlaysType.Rectangle, FretInlayRadius = 10 },
			new InlaysTypeSelectable{ Icon = ImageResources.RectangleRoundedVertical, InlaysType = InlaysType.RoundedRectangle, FretInlayRadius = 10 }
		};

		// An entry is selected only when both type and radius match settings. A stored pair that
		// matches no entry, such as Dots with radius 7, leaves nothing selected.
		inlayTypes.ForEach(x => x.IsSelected = x.InlaysType == _settingsService.InlaysType && x.FretInlayRadius == _settingsService.FretInlayRadius);
		InlaysTypes = inlayTypes;
	}
}
