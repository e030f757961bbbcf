/*
 * Backs the patterns settings popup. Most properties read and write ISettingsService directly with
 * no local copy, and the boolean toggles also send their new value to telemetry under the
 * property's name. The constructor snapshots the settings whose changes get reported. When the
 * popup is left by any navigation other than opening a new page, OnNavigatedFrom compares each
 * snapshot with the current value and adds one parameter for each difference. Two commands ask for
 * a swipe playback BPM through a validated numeric entry popup and store the parsed result.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

using Microsoft.Maui;

using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups;

class PatternsSettingsPopupViewModel : BaseViewModel
{
    private readonly ISettingsService _settingsService;
    private readonly IDialogsService _dialogsService;

    /// <summary>
    /// Snapshots taken in the constructor, before the user can change anything. Only these eight
    /// settings are compared when leaving, so changes to AutoscrollToSelectedPattern or to the
    /// swipe BPMs add no parameter.
    /// </summary>
    private bool _initialIsLocationBaseOrderWhilePatternSwitch;
    private bool _initialShowPatternOutsideNotes;
    private bool _initialShowPatternOutsideOverlaidChordBadges;
    private bool _initialIsMutedStringIndicatorEnabled;
    private bool _initialIsBarreIndicatorEnabled;
    private float _initialOutsidePatternMarkerBlendWithFretboardColor;
    private bool _initialIsPlayBySwipeEnabled;
    private bool _initialIsCustomPatternGroupOnTop;

    public PatternsSettingsPopupViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        IDialogsService dialogsService) : base(navigationService, telemetryService)
    {
        _settingsService = settingsService;
        _dialogsService = dialogsService;

        _initialIsLocationBaseOrderWhilePatternSwitch = _settingsService.IsLocationBaseOrderWhilePatternSwitch;
        _initialShowPatternOutsideNotes = _settingsService.ShowPatternOutsideNotes;
        _initialShowPatternOutsideOverlaidChordBadges = _settingsService.ShowPatternOutsideOverlaidChordBadges;
        _initialIsMutedStringIndicatorEnabled = _settingsService.IsMutedStringIndicatorEnabled;
        _initialIsBarreIndicatorEnabled = _settingsService.IsBarreIndicatorEnabled;
        _initialOutsidePatternMarkerBlendWithFretboardColor = _settingsService.OutsidePatternMarkerBlendWithFretboardColor;
        _initialIsPlayBySwipeEnabled = _settingsService.IsPlayBySwipeEnabled;
        _initialIsCustomPatternGroupOnTop = _settingsService.IsCustomPatternGroupOnTop;

        SetSwipeChordStrumBpmCommand = new LockDelayAsyncCommand(ExecuteSetSwipeChordStrumBpmCommand);
        SetSwipePlayNotesSequentiallyBpmCommand = new LockDelayAsyncCommand(ExecuteSetSwipePlayNotesSequentiallyBpmCommand);
    }

    public override string ScreenName
    {
        get => "Patterns settings popup";
    }

    #region Properties

    public LockDelayAsyncCommand SetSwipeChordStrumBpmCommand { get; }
    public LockDelayAsyncCommand SetSwipePlayNotesSequentiallyBpmCommand { get; }

    /// <summary>
    /// Reads straight from the settings service, so bindings and OnNavigatedFrom both see the
    /// stored value rather than a cached one.
    /// </summary>
    public bool IsLocationBaseOrderWhilePatternSwitch
    {
        get => _settingsService.IsLocationBaseOrderWhilePatternSwitch;
        set
        {
            _settingsService.IsLocationBaseOrderWhilePatternSwitch = value;
            _telemetryService.TrackProperty("IsLocationBaseOrderWhilePatternSwitch", value.ToString());
        }
    }

    public bool ShowPatternOutsideNotes
    {
        get => _settingsService.ShowPatternOutsideNotes;
        set
        {
            _settingsService.ShowPatternOutsideNotes = value;
            _telemetryService.TrackProperty("ShowPatternOutsideNotes", value.ToString());
        }
    }

    public bool ShowPatternOutsideOverlaidChordBadges
    {
        get => _settingsService.ShowPatternOutsideOverlaidChordBadges;
        set
        {
            _settingsService.ShowPatternOutsideOverlaidChordBadges = value;
            _telemetryService.TrackProperty("ShowPatternOutsideOverlaidChordBadges", value.ToString());
        }
    }

    public bool AutoscrollToSelectedPattern
    {
        get => _settingsService.AutoscrollToSelectedPattern;
        set
        {
            _settingsService.AutoscrollToSelectedPattern = value;
            _telemetryService.TrackProperty("AutoscrollToSelectedPattern", value.ToString());
        }
    }

    public bool IsPlayBySwipeEnabled
    {
        get => _settingsService.IsPlayBySwipeEnabled;
        set
        {
            _settingsService.IsPlayBySwipeEnabled = value;
            _telemetryService.TrackProperty("IsPlayBySwipeEnabled", value.ToString());
        }
    }

    public bool IsMutedStringIndicatorEnabled
    {
        get => _settingsService.IsMutedStringIndicatorEnabled;
        set
        {
            _settingsService.IsMutedStringIndicatorEnabled = value;
            _telemetryService.TrackProperty("IsMutedStringIndicatorEnabled", value.ToString());
        }
    }

    public bool IsBarreIndicatorEnabled
    {
        get => _settingsService.IsBarreIndicatorEnabled;
        set
        {
            _settingsService.IsBarreIndicatorEnabled = value;
            _telemetryService.TrackProperty("IsBarreIndicatorEnabled", value.ToString());
        }
    }

    /// <summary>
    /// Unlike the boolean toggles, this value is written without a telemetry call.
    /// </summary>
    public float OutsidePatternMarkerBlendWithFretboardColor
    {
        get => _settingsService.OutsidePatternMarkerBlendWithFretboardColor;
        set => _settingsService.OutsidePatternMarkerBlendWithFretboardColor = value;
    }

    public int SwipeChordStrumBpm
    {
        get => _settingsService.SwipeChordStrumBpm;
        set
        {
            _settingsService.SwipeChordStrumBpm = value;
            // Raising PropertyChanged here lets a binding refresh when a command sets the value
            // from code; the toggle setters above do not raise it.
            RaisePropertyChanged();
        }
    }

    public int SwipePlayNotesSequentiallyBpm
    {
        get => _settingsService.SwipePlayNotesSequentiallyBpm;
        set
        {
            _settingsService.SwipePlayNotesSequentiallyBpm = value;
            RaisePropertyChanged();
        }
    }

    public bool IsCustomPatternGroupOnTop
    {
        get => _settingsService.IsCustomPatternGroupOnTop;
        set
        {
            _settingsService.IsCustomPatternGroupOnTop = value;
            _telemetryService.TrackProperty("IsCustomPatternGroupOnTop", value.ToString());
        }
    }

    #endregion Properties

    #region Implementation

    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);

        // Leaving by opening a new page adds nothing; back and every other mode fall through to
        // the comparisons.
        if (parameters.NavigationMode == NavigationMode.New)
            return;

        // Each changed setting adds a key set to true. A value toggled on and back off again
        // equals its snapshot and adds nothing.
        if (_initialIsLocationBaseOrderWhilePatternSwitch != IsLocationBaseOrderWhilePatternSwitch)
        {
            parameters.Add("isLocationBaseOrderWhilePatternSwitchChanged", true);
        }

        if (_initialShowPatternOutsideNotes != ShowPatternOutsideNotes)
        {
            parameters.Add("showPatternOutsideNotesChanged", true);
        }

        if (_initialShowPatternOutsideOverlaidChordBadges != ShowPatternOutsideOverlaidChordBadges)
        {
            parameters.Add("showPatternOutsideOverlaidChordBadgesChanged", true);
        }

        if (_initialIsMutedStringIndicatorEnabled != IsMutedStringIndicatorEnabled)
        {
            parameters.Add("isMutedStringIndicatorEnabledChanged", true);
        }

        if (_initialIsBarreIndicatorEnabled != IsBarreIndicatorEnabled)
        {
            parameters.Add("isBarreIndicatorEnabledChanged", true);
        }

        // The floats are compared with exact equality, so any stored difference, however small,
        // counts as a change.
        if (_initialOutsidePatternMarkerBlendWithFretboardColor != OutsidePatternMarkerBlendWithFretboardColor)
        {
            parameters.Add("outsidePatternMarkerBlendWithFretboardColorChanged", true);
        }

        if (_initialIsPlayBySwipeEnabled != IsPlayBySwipeEnabled)
        {
            // This key carries the new value itself rather than true, and its name has no Changed
            // suffix.
            parameters.Add("isPlayBySwipeEnabled", IsPlayBySwipeEnabled);
        }

        if (_initialIsCustomPatternGroupOnTop != IsCustomPatternGroupOnTop)
        {
            parameters.Add("isCustomPatternGroupOnTopChanged", true);
        }
    }

    #region Commands execute

    private async Task ExecuteSetSwipeChordStrumBpmCommand()
    {
        // The prompt shows the current BPM as its initial text, uses a numeric keyboard and
        // attaches a validator configured with range bounds 40 and 2000.
        var bpm = await _dialogsService.ShowEntryPopup(
            "Chord strum BPM",
            SwipeChordStrumBpm.ToString(),
            "Set BPM (number of notes per minute) in range from 40 to 2000",
            "Set",
            "Cancel",
            Keyboard.Numeric,
            [new TextIsNumberAndInRangeValidator { RangeStart = 40, RangeEnd = 2000, ErrorMessage = "BPM has to be in range from 40 to 2000" }]);

        // A null result means the popup was cancelled and the stored value stays. Otherwise the
        // entered text, such as "120", is parsed to 120 and stored through the setter, which also
        // raises PropertyChanged.
        if (bpm == null) return;

        SwipeChordStrumBpm = int.Parse(bpm);
    }

    private async Task ExecuteSetSwipePlayNotesSequentiallyBpmCommand()
    {
        // Same flow as the chord strum prompt, except that the validator bounds here are 40 and
        // 400.
        var bpm = await _dialogsService.ShowEntryPopup(
            "Scale/Arpeggio BPM",
            SwipePlayNotesSequentiallyBpm.ToString(),
            "Set BPM (number of notes per minute) in range from 40 to 400",
            "Set",
            "Cancel",
            Keyboard.Numeric,
            [new TextIsNumberAndInRangeValidator { RangeStart = 40, RangeEnd = 400, ErrorMessage = "BPM has to be in range from 40 to 400" }]);

        // Cancelling returns null and keeps the stored value; any other text is parsed and stored
        // through the setter.
        if (bpm == null) return;

        SwipePlayNotesSequentiallyBpm = int.Parse(bpm);
    }
    #endregion

    #endregion Implementation
}
