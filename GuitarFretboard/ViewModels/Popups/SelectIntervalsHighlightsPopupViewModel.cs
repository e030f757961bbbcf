/*
 * View model for a popup where the user chooses which intervals to highlight and their colour, and
 * sets per-triad overrides for note colours. Initialize builds the selectable interval list from
 * the "intervalsMap" parameter and loads the triad override entries from settings. OnNavigatedTo
 * then applies the starting highlight state on a new navigation. On a back navigation it applies
 * what the colour picker or the interval selector returned. Commands toggle selections or open the
 * colour picker, upgrade popup or interval selector, and set two change flags. OnNavigatedFrom
 * passes those flags and results back to the caller, but only when leaving by back navigation.
 */
using GuitarFretboard.Analytics;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Color = Microsoft.Maui.Graphics.Color;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class SelectIntervalsHighlightsPopupViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IPurchaseService _purchaseService;

        public SelectIntervalsHighlightsPopupViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService,
            IPurchaseService purchaseService) :
            base(navigationService, telemetryService)
        {
            _settingsService = settingsService;
            _purchaseService = purchaseService;

            HighlightIntervalCommand = new LockCommand<IntervalOffsetSelectable>(ExecuteHighlightIntervalCommand);
            SelectColorCommand = new LockDelayAsyncCommand<object>(ExecuteSelectColorCommand);
            ClearSelectionCommand = new LockDelayCommand(ExecuteClearSelectionCommand);
            OverrideNoteColorToggledCommand = new LockCommand<OverrideChordRootNoteColor>(ExecuteOverrideNoteColorToggledCommand);
            SelectOverrideNoteColorCommand = new LockDelayAsyncCommand<OverrideChordRootNoteColor>(ExecuteSelectOverrideNoteColorCommand);
        }

        #region commands
        public LockCommand<IntervalOffsetSelectable> HighlightIntervalCommand { get; }
        public LockDelayAsyncCommand<object> SelectColorCommand { get; }
        public LockDelayCommand ClearSelectionCommand { get; }
        public LockCommand<OverrideChordRootNoteColor> OverrideNoteColorToggledCommand { get; }
        public LockDelayAsyncCommand<OverrideChordRootNoteColor> SelectOverrideNoteColorCommand { get; }
        #endregion

        /// <summary>
        /// Sent under NavigatedFromScreenName whenever this popup opens the upgrade or colour
        /// picker popup.
        /// </summary>
        public override string ScreenName => "Select interval highlight popup";

        #region props

        public Color HighlightColor
        {
            get => _highlightColor;
            set => SetProperty(ref _highlightColor, value);
        }

        public IEnumerable<IntervalOffsetSelectable> IntervalHighlights
        {
            get => _intervalHighlights;
            set => SetProperty(ref _intervalHighlights, value);
        }

        /// <summary>
        /// Assigned once in the parameterless Initialize, with no change notification, so it must
        /// be filled before anything binds to it.
        /// </summary>
        public IEnumerable<OverrideChordRootNoteColor> OverrideChordRootNoteColors { get; private set; }

        /// <summary>
        /// Reads and writes the settings service directly. Because SetProperty is not used, setting
        /// it raises no property change from here. It marks the override settings as changed and
        /// logs the new value to telemetry.
        /// </summary>
        public bool OverrideNoteTextColorWhenTriad
        {
            get => _settingsService.OverrideNoteTextColorWhenTriad;
            set
            {
                _settingsService.OverrideNoteTextColorWhenTriad = value;
                _overrideNoteColorSettingsChanged = true;
                _telemetryService.TrackProperty(nameof(OverrideNoteTextColorWhenTriad), value.ToString());
            }
        }

        /// <summary>
        /// Kept locally for binding. The settings copy is written only when the colour picker
        /// returns with "overrideTextColor".
        /// </summary>
        public Color OverrideNoteTextColorWhenTriadColor
        {
            get => _overrideNoteTextColorWhenTriadColor;
            set => SetProperty(ref _overrideNoteTextColorWhenTriadColor, value);
        }
        #endregion

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The projection below reads _intervalNameMap by position, so this parameter must be
            // present and hold at least as many entries as IntervalEnumExtensions.Intervals.
            if (parameters.TryGetValue<IEnumerable<IntervalWithEnharmonic>>("intervalsMap", out var intervalNameMap))
            {
                _intervalNameMap = intervalNameMap;
            }

            // idx pairs the nth interval with the nth map entry. The ToList at the end runs the
            // projection exactly once, so idx advances once per interval; re-enumerating a
            // deferred query would carry on from the old idx.
            var idx = 0;

            _intervalHighlights = IntervalEnumExtensions.Intervals.Select(x =>
            {
                var intervalNameMap = _intervalNameMap.ElementAt(idx);
                var intervalEnharmonicEquivalents = intervalNameMap.GetEnharmonicEquivalents();
                // Alternative spellings are named with the current IntervalsType and separated by
                // two spaces.
                var equivalents = string.Join("  ", intervalEnharmonicEquivalents.Select(x => _settingsService.IntervalsType.GetNameForInterval(x)));

                idx++;

                return new IntervalOffsetSelectable
                {
                    Interval = x,
                    Name = _settingsService.IntervalsType.GetNameForInterval(intervalNameMap),
                    Equivalents = equivalents
                };
            })
            .ToList();

            // The parameterless overload loads the triad override entries and the triad text
            // colour from settings.
            Initialize();
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // On first open, each interval is selected if its offset appears in
            // "highlightedIntervals" and deselected if not. This relies on Initialize having
            // already filled IntervalHighlights.
            if (parameters.NavigationMode == NavigationMode.New)
            {
                if (parameters.TryGetValue<IEnumerable<IntervalOffset>>("highlightedIntervals", out var highlightedIntervals))
                {
                    IntervalHighlights.ForEach(x => x.IsSelected = highlightedIntervals.Any(y => y == x.Interval));
                }

                if (parameters.TryGetValue<Color>("highlightColor", out var highlightColor))
                {
                    HighlightColor = highlightColor;
                }
            }
            else if (parameters.NavigationMode == NavigationMode.Back)
            {
                // Results from the colour picker arrive as "color" plus "returnBackData", the same
                // value ExecuteSelectColorCommand sent. It is either a picker id string or an
                // override entry.
                if (parameters.TryGetValue<Color>("color", out var color) &&
                    parameters.ContainsKey("returnBackData"))
                {
                    if (parameters["returnBackData"] is string returnBackDataName)
                    {
                        if (returnBackDataName == "highlightColor")
                        {
                            HighlightColor = color;
                            // The highlight colour is not saved to settings here. It reaches the
                            // caller only through OnNavigatedFrom.
                            _highlightedIntervalSettingsChanged = true;
                        }
                        else if (returnBackDataName == "overrideTextColor")
                        {
                            OverrideNoteTextColorWhenTriadColor = color;
                            _settingsService.OverrideNoteTextColorWhenTriadColor = color;
                            _overrideNoteColorSettingsChanged = true;
                        }
                    }
                    else if (parameters["returnBackData"] is OverrideChordRootNoteColor data)
                    {
                        // The entry's colour is updated in place for the UI and also stored in
                        // settings under its SystemName.
                        data.Color = color;
                        _settingsService.SetOverrideNoteColorWhenChord(data.SystemName, color);
                        _overrideNoteColorSettingsChanged = true;
                    }
                }

                // Results from SelectIntervalsPopup arrive as "intervals" plus the entry that was
                // sent as "returnBackObject". The interval set is saved for that entry's
                // SystemName.
                if (parameters.TryGetValue<IEnumerable<IntervalWithEnharmonic>>("intervals", out var intervalsObj) &&
                    parameters.TryGetValue<OverrideChordRootNoteColor>("returnBackObject", out var returnObject))
                {
                    _settingsService.SetOverrideNoteColorChordIntervals(returnObject.SystemName, intervalsObj);
                    _overrideNoteColorSettingsChanged = true;

                    // A non-empty selection relabels the entry with the interval names joined by
                    // single spaces. An empty one restores the label "Custom".
                    if (intervalsObj.Any())
                    {
                        returnObject.Name = string.Join(" ", intervalsObj.Select(x => _settingsService.IntervalsType.GetNameForInterval(x)).ToList());
                    }
                    else
                    {
                        returnObject.Name = "Custom";
                    }
                }
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Nothing is returned unless leaving by back navigation. The highlight colour and the
            // selected offsets are always returned together, even if only one of them changed.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                if (_overrideNoteColorSettingsChanged)
                {
                    parameters.Add("overrideNoteColorSettingsChanged", true);
                }

                if (_highlightedIntervalSettingsChanged)
                {
                    parameters.Add("highlightColor", HighlightColor);
                    parameters.Add("highlightedIntervals", IntervalHighlights.Where(x => x.IsSelected).Select(x => x.Interval).ToList());
                }
            }
        }

        /// <summary>
        /// Flips one interval's selection and marks the highlight result as changed, so
        /// OnNavigatedFrom will return it.
        /// </summary>
        private void ExecuteHighlightIntervalCommand(IntervalOffsetSelectable intervalHighlight)
        {
            intervalHighlight.IsSelected = !intervalHighlight.IsSelected;
            _highlightedIntervalSettingsChanged = true;
        }

        private async Task ExecuteSelectColorCommand(object returnBackData)
        {
            // A Pro-locked triad entry opens the upgrade popup instead of the colour picker.
            // String picker ids always go straight to the picker.
            if (returnBackData is OverrideChordRootNoteColor && ((OverrideChordRootNoteColor)returnBackData).IsPro)
            {
                var navigationParameters = new NavigationParameters
                {
                    { "message", "This triad isn't available in the free version of the app. Please upgrade to get access to Pro triads and ability to use custom triads" },
                    { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", navigationParameters);
                return;
            }

            // OnNavigatedTo expects this same value back under "returnBackData" to decide where
            // the picked colour belongs.
            var parameters = new NavigationParameters()
            {
                { "color", GetColorToEdit(returnBackData)  },
                { "returnBackData", returnBackData },
                { NavigatedFromScreenName, ScreenName }
            };

            await _navigationService.NavigateAsync("ColorPickerPopup", parameters);
        }

        /// <summary>
        /// Deselects every interval. The empty selection is still returned to the caller because
        /// the change flag is set.
        /// </summary>
        private void ExecuteClearSelectionCommand()
        {
            IntervalHighlights.ForEach(x => x.IsSelected = false);

            _highlightedIntervalSettingsChanged = true;

            _telemetryService.TrackAction("ClearHighlighedIntervals");
        }

        /// <summary>
        /// Stores the entry's current Override value in settings under its SystemName, then logs it
        /// to telemetry.
        /// </summary>
        private void ExecuteOverrideNoteColorToggledCommand(OverrideChordRootNoteColor noteColor)
        {
            _overrideNoteColorSettingsChanged = true;
            _settingsService.SetShouldOverrideNoteColorWhenChord(noteColor.SystemName, noteColor.Override);

            TrackSystemOverrideChordRootNote(noteColor);
        }

        private async Task ExecuteSelectOverrideNoteColorCommand(OverrideChordRootNoteColor noteColor)
        {
            if (noteColor.IsPro)
            {
                var navigationParameters = new NavigationParameters
                {
                    { "message", "This triad isn't available in the free version of the app. Please upgrade to get access to Pro triads and ability to use custom triads" },
                    { NavigatedFromScreenName, ScreenName }
                };
                await _navigationService.NavigateAsync("UpgradePopup", navigationParameters);
                return;
            }

            // Unlocked system triads have no interval editor, so only custom entries continue. The
            // entry itself is sent so that OnNavigatedTo can relabel it when the selector returns.
            if (!noteColor.IsCustom) return;

            var parameters = new NavigationParameters
            {
                { "intervals", _settingsService.GetOverrideNoteColorChordIntervals(noteColor.SystemName) },
                { "returnBackObject", noteColor }
            };

            await _navigationService.NavigateAsync("SelectIntervalsPopup", parameters);
        }

        /// <summary>
        /// Returns the current colour for a picker id or an override entry. Any other id or type
        /// throws NotSupportedException.
        /// </summary>
        private Color GetColorToEdit(object obj)
        {
            if (obj is string pickerId)
            {
                return pickerId switch
                {
                    "highlightColor" => HighlightColor,
                    "overrideTextColor" => OverrideNoteTextColorWhenTriadColor,
                    _ => throw new System.NotSupportedException("no such picker id")
                };
            }
            else if (obj is OverrideChordRootNoteColor overrideChordRootNoteColor)
            {
                return overrideChordRootNoteColor.Color;
            }
            else
            {
                throw new System.NotSupportedException("no such picker obj");
            }
        }

        /// <summary>
        /// Builds eleven entries: eight system triads, of which Major, Minor, Diminished and
        /// Augmented are free and the rest are Pro, plus three custom slots that are all Pro.
        /// </summary>
        private void Initialize()
        {
            OverrideNoteTextColorWhenTriadColor = _settingsService.OverrideNoteTextColorWhenTriadColor;

            OverrideChordRootNoteColors = new List<OverrideChordRootNoteColor>
            {
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Major",
                    SystemName = "MAJOR"
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Minor",
                    SystemName = "MINOR"
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Diminished",
                    SystemName = "DIMINISHED"
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Augmented",
                    SystemName = "AUGMENTED"
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Sus2",
                    SystemName = "SUS2",
                    IsPro = true
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Sus4",
                    SystemName = "SUS4",
                    IsPro = true
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Lydian",
                    SystemName = "LYDIAN",
                    IsPro = true
                },
                new OverrideChordRootNoteColor {
                    IsSystem = true,
                    Name = "Phrygian",
                    SystemName = "PHRYGIAN",
                    IsPro = true
                },
                new OverrideChordRootNoteColor {
                    IsCustom = true,
                    Name = "Custom",
                    SystemName = "CUSTOM1",
                    IsPro = true
                },
                new OverrideChordRootNoteColor {
                    IsCustom = true,
                    Name = "Custom",
                    SystemName = "CUSTOM2",
                    IsPro = true
                },
                new OverrideChordRootNoteColor {
                    IsCustom = true,
                    Name = "Custom",
                    SystemName = "CUSTOM3",
                    IsPro = true
                }
            };

            // For Pro purchasers every entry is unlocked. For other users the override is forced
            // off in settings for each locked entry, so a Pro triad cannot stay active. Each
            // entry's Override and Color are then read from settings by SystemName.
            OverrideChordRootNoteColors.ForEach(x =>
            {
                if (_purchaseService.IsPro)
                {
                    x.IsPro = false;
                }

                if (x.IsPro && _purchaseService.IsPro is false)
                {
                    _settingsService.SetShouldOverrideNoteColorWhenChord(x.SystemName, false);
                }

                x.Override = _settingsService.ShouldOverrideNoteColorWhenChord(x.SystemName);
                x.Color = _settingsService.GetOverrideNoteColorWhenChord(x.SystemName);

                // A custom slot with stored intervals shows their names as its label. One with no
                // stored intervals keeps the label "Custom".
                if (x.IsCustom)
                {
                    var intervals = _settingsService.GetOverrideNoteColorChordIntervals(x.SystemName);

                    if (intervals.Any())
                    {
                        x.Name = string.Join(" ", intervals.Select(x => _settingsService.IntervalsType.GetNameForInterval(x)).ToList());
                    }
                }
            });
        }

        /// <summary>
        /// The telemetry property key comes from AnalyticsEvents for the entry's SystemName, and
        /// its value is the Override flag as a string.
        /// </summary>
        private void TrackSystemOverrideChordRootNote(OverrideChordRootNoteColor overrideChordRootNoteColor)
        {
            _telemetryService.TrackProperty(
                AnalyticsEvents.GetOverrideNoteColorWhenChord(overrideChordRootNoteColor.SystemName),
                overrideChordRootNoteColor.Override.ToString());
        }

        #region fields
        private IEnumerable<IntervalWithEnharmonic> _intervalNameMap;
        private IEnumerable<IntervalOffsetSelectable> _intervalHighlights;
        private Color _highlightColor;
        /// <summary>
        /// Set by any change to the selected intervals or the highlight colour. It makes
        /// OnNavigatedFrom return both.
        /// </summary>
        private bool _highlightedIntervalSettingsChanged;
        private Color _overrideNoteTextColorWhenTriadColor;
        /// <summary>
        /// Set by any triad override or triad text colour change. It makes OnNavigatedFrom return
        /// "overrideNoteColorSettingsChanged".
        /// </summary>
        private bool _overrideNoteColorSettingsChanged;
        #endregion
    }
}
