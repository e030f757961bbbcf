/*
 * Backs a page that creates or edits a scale palette. The constructor builds one
 * ScalePaletteInterval per interval. Navigation parameters can load an existing palette's colors
 * and link flags into those entries, and the accept command copies them back into a palette saved
 * through the scale palette service. The Hue, Saturation, Value and Alpha properties hold the
 * picked color. Changing any of them recomputes SelectedColor and writes it into the selected
 * entry's text or background color, or into every entry when that kind of color is linked.
 * IsTextColorSelection chooses which of the two colors the picker edits, so it must be set before
 * a color is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.ViewModels
{
    internal class AddOrEditScalePalettePageViewModel : BaseViewModel
    {
        private readonly IScalePaletteService _scalePaletteService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Holds a palette only when an existing one is being edited. While it is null, accepting
        /// creates and adds a new palette; ExecuteAcceptCommand tests this field rather than
        /// IsEditMode.
        /// </summary>
        private ScalePalette _scalePalette;

        private bool _isEditMode;
        private ScalePaletteInterval _selectedScalePaletteInterval;
        private float _hue;
        private float _saturation;
        private float _value;
        private float _alpha;
        private Color _lastSelectedColor;
        private bool _isTextColorLinked;
        private bool _isTextColorSelection;
        private bool _isColorLinked;
        private IEnumerable<ScalePaletteInterval> _paletteColors;

        public AddOrEditScalePalettePageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            IScalePaletteService scalePaletteService,
            ISettingsService settingsService
            ) : base(navigationService, telemetryService)
        {
            _scalePaletteService = scalePaletteService;
            _settingsService = settingsService;

            // Builds the entry list and selects its first entry, so SelectedScalePaletteInterval
            // is non-null before any command can dereference it.
            Initialize();

            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand);
            AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
            SelectColorCommand = new LockCommand<Color>(ExecuteSelectColorCommand);
            SelectPaletteColorCommand = new LockCommand<ScalePaletteInterval>(ExecuteSelectPaletteColorCommand);
            SelectTextColorCommand = new LockCommand(ExecuteSelectTextColorCommand);
            SelectBackgroundColorCommand = new LockCommand(ExecuteSelectBackgroundColorCommand);
            LinkTextColorCommand = new LockCommand(ExecuteLinkTextColorCommand);
            LinkColorCommand = new LockCommand(ExcuteLinkColorCommand);
        }

        public LockDelayAsyncCommand CloseCommand { get; }
        public LockDelayAsyncCommand AcceptCommand { get; }
        public LockCommand<Color> SelectColorCommand { get; }
        public LockCommand<ScalePaletteInterval> SelectPaletteColorCommand { get; }
        public LockCommand SelectTextColorCommand { get; }
        public LockCommand SelectBackgroundColorCommand { get; }
        public LockCommand LinkTextColorCommand { get; }
        public LockCommand LinkColorCommand { get; }

        public override string ScreenName => "Add or edit scale palette";

        public bool IsEditMode
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        public IEnumerable<ScalePaletteInterval> PaletteColors
        {
            get => _paletteColors;
            set => SetProperty(ref _paletteColors, value);
        }

        public Color SelectedColor
        {
            // Computed on every read rather than stored. Each of the four component setters raises
            // this property's change notification so bindings refresh.
            get => Color.FromHsv(Hue, Saturation, Value).WithAlpha(Alpha);
        }

        public Color LastSelectedColor
        {
            get => _lastSelectedColor;
            set => SetProperty(ref _lastSelectedColor, value);
        }

        public bool IsTextColorLinked
        {
            get => _isTextColorLinked;
            set => SetProperty(ref _isTextColorLinked, value);
        }

        public bool IsTextColorSelection
        {
            get => _isTextColorSelection;
            set => SetProperty(ref _isTextColorSelection, value);
        }

        public bool IsColorLinked
        {
            get => _isColorLinked;
            set => SetProperty(ref _isColorLinked, value);
        }

        public ScalePaletteInterval SelectedScalePaletteInterval
        {
            get => _selectedScalePaletteInterval;
            set => SetProperty(ref _selectedScalePaletteInterval, value);
        }

        public float Hue
        {
            get => _hue;
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same hue
                // neither notifies nor rewrites the palette; the other three components work the
                // same way.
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

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("scalePalette", out ScalePalette scalePalette))
            {
                // When usePaletteAsBaseForNew is true, the colors are copied but _scalePalette
                // stays null and IsEditMode stays false. Accepting then adds a new palette instead
                // of overwriting the source.
                if (!parameters.TryGetValue("usePaletteAsBaseForNew", out bool usePaletteAsBaseForNew) || !usePaletteAsBaseForNew)
                {
                    _scalePalette = scalePalette;
                    IsEditMode = true;
                }

                IsTextColorLinked = scalePalette.IsTextColorLinked;
                IsColorLinked = scalePalette.IsColorLinked;

                PaletteColors.ForEach(x =>
                {
                    x.TextColor = scalePalette.GetTextColor(x.Interval);
                });

                PaletteColors.ForEach(x =>
                {
                    x.Color = scalePalette.GetColor(x.Interval);
                });

                // Background mode is active and the first entry is selected, so loading the unison
                // color also writes it into that entry's background color, or into every entry's
                // background color when colors are linked.
                SetColor(scalePalette.UnisonColor);
                // Read after SetColor, so it reflects the first entry's color as just rewritten.
                LastSelectedColor = PaletteColors.First().Color;
            }
        }

        private async Task ExecuteAcceptCommand()
        {
            // Derived from the field rather than IsEditMode; both are set together in
            // Initialize(parameters).
            var isEditMode = _scalePalette != null;

            if (!isEditMode)
            {
                _scalePalette = new ScalePalette();
            }

            _scalePalette.IsTextColorLinked = IsTextColorLinked;
            _scalePalette.IsColorLinked = IsColorLinked;

            PaletteColors.ForEach(x =>
            {
                _scalePalette.SetTextColor(x.Interval, x.TextColor);
            });

            PaletteColors.ForEach(x =>
            {
                _scalePalette.SetColor(x.Interval, x.Color);
            });


            if (isEditMode)
            {
                await _scalePaletteService.UpdateScalePalette(_scalePalette);
            }
            else
            {
                await _scalePaletteService.AddScalePalette(_scalePalette);
            }

            _telemetryService.TrackAction("ScalePaletteAddedOrEdited");

            // Passes the palette's Id back under "scalePaletteAddedOrModified" for the previous
            // page to use.
            var navParameters = new NavigationParameters
            {
                { "scalePaletteAddedOrModified", _scalePalette.Id }
            };
            await _navigationService.GoBackAsync(navParameters);
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync();
        }

        private void ExecuteSelectColorCommand(Color color)
        {
            SetColor(color);
        }

        private void ExecuteSelectPaletteColorCommand(ScalePaletteInterval scalePaletteColor)
        {
            // Captured before switching, so it keeps the color shown for the previously selected
            // entry.
            LastSelectedColor = SelectedColor;
            SetSelectedScalePaletteInterval(scalePaletteColor);

            // Loading the entry's color runs ApplyColorToPalette for each changed component. That
            // writes the color back into the newly selected entry, and into all entries when that
            // kind of color is linked.
            if (IsTextColorSelection)
            {
                SetColor(scalePaletteColor.TextColor);
            }
            else
            {
                SetColor(scalePaletteColor.Color);
            }
        }

        private void ExecuteSelectTextColorCommand()
        {
            // The flag is set before SetColor so the write-back goes to TextColor. In the reverse
            // order, the text color would be copied into the background color.
            IsTextColorSelection = true;
            LastSelectedColor = SelectedColor;
            SetColor(SelectedScalePaletteInterval.TextColor);
        }

        private void ExecuteSelectBackgroundColorCommand()
        {
            // Mirrors the text case: the flag is cleared first so loading writes into Color.
            IsTextColorSelection = false;
            LastSelectedColor = SelectedColor;
            SetColor(SelectedScalePaletteInterval.Color);
        }

        private void ExecuteLinkTextColorCommand()
        {
            // Turning linking on first copies the selected entry's text color to every entry.
            // Turning it off leaves each entry's current color as it is.
            if (!IsTextColorLinked)
            {
                PaletteColors.ForEach(x => x.TextColor = SelectedScalePaletteInterval.TextColor);
            }

            IsTextColorLinked = !IsTextColorLinked;
        }

        private void ExcuteLinkColorCommand()
        {
            if (!IsColorLinked)
            {
                // Same rule as text linking, applied to background colors.
                PaletteColors.ForEach(x => x.Color = SelectedScalePaletteInterval.Color);
            }

            IsColorLinked = !IsColorLinked;
        }

        private void ApplyColorToPalette()
        {
            // Returns early when no entry is selected, before any write.
            if (SelectedScalePaletteInterval == null)
            {
                return;
            }

            if (IsTextColorSelection)
            {
                if (IsTextColorLinked)
                {
                    // Linked text colors make every entry take the picked color; otherwise only
                    // the selected entry changes.
                    PaletteColors.ForEach(x => x.TextColor = SelectedColor);
                }
                else
                {
                    SelectedScalePaletteInterval.TextColor = SelectedColor;
                }
            }
            else
            {
                // When linked, every entry receives the color, the selected one included. The line
                // after this block writes the selected entry in both cases.
                if (IsColorLinked)
                {
                    PaletteColors.ForEach(x => x.Color = SelectedColor);
                }

                SelectedScalePaletteInterval.Color = SelectedColor;
            }
        }

        private void SetSelectedScalePaletteInterval(ScalePaletteInterval scalePaletteColor)
        {
            // Clears the flag on the previous entry so only one is marked selected. The check
            // matters on the first call from Initialize(), when nothing is selected yet.
            if (SelectedScalePaletteInterval != null)
            {
                SelectedScalePaletteInterval.IsSelected = false;
            }

            SelectedScalePaletteInterval = scalePaletteColor;
            // The argument is dereferenced without a check, so callers must pass a non-null entry.
            SelectedScalePaletteInterval.IsSelected = true;
        }

        private void Initialize()
        {
            var intervalsType = _settingsService.IntervalsType;
            // Resolves a display name for each static interval from settings under the current
            // interval naming type. MapToString uses these names to label the entries.
            var intervalNameMap = _settingsService.StaticIntervals
                .Select(x => intervalsType.GetNameForInterval(x))
                .ToList();

            // Produces one entry per value in IntervalEnumExtensions.Intervals, with no colors
            // assigned until a palette is loaded or picked.
            PaletteColors = IntervalEnumExtensions.Intervals.Select(x => new ScalePaletteInterval
            {
                Interval = x,
                Name = x.MapToString(intervalNameMap)
            }).ToList();

            SetSelectedScalePaletteInterval(PaletteColors.First());
        }

        private void SetColor(Color color)
        {
            // Each assignment triggers ApplyColorToPalette separately, so the palette briefly
            // receives mixed colors, such as a new hue with the old saturation. The last component
            // that actually changes writes the complete color. If no component changes, nothing is
            // written.
            Hue = color.GetHue();
            Saturation = color.GetSaturationOfHSV();
            Value = color.GetValueOfHSV();
            Alpha = color.Alpha;
        }
    }
}
