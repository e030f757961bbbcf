/*
 * Backs a page that creates or edits a fretboard color palette, with a live preview fretboard and
 * an HSV color picker. Each color lives in a ColorSetting keyed by SystemName. Picker edits flow
 * from the Hue/Saturation/Value/Alpha setters through ApplyColorToPalette into the current
 * setting, and then through ApplyColorSettingToFretboard into the preview properties.
 * Initialize(parameters) builds the preview strings and, when a palette is passed, seeds every
 * setting from it. Returning from the number picker rebuilds the preview strings, and accepting
 * copies all settings into a palette that is added or updated, for pro users only.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels
{
	internal class AddOrEditFretboardPalettePageViewModel : BaseViewModel
	{
		#region Private fields

		private readonly IFretboardPaletteService _fretboardPaletteService;
		private readonly IPurchaseService _purchaseService;
		private readonly ISettingsService _settingsService;

		/// <summary>
		/// Holds the palette being edited and stays null when creating one; ExecuteAcceptCommand
		/// uses that null check to choose between update and add.
		/// </summary>
		private FretboardPalette _fretboardPalette;
		private bool _isEditMode;

		private Color _backgroundColor;
		private Color _fretboardColor;
		private Color _fretNumberColor;
		private Color _sideDotColor;
		private Color _fretDotColor;
		private Color _nutColor;
		private Color _fretColor;
		/// <summary>
		/// These five colors have no public property; ApplyColorSettingToFretboard writes them, and
		/// ExecuteAcceptCommand reads them when saving.
		/// </summary>
		private Color _fretMarkerColor;
		private Color _textColor;
		private Color _textBackgroundColor;
		private Color _barColor;
		private Color _mutedStringIndicatorColor;

		/// <summary>
		/// Choices passed to the number-of-strings popup; each value comes from incrementing the
		/// index that CreateMany supplies.
		/// </summary>
		private IEnumerable<int> _numberOfStringsOptions = IEnumerableExtensions.CreateMany(i => ++i, AppConstants.MaxNumberOfStrings);

		private int _numberOfStrings;
		private List<FretboardString> _fretboardStrings;
		private IEnumerable<Bar> _bars;

		/// <summary>
		/// Components of the picker color; SelectedColor is rebuilt from all four, so each setter
		/// raises it.
		/// </summary>
		private float _hue;
		private float _saturation;
		private float _value;
		private float _alpha;

		private Color _lastSelectedColor;
		private bool _colorPickerMode;
		/// <summary>
		/// Setting that picker changes are written to. It stays null until a picker is opened, so
		/// ApplyColorToPalette does nothing during construction.
		/// </summary>
		private ColorSetting _currentColorSetting;

		private InlaysType _inlaysType;
		private float _fretInlayRadius;

		#endregion

		#region Constructors

		public AddOrEditFretboardPalettePageViewModel(INavigationService navigationService, ITelemetryService telemetryService,
			IFretboardPaletteService fretboardPaletteService, IPurchaseService purchaseService,
			ISettingsService settingsService)
			: base(navigationService, telemetryService)
		{
			_fretboardPaletteService = fretboardPaletteService;
			_purchaseService = purchaseService;
			_settingsService = settingsService;

			// Runs before the commands exist and before any navigation parameters arrive; it
			// creates ColorSettings and Markers, which Initialize(parameters) and the color
			// handlers assume are present.
			Initialize();

			CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand);
			AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
			SelectColorCommand = new LockCommand<Color>(ExecuteSelectColorCommand);
			CloseColorPickerCommand = new LockCommand(ExecuteCloseColorPickerCommand);
			OpenColorPickerCommand = new LockCommand<ColorSetting>(ExecuteOpenColorPickerCommand);
			ExpandGroupColorSettingCommand = new LockCommand<GroupColorSetting>(ExecuteExpandGroupColorSettingCommand);
			SelectNumberOfStringsCommand = new LockDelayAsyncCommand(ExecuteSelectNumberOfStringsCommand);
		}

		#endregion

		#region Commands

		public LockDelayAsyncCommand CloseCommand { get; }

		public LockDelayAsyncCommand AcceptCommand { get; }

		public LockCommand<Color> SelectColorCommand { get; }

		public LockCommand CloseColorPickerCommand { get; }

		public LockCommand<ColorSetting> OpenColorPickerCommand { get; }

		public LockCommand<GroupColorSetting> ExpandGroupColorSettingCommand { get; }

		public LockDelayAsyncCommand SelectNumberOfStringsCommand { get; }

		#endregion

		#region Public properties

		public IEnumerable<ColorSetting> ColorSettings { get; private set; }

		public List<FretboardString> FretboardStrings
		{
			get => _fretboardStrings;
			set => SetProperty(ref _fretboardStrings, value);
		}

		public IEnumerable<Bar> Bars
		{
			get => _bars;
			set => SetProperty(ref _bars, value);
		}

		public IEnumerable<Marker> Markers { get; private set; }

		public override string ScreenName => "Add or edit fretboard palette";

		public int NumberOfStrings
		{
			get => _numberOfStrings;
			set => SetProperty(ref _numberOfStrings, value);
		}

		/// <summary>
		/// Computed on every read; alpha is applied after the HSV conversion, so transparency is
		/// kept separate from the three HSV components.
		/// </summary>
		public Color SelectedColor => Color.FromHsv(Hue, Saturation, Value).WithAlpha(Alpha);

		public Color LastSelectedColor
		{
			get => _lastSelectedColor;
			set => SetProperty(ref _lastSelectedColor, value);
		}

		public bool IsEditMode
		{
			get => _isEditMode;
			set => SetProperty(ref _isEditMode, value);
		}

		public float Hue
		{
			get => _hue;
			set
			{
				// Only a real change reapplies the color, so assigning the same value again leaves
				// the palette untouched. ApplyColorToPalette then pushes the combined color into
				// the current setting.
				if (SetProperty(ref _hue, value))
				{
					RaisePropertyChanged(nameof(SelectedColor));
					ApplyColorToPalette();
				}
			}
		}

		public float Saturation
		{
			get => _saturation;
			set
			{
				if (SetProperty(ref _saturation, value))
				{
					RaisePropertyChanged(nameof(SelectedColor));
					ApplyColorToPalette();
				}
			}
		}

		public float Value
		{
			get => _value;
			set
			{
				if (SetProperty(ref _value, value))
				{
					RaisePropertyChanged(nameof(SelectedColor));
					ApplyColorToPalette();
				}
			}
		}

		public float Alpha
		{
			get => _alpha;
			set
			{
				if (SetProperty(ref _alpha, value))
				{
					RaisePropertyChanged(nameof(SelectedColor));
					ApplyColorToPalette();
				}
			}
		}

		public Color BackgroundColor
		{
			get => _backgroundColor;
			set => SetProperty(ref _backgroundColor, value);
		}

		public Color FretboardColor
		{
			get => _fretboardColor;
			set => SetProperty(ref _fretboardColor, value);
		}

		public Color FretNumberColor
		{
			get => _fretNumberColor;
			set => SetProperty(ref _fretNumberColor, value);
		}

		public Color SideDotColor
		{
			get => _sideDotColor;
			set => SetProperty(ref _sideDotColor, value);
		}

		public Color FretDotColor
		{
			get => _fretDotColor;
			set => SetProperty(ref _fretDotColor, value);
		}

		public Color NutColor
		{
			get => _nutColor;
			set => SetProperty(ref _nutColor, value);
		}

		public Color FretColor
		{
			get => _fretColor;
			set => SetProperty(ref _fretColor, value);
		}

		public bool ColorPickerMode
		{
			get => _colorPickerMode;
			set => SetProperty(ref _colorPickerMode, value);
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

		#endregion

		#region Public methods

		public override void Initialize(NavigationParameters parameters)
		{
			base.Initialize(parameters);

			InlaysType = _settingsService.InlaysType;
			FretInlayRadius = _settingsService.FretInlayRadius;
			// The gauge table is indexed by string position, so its length must cover the preview
			// string count.
			var gauges = _settingsService.IsAllStringsSameGauge ? AppConstants.StringsEqualGauges : AppConstants.StringsGauges;
			FretboardStrings = IEnumerableExtensions.CreateMany(i => new FretboardString { IsVisible = true, Gauge = gauges[i] }, _settingsService.EditFretboardPalettePreviewNumberOfStrings).ToList();
			// The last preview string shows the muted cross and dashed style, which gives the
			// muted-string indicator color a visible target.
			var lastString = FretboardStrings.Last();
			lastString.IsMutedCrossVisible = true;
			lastString.IsDashed = true;
			// A single sample barre at fret 2 starting at string 0. EndString is capped at 4 and
			// at the last string index: 6 strings give 4, and 3 strings give 2.
			Bars = new[]
			{
				new Bar { IsVisible = true, Fret = 2, StartString = 0, EndString = System.Math.Min(4, _settingsService.EditFretboardPalettePreviewNumberOfStrings - 1) }
			};

			// Without a palette parameter the page stays in add mode and no setting is seeded
			// here.
			if (parameters.TryGetValue("fretboardPalette", out FretboardPalette fretboardPalette))
			{
				// With usePaletteAsBaseForNew true, the palette only seeds the colors;
				// _fretboardPalette stays null, so accepting adds a new palette instead of
				// updating this one.
				if (!parameters.TryGetValue("usePaletteAsBaseForNew", out bool usePaletteAsBaseForNew) || !usePaletteAsBaseForNew)
				{
					_fretboardPalette = fretboardPalette;
					IsEditMode = true;
				}

				SetColorSetting("BackgroundColor", fretboardPalette.BackgroundColor);
				SetColorSetting("FretboardColor", fretboardPalette.FretboardColor);
				SetColorSetting("FretNumberColor", fretboardPalette.FretNumberColor);
				SetColorSetting("SideDotColor", fretboardPalette.SideDotColor);
				SetColorSetting("FretDotColor", fretboardPalette.FretDotColor);
				SetColorSetting("NutColor", fretboardPalette.NutColor);
				// The strings group entry takes the first string's color, and then each per-string
				// entry gets its own color.
				SetColorSetting("StringsColor", fretboardPalette.StringColors.First());
				SetStringColorsSetting(fretboardPalette.StringColors);
				SetColorSetting("FretColor", fretboardPalette.FretColor);
				SetColorSetting("TextColor", fretboardPalette.TextColor);
				SetColorSetting("TextBackgroundColor", fretboardPalette.TextBackgroundColor);
				SetColorSetting("FretMarkerColor", fretboardPalette.FretMarkerColor);
				SetColorSetting("BarreColor", fretboardPalette.BarColor);
				SetColorSetting("MutedStringIndicatorColor", fretboardPalette.MutedStringIndicatorColor);
				LastSelectedColor = fretboardPalette.FretboardColor;
				// Pushes every seeded color into the preview. The strings group recurses into each
				// per-string entry, and the notification that follows refreshes strings that were
				// changed in place.
				ColorSettings.ForEach(ApplyColorSettingToFretboard);
				RaisePropertyChanged(nameof(FretboardStrings));
			}
		}

		public override void OnNavigatedTo(NavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// Handled only on back navigation from the number picker opened by
			// ExecuteSelectNumberOfStringsCommand; its tag comes back in returnBackObject.
			if (parameters.NavigationMode == NavigationMode.Back && parameters.TryGetValue("number", out int number) && parameters.TryGetValue("returnBackObject", out string returnBackObject) && returnBackObject == "numberOfStringsPicker")
			{
				// The count is persisted so that the next Initialize builds the same number of
				// preview strings.
				_settingsService.EditFretboardPalettePreviewNumberOfStrings = number;
				// Same cap as in Initialize: choosing 4 strings gives an EndString of 3.
				Bars.First().EndString = System.Math.Min(4, number - 1);
				var gauges = _settingsService.IsAllStringsSameGauge ? AppConstants.StringsEqualGauges : AppConstants.StringsGauges;
				// The strings are rebuilt rather than resized, so their colors are copied back
				// from the per-string settings below.
				var strings = IEnumerableExtensions.CreateMany(i => new FretboardString { IsVisible = true, Gauge = gauges[i] }, number).ToList();
				var groupSetting = (GroupColorSetting)ColorSettings.First(x => x.SystemName == "StringsColor");
				foreach (var setting in groupSetting.Colors)
				{
					if (setting.SystemName.StartsWith("StringColor"))
					{
						// StringColor5 yields index 4. Entries beyond the new count are skipped
						// but keep their color, both for saving and for a later, larger count.
						var stringIndex = int.Parse(setting.SystemName.Substring("StringColor".Length)) - 1;
						if (stringIndex < strings.Count)
						{
							strings[stringIndex].Color = setting.Color;
						}
					}
				}

				var lastString = strings.Last();
				lastString.IsMutedCrossVisible = true;
				// The new last string takes the muted flags and the stored indicator color, which
				// would otherwise be lost along with the old string objects.
				lastString.MutedCrossColor = _mutedStringIndicatorColor;
				lastString.IsDashed = true;

				FretboardStrings = strings;
				NumberOfStrings = number;
			}
		}

		#endregion

		#region Private methods

		private async Task ExecuteAcceptCommand()
		{
			// Non-pro users are sent to the upgrade popup, and nothing is saved.
			if (_purchaseService.IsPro == false)
			{
				var parameters = new NavigationParameters
				{
					{ "message", "Custom fretboard palettes can't be added or edited in the free version of the app. Please upgrade to get access to all pro fretboard palettes and to be able to add unlimited number of custom fretboard palettes" },
					{ NavigatedFromScreenName, ScreenName }
				};

				await _navigationService.NavigateAsync("UpgradePopup", parameters);
				return;
			}

			// Decided from _fretboardPalette rather than IsEditMode; Initialize sets both
			// together.
			bool isEditMode = _fretboardPalette != null;
			if (!isEditMode) _fretboardPalette = new FretboardPalette();

			_fretboardPalette.BackgroundColor = BackgroundColor;
			_fretboardPalette.FretboardColor = FretboardColor;
			_fretboardPalette.FretNumberColor = FretNumberColor;
			_fretboardPalette.SideDotColor = SideDotColor;
			_fretboardPalette.FretDotColor = FretDotColor;
			_fretboardPalette.NutColor = NutColor;
			_fretboardPalette.FretColor = FretColor;
			_fretboardPalette.TextColor = _textColor;
			_fretboardPalette.TextBackgroundColor = _textBackgroundColor;
			_fretboardPalette.FretMarkerColor = _fretMarkerColor;
			_fretboardPalette.BarColor = _barColor;
			_fretboardPalette.MutedStringIndicatorColor = _mutedStringIndicatorColor;
			var groupSetting = (GroupColorSetting)ColorSettings.First(x => x.SystemName == "StringsColor");
			// Takes every per-string entry in the group, not just the strings shown in the
			// preview.
			_fretboardPalette.StringColors = groupSetting.Colors.Select(x => x.Color).ToList();

			if (isEditMode)
			{
				await _fretboardPaletteService.UpdateFretboardPalette(_fretboardPalette);
			}
			else
			{
				await _fretboardPaletteService.AddFretboardPalette(_fretboardPalette);
			}

			_telemetryService.TrackAction("FretboardPaletteAddedOrEdited");

			// The previous page receives the palette Id, which identifies the palette that
			// changed.
			var backParameters = new NavigationParameters { { "fretboardPaletteAddedOrModified", _fretboardPalette.Id } };
			await _navigationService.GoBackAsync(backParameters);
		}

		private async Task ExecuteCloseCommand()
		{
			await _navigationService.GoBackAsync();
		}

		private void ExecuteSelectColorCommand(Color color)
		{
			SetColor(color);
		}

		private void ExecuteCloseColorPickerCommand(object obj)
		{
			// Keeps the picked color in LastSelectedColor before the picker is hidden.
			LastSelectedColor = SelectedColor;
			ColorPickerMode = false;
		}

		private void ExecuteOpenColorPickerCommand(ColorSetting colorSetting)
		{
			// Assigned before SetColor, so each HSV component that differs reapplies an
			// intermediate color to this setting. For the strings group, that overwrites every
			// per-string entry with the group color.
			_currentColorSetting = colorSetting;
			SetColor(colorSetting.Color);
			ColorPickerMode = true;
		}

		private void ExecuteExpandGroupColorSettingCommand(GroupColorSetting setting)
		{
			setting.IsExpanded = !setting.IsExpanded;
		}

		private async Task ExecuteSelectNumberOfStringsCommand()
		{
			// The tag is echoed back on return and matched in OnNavigatedTo; rows and columns are
			// both set to 4 for the popup layout.
			var parameters = new NavigationParameters
			{
				{ "returnBackObject", "numberOfStringsPicker" },
				{ "numbers", _numberOfStringsOptions },
				{ "rows", 4 },
				{ "columns", 4 },
				{ NavigatedFromScreenName, ScreenName }
			};
			await _navigationService.NavigateAsync("SelectNumberPopup", parameters);
		}

		private void ApplyColorToPalette()
		{
			// Null until a picker is opened, which covers the SetColor call made during
			// construction.
			if (_currentColorSetting == null) return;
			_currentColorSetting.Color = SelectedColor;
			if (_currentColorSetting is GroupColorSetting groupColorSetting)
			{
				// A group color change overwrites the color of each per-string entry.
				groupColorSetting.Colors.ForEach(x => x.Color = SelectedColor);
			}

			ApplyColorSettingToFretboard(_currentColorSetting);
			// The string objects are changed in place, so the list is announced again for the
			// preview to redraw.
			RaisePropertyChanged(nameof(FretboardStrings));
		}

		private void Initialize()
		{
			// Written to the field directly, so no change notification is raised during
			// construction.
			_numberOfStrings = _settingsService.EditFretboardPalettePreviewNumberOfStrings;

			// Runs before ColorSettings exists. It works only because _currentColorSetting is
			// still null, so ApplyColorToPalette returns before touching ColorSettings.
			SetColor(Colors.White);

			// SystemName values are the keys used by SetColorSetting, ApplyColorSettingToFretboard
			// and the StringColor index parsing, so they must match those literals exactly.
			ColorSettings = new List<ColorSetting>
			{
				new ColorSetting { Name = "Background color", SystemName = "BackgroundColor" },
				new ColorSetting { Name = "Fretboard color", SystemName = "FretboardColor" },
				new ColorSetting { Name = "Fret number color", SystemName = "FretNumberColor" },
				new ColorSetting { Name = "Side dot color", SystemName = "SideDotColor" },
				new ColorSetting { Name = "Fret inlay color", SystemName = "FretDotColor" },
				new ColorSetting { Name = "Nut color", SystemName = "NutColor" },
				new GroupColorSetting
				{
					Name = "Strings color", SystemName = "StringsColor", Colors = IEnumerableExtensions.CreateMany(i => new ColorSetting
					{
						Name = $"String {i + 1}", SystemName = $"StringColor{i + 1}"
					}, AppConstants.MaxNumberOfStrings)
				},
				new ColorSetting { Name = "Fret color", SystemName = "FretColor" },
				new ColorSetting { Name = "Fret mask color", SystemName = "FretMarkerColor" },
				new ColorSetting { Name = "Text color", SystemName = "TextColor" },
				new ColorSetting { Name = "Text background color", SystemName = "TextBackgroundColor" },
				new ColorSetting { Name = "Barre color", SystemName = "BarreColor" },
				new ColorSetting { Name = "Muted string indicator color", SystemName = "MutedStringIndicatorColor" },
			};

			// Sample marker whose text and text background preview the TextColor and
			// TextBackgroundColor settings.
			Markers = new List<Marker> { new Marker { IsVisible = true, Background = MarkerBackgroundType.None, IsTextBackground = true, Text = "T", Fret = 1, String = 2 } };
		}

		private void ApplyColorSettingToFretboard(ColorSetting colorSetting)
		{
			// Settings backed by a public property go through it to raise change notification. The
			// others update a field plus the sample marker, bar or last string, and then raise
			// that collection.
			switch (colorSetting.SystemName)
			{
				case "BackgroundColor": BackgroundColor = colorSetting.Color; break;
				case "FretboardColor": FretboardColor = colorSetting.Color; break;
				case "FretNumberColor": FretNumberColor = colorSetting.Color; break;
				case "SideDotColor": SideDotColor = colorSetting.Color; break;
				case "FretDotColor": FretDotColor = colorSetting.Color; break;
				case "NutColor": NutColor = colorSetting.Color; break;
				case "FretColor": FretColor = colorSetting.Color; break;
				case "FretMarkerColor": _fretMarkerColor = colorSetting.Color; break;
				case "TextColor":
					_textColor = colorSetting.Color;
					Markers.First().TextColor = colorSetting.Color;
					RaisePropertyChanged(nameof(Markers));
					break;
				case "TextBackgroundColor":
					_textBackgroundColor = colorSetting.Color;
					Markers.First().TextBackgroundColor = colorSetting.Color;
					RaisePropertyChanged(nameof(Markers));
					break;
				case "BarreColor":
					_barColor = colorSetting.Color;
					Bars.First().Color = colorSetting.Color;
					RaisePropertyChanged(nameof(Bars));
					break;
				case "MutedStringIndicatorColor":
					_mutedStringIndicatorColor = colorSetting.Color;
					FretboardStrings.Last().MutedCrossColor = colorSetting.Color;
					RaisePropertyChanged(nameof(FretboardStrings));
					break;
			}

			// Per-string entries map by number, so StringColor2 gives index 1; entries beyond the
			// current preview strings are ignored.
			if (colorSetting.SystemName.StartsWith("StringColor"))
			{
				var stringIndex = int.Parse(colorSetting.SystemName.Substring("StringColor".Length)) - 1;
				if (stringIndex < FretboardStrings.Count)
				{
					FretboardStrings[stringIndex].Color = colorSetting.Color;
				}
			}

			// The group name "StringsColor" does not start with "StringColor", so it skips the
			// index parse above and recurses into each child here.
			if (colorSetting.SystemName == "StringsColor" && colorSetting is GroupColorSetting groupColorSetting)
			{
				foreach (var colorSetting2 in groupColorSetting.Colors)
				{
					ApplyColorSettingToFretboard(colorSetting2);
				}
			}
		}

		private void SetColorSetting(string systemName, Color color)
		{
			// First throws when no setting has that SystemName, so callers must use the names
			// defined in Initialize.
			ColorSettings.First(x => x.SystemName == systemName).Color = color;
		}

		private void SetStringColorsSetting(IEnumerable<Color> colors)
		{
			var groupSetting = (GroupColorSetting)ColorSettings.First(x => x.SystemName == "StringsColor");

			// Always reads AppConstants.MaxNumberOfStrings colors, so a shorter colors sequence
			// makes ElementAt throw.
			for (int j = 0; j < AppConstants.MaxNumberOfStrings; j++)
			{
				groupSetting.Colors.ElementAt(j).Color = colors.ElementAt(j);
			}
		}

		private void SetColor(Color color)
		{
			// Each setter fires only on change and then calls ApplyColorToPalette. With a current
			// setting, the color can be applied up to four times, and only the last application
			// has all components set.
			Hue = color.GetHue();
			Saturation = color.GetSaturationOfHSV();
			Value = color.GetValueOfHSV();
			Alpha = color.Alpha;
		}

		#endregion
	}
}
