/*
 * Edits how chord notes are highlighted on the fretboard: on/off toggles, badge shape and
 * position, and four custom colors, each gated by its own checkbox. Every change command writes
 * the settings service at once and then updates the bound property and telemetry. The Is-Custom
 * checkboxes read and write the settings directly. Picking a color opens a color picker popup,
 * tagged with the name of the color being edited. When the picker returns, OnNavigatedTo uses that
 * name to store the color. When this popup is closed by back navigation, OnNavigatedFrom compares
 * the settings against snapshots taken in the constructor and asks for a fretboard refresh if
 * anything changed.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

internal class ScaleChordHighlightSettingsPopupViewModel : BaseViewModel
{
    private readonly ISettingsService _settingsService;
    private readonly IDialogsService _dialogService;

    /// <summary>
    /// Backing fields for the bound values; the constructor fills them from settings, and after
    /// that only the change commands update them, always together with the matching setting.
    /// </summary>
    private bool _isHighlightChordNote;
	private bool _isHighlightChordBadgeBorderEnabled;
    private MarkerBadgeBackgroundType _badgeShape;
    private MarkerBadgeHorizontalPosition _badgeHorizontalPosition;
    private MarkerBadgeVerticalPosition _badgeVerticalPosition;

    private Color _customChordNoteHighlightColor;
    private Color _customChordHighlightBadgeBackgroundColor;
    private Color _customChordHighlightBadgeTextColor;
    private Color _customChordHighlightBadgeBorderColor;

    /// <summary>
    /// Snapshots of the settings as they were when the popup was created; readonly so they keep
    /// those values, and read only by OnNavigatedFrom to detect a change.
    /// </summary>
    private readonly bool _initialIsHighlightChordNote;
    private readonly bool _initialIsChordHighlightBadgeBorderEnabled;
    private readonly MarkerBadgeBackgroundType _initialBadgeShape;
    private readonly MarkerBadgeHorizontalPosition _initialBadgeHorizontalPosition;
    private readonly MarkerBadgeVerticalPosition _initialBadgeVerticalPosition;

    /// <summary>
    /// Only the checkbox states are snapshotted, not the colors themselves; a color change is
    /// tracked by _isColorChanged instead.
    /// </summary>
    private readonly bool _initialIsCustomChordNoteHighlightColor;
    private readonly bool _initialIsCustomChordHighlightBadgeBackgroundColor;
    private readonly bool _initialIsCustomChordHighlightBadgeTextColor;
    private readonly bool _initialIsCustomChordHighlightBadgeBorderColor;

    /// <summary>
    /// Set when a color comes back from the picker; it is not compared with the previous color, so
    /// returning the same color still counts as a change.
    /// </summary>
    private bool _isColorChanged;

    public ScaleChordHighlightSettingsPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService, IDialogsService dialogsService) : base(navigationService, telemetryService)
    {
        _settingsService = settingsService;
		_dialogService = dialogsService;

		// Snapshots are read before the properties are assigned, so the properties and snapshots
		// start equal and OnNavigatedFrom sees no change unless a command runs.
		_initialIsHighlightChordNote = _settingsService.IsHighlightChordNote;
        _initialIsChordHighlightBadgeBorderEnabled = _settingsService.IsChordhighlightBadgeBorderEnabled;
        _initialBadgeShape = _settingsService.ChordHighlightNoteBadgeShape;
        _initialBadgeHorizontalPosition = _settingsService.ChordHighlightBadgeHorizontalPosition;
        _initialBadgeVerticalPosition = _settingsService.ChordHighlightBadgeVerticalPosition;

        _initialIsCustomChordNoteHighlightColor = _settingsService.IsCustomChordNoteHighlightColor;
        _initialIsCustomChordHighlightBadgeBackgroundColor = _settingsService.IsCustomChordHighlightBadgeBackgroundColor;
        _initialIsCustomChordHighlightBadgeTextColor = _settingsService.IsCustomChordHighlightBadgeTextColor;
        _initialIsCustomChordHighlightBadgeBorderColor = _settingsService.IsCustomChordHighlightBadgeBorderColor;

        IsHighlightChordNote = _initialIsHighlightChordNote;
        IsHighlightChordBadgeBorderEnabled = _initialIsChordHighlightBadgeBorderEnabled;
        BadgeShape = _initialBadgeShape;
        BadgeHorizontalPosition = _initialBadgeHorizontalPosition;
        BadgeVerticalPosition = _initialBadgeVerticalPosition;

        // Colors load straight from settings without a snapshot; OnNavigatedTo updates them when
        // the picker returns.
        CustomChordNoteHighlightColor = _settingsService.CustomChordNoteHighlightColor;
        CustomChordHighlightBadgeBackgroundColor = _settingsService.CustomChordHighlightBadgeBackgroundColor;
        CustomChordHighlightBadgeTextColor = _settingsService.CustomChordHighlightBadgeTextColor;
        CustomChordHighlightBadgeBorderColor = _settingsService.CustomChordHighlightBadgeBorderColor;

        // Toggle and choice commands are synchronous and receive the chosen value as their
        // parameter; the color commands are async because they await a dialog or navigation.
        ChangeIsHighlightChordNoteCommand = new LockCommand<bool>(ExecuteChangeIsHighlightChordNoteCommand);
        ChangeIsChordhighlightBadgeBorderEnabledCommand = new LockCommand<bool>(ExecuteChangeIsChordhighlightBadgeBorderEnabledCommand);
        ChangeBadgeShapeCommand = new LockCommand<MarkerBadgeBackgroundType>(ExecuteChangeBadgeShapeCommand);
        ChangeBadgeHorizontalPositionCommand = new LockCommand<MarkerBadgeHorizontalPosition>(ExecuteChangeBadgeHorizontalPositionCommand);
        ChangeBadgeVerticalPositionCommand = new LockCommand<MarkerBadgeVerticalPosition>(ExecuteChangeBadgeVerticalPositionCommand);

        ChangeCustomChordNoteHighlightColorCommand = new LockDelayAsyncCommand(ExecuteChangeCustomChordNoteHighlightColorCommand);
        ChangeCustomChordHighlightBadgeBackgroundColorCommand = new LockDelayAsyncCommand(ExecuteChangeCustomChordHighlightBadgeBackgroundColorCommand);
        ChangeCustomChordHighlightBadgeTextColorCommand = new LockDelayAsyncCommand(ExecuteChangeCustomChordHighlightBadgeTextColorCommand);
        ChangeCustomChordHighlightBadgeBorderColorCommand = new LockDelayAsyncCommand(ExecuteChangeCustomChordHighlightBadgeBorderColorCommand);
    }

    public override string ScreenName => "Scale chord highlight settings";

    public LockCommand<bool> ChangeIsHighlightChordNoteCommand { get; }
    public LockCommand<bool> ChangeIsChordhighlightBadgeBorderEnabledCommand { get; }
    public LockCommand<MarkerBadgeBackgroundType> ChangeBadgeShapeCommand { get; }
    public LockCommand<MarkerBadgeHorizontalPosition> ChangeBadgeHorizontalPositionCommand { get; }
    public LockCommand<MarkerBadgeVerticalPosition> ChangeBadgeVerticalPositionCommand { get; }

    public LockDelayAsyncCommand ChangeCustomChordNoteHighlightColorCommand { get; }
    public LockDelayAsyncCommand ChangeCustomChordHighlightBadgeBackgroundColorCommand { get; }
    public LockDelayAsyncCommand ChangeCustomChordHighlightBadgeTextColorCommand { get; }
    public LockDelayAsyncCommand ChangeCustomChordHighlightBadgeBorderColorCommand { get; }

    public bool IsHighlightChordNote
    {
        get
        {
            return _isHighlightChordNote;
        }

        set
        {
            _ = SetProperty(ref _isHighlightChordNote, value, nameof(IsHighlightChordNote));
        }
    }

    public bool IsHighlightChordBadgeBorderEnabled
	{
        get
        {
            return _isHighlightChordBadgeBorderEnabled;
        }

        set
        {
            _ = SetProperty(ref _isHighlightChordBadgeBorderEnabled, value, nameof(IsHighlightChordBadgeBorderEnabled));
        }
    }

    public MarkerBadgeBackgroundType BadgeShape
    {
        get
        {
            return _badgeShape;
        }

        set
        {
            // SetProperty returns true only when the value actually changes, so the derived flag
            // is announced only then; setting Circle when it is already Circle raises nothing.
            if (SetProperty(ref _badgeShape, value, nameof(BadgeShape)))
            {
                RaisePropertyChanged(nameof(IsBadgeShapeCircle));
            }
        }
    }

    /// <summary>
    /// Has no field of its own; its change notification comes from the BadgeShape setter, so that
    /// setter must keep raising it.
    /// </summary>
    public bool IsBadgeShapeCircle => BadgeShape == MarkerBadgeBackgroundType.Circle;

    public MarkerBadgeHorizontalPosition BadgeHorizontalPosition
    {
        get
        {
            return _badgeHorizontalPosition;
        }

        set
        {
            if (SetProperty(ref _badgeHorizontalPosition, value, nameof(BadgeHorizontalPosition)))
            {
                RaisePropertyChanged(nameof(IsBadgeHorizontalPositionRight));
            }
        }
    }

    public bool IsBadgeHorizontalPositionRight => BadgeHorizontalPosition == MarkerBadgeHorizontalPosition.Right;

    public MarkerBadgeVerticalPosition BadgeVerticalPosition
    {
        get
        {
            return _badgeVerticalPosition;
        }

        set
        {
            if (SetProperty(ref _badgeVerticalPosition, value, nameof(BadgeVerticalPosition)))
            {
                RaisePropertyChanged(nameof(IsBadgeVerticalPositionTop));
            }
        }
    }

    public bool IsBadgeVerticalPositionTop => BadgeVerticalPosition == MarkerBadgeVerticalPosition.Top;

    /// <summary>
    /// Has no backing field and passes straight through to settings, so toggling the checkbox
    /// persists immediately; the setter raises no PropertyChanged and records the new value in
    /// telemetry as a string.
    /// </summary>
    public bool IsCustomChordNoteHighlightColor
    {
        get => _settingsService.IsCustomChordNoteHighlightColor;
        set
        {
            _settingsService.IsCustomChordNoteHighlightColor = value;

            _telemetryService.TrackProperty(nameof(IsCustomChordNoteHighlightColor), value.ToString());
        }
    }

    /// <summary>
    /// Updated only from OnNavigatedTo when the picker returns, where the setting is written just
    /// before it.
    /// </summary>
    public Color CustomChordNoteHighlightColor
    {
        get
        {
            return _customChordNoteHighlightColor;
        }

        set
        {
            _ = SetProperty(ref _customChordNoteHighlightColor, value, nameof(CustomChordNoteHighlightColor));
        }
    }

    public bool IsCustomChordHighlightBadgeBackgroundColor
    {
        get => _settingsService.IsCustomChordHighlightBadgeBackgroundColor;
        set
        {
            _settingsService.IsCustomChordHighlightBadgeBackgroundColor = value;

            _telemetryService.TrackProperty(nameof(IsCustomChordHighlightBadgeBackgroundColor), value.ToString());
        }
    }

    public Color CustomChordHighlightBadgeBackgroundColor
    {
        get
        {
            return _customChordHighlightBadgeBackgroundColor;
        }

        set
        {
            _ = SetProperty(ref _customChordHighlightBadgeBackgroundColor, value, nameof(CustomChordHighlightBadgeBackgroundColor));
        }
    }

    public bool IsCustomChordHighlightBadgeTextColor
    {
        get => _settingsService.IsCustomChordHighlightBadgeTextColor;
        set
        {
            _settingsService.IsCustomChordHighlightBadgeTextColor = value;

            _telemetryService.TrackProperty(nameof(IsCustomChordHighlightBadgeTextColor), value.ToString());
        }
    }

    public Color CustomChordHighlightBadgeTextColor
    {
        get
        {
            return _customChordHighlightBadgeTextColor;
        }

        set
        {
            _ = SetProperty(ref _customChordHighlightBadgeTextColor, value, nameof(CustomChordHighlightBadgeTextColor));
        }
    }

    public bool IsCustomChordHighlightBadgeBorderColor
    {
        get => _settingsService.IsCustomChordHighlightBadgeBorderColor;
        set
        {
            _settingsService.IsCustomChordHighlightBadgeBorderColor = value;

            _telemetryService.TrackProperty(nameof(IsCustomChordHighlightBadgeBorderColor), value.ToString());
        }
    }

    public Color CustomChordHighlightBadgeBorderColor
    {
        get
        {
            return _customChordHighlightBadgeBorderColor;
        }

        set
        {
            _ = SetProperty(ref _customChordHighlightBadgeBorderColor, value, nameof(CustomChordHighlightBadgeBorderColor));
        }
    }

    /// <summary>
    /// Only back navigation is handled, which is how the color picker returns here. Both ParamColor
    /// and ParamReturnBackData must be present, or nothing changes. For example, a return tagged
    /// "CustomChordHighlightBadgeTextColor" writes that setting and that property.
    /// </summary>
    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        if (parameters.NavigationMode == NavigationMode.Back)
        {
            if (parameters.TryGetValue(ConstantsService.ParamColor, out Color color) && parameters.TryGetValue(ConstantsService.ParamReturnBackData, out string returnBackData))
            {
                // The case labels are the same nameof strings the color commands send as
                // ParamReturnBackData, so renaming a property keeps both sides matched.
                switch (returnBackData)
                {
                    case nameof(CustomChordNoteHighlightColor):
                        _settingsService.CustomChordNoteHighlightColor = color;
                        CustomChordNoteHighlightColor = color;
                        break;
                    case nameof(CustomChordHighlightBadgeBackgroundColor):
                        _settingsService.CustomChordHighlightBadgeBackgroundColor = color;
                        CustomChordHighlightBadgeBackgroundColor = color;
                        break;
                    case nameof(CustomChordHighlightBadgeTextColor):
                        _settingsService.CustomChordHighlightBadgeTextColor = color;
                        CustomChordHighlightBadgeTextColor = color;
                        break;
                    case nameof(CustomChordHighlightBadgeBorderColor):
                        _settingsService.CustomChordHighlightBadgeBorderColor = color;
                        CustomChordHighlightBadgeBorderColor = color;
                        break;
                }

                // Set after the switch, so any return carrying both parameters marks a change
                // whichever case ran.
                _isColorChanged = true;
            }

            return;
        }
    }

    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);

        // Only back navigation away from this popup reports changes, so the page being returned to
        // can redraw the fretboard.
        if (parameters.NavigationMode == NavigationMode.Back)
        {
            // The booleans are compared against the settings service, which the commands and
            // checkbox setters write. The shape and positions are compared against the backing
            // fields, which the commands update together with settings. Example: turning highlight
            // on and then off again matches the snapshot, so no refresh is requested.
            if (_initialIsHighlightChordNote != _settingsService.IsHighlightChordNote
                || _initialIsChordHighlightBadgeBorderEnabled != _settingsService.IsChordhighlightBadgeBorderEnabled
                || _initialBadgeShape != _badgeShape
                || _initialBadgeHorizontalPosition != _badgeHorizontalPosition
                || _initialBadgeVerticalPosition != _badgeVerticalPosition
                || _initialIsCustomChordNoteHighlightColor != _settingsService.IsCustomChordNoteHighlightColor
                || _initialIsCustomChordHighlightBadgeBackgroundColor != _settingsService.IsCustomChordHighlightBadgeBackgroundColor
                || _initialIsCustomChordHighlightBadgeTextColor != _settingsService.IsCustomChordHighlightBadgeTextColor
                || _initialIsCustomChordHighlightBadgeBorderColor != _settingsService.IsCustomChordHighlightBadgeBorderColor
                || _isColorChanged)
            {
                // Added to the parameters of this back navigation so the previous page can see
                // that the fretboard needs a refresh.
                parameters.Add(ConstantsService.ParamRefreshFretboard, true);
            }
        }
    }

    /// <summary>
    /// Writes the setting first, then the bound property, then telemetry; the snapshot comparison
    /// in OnNavigatedFrom reads the setting.
    /// </summary>
    private void ExecuteChangeIsHighlightChordNoteCommand(bool isHighlightChordNote)
    {
        _settingsService.IsHighlightChordNote = isHighlightChordNote;

        IsHighlightChordNote = isHighlightChordNote;

        _telemetryService.TrackProperty(nameof(IsHighlightChordNote), isHighlightChordNote.ToString());
    }

    private void ExecuteChangeIsChordhighlightBadgeBorderEnabledCommand(bool isHighlightChordBadgeBorderEnabled)
    {
        _settingsService.IsChordhighlightBadgeBorderEnabled = isHighlightChordBadgeBorderEnabled;

        IsHighlightChordBadgeBorderEnabled = isHighlightChordBadgeBorderEnabled;

        _telemetryService.TrackProperty(nameof(IsHighlightChordBadgeBorderEnabled), isHighlightChordBadgeBorderEnabled.ToString());
    }

    private void ExecuteChangeBadgeShapeCommand(MarkerBadgeBackgroundType badgeShape)
    {
        _settingsService.ChordHighlightNoteBadgeShape = badgeShape;

        BadgeShape = badgeShape;

        // The telemetry key is the settings property name, "ChordHighlightNoteBadgeShape", rather
        // than the view model's BadgeShape; the two position commands follow the same pattern.
        _telemetryService.TrackProperty(nameof(_settingsService.ChordHighlightNoteBadgeShape), badgeShape.ToString());
    }

    private void ExecuteChangeBadgeHorizontalPositionCommand(MarkerBadgeHorizontalPosition badgeHorizontalPosition)
    {
        _settingsService.ChordHighlightBadgeHorizontalPosition = badgeHorizontalPosition;

        BadgeHorizontalPosition = badgeHorizontalPosition;

        _telemetryService.TrackProperty(nameof(_settingsService.ChordHighlightBadgeHorizontalPosition), badgeHorizontalPosition.ToString());
    }

    private void ExecuteChangeBadgeVerticalPositionCommand(MarkerBadgeVerticalPosition badgeVerticalPosition)
    {
        _settingsService.ChordHighlightBadgeVerticalPosition = badgeVerticalPosition;

        BadgeVerticalPosition = badgeVerticalPosition;

        _telemetryService.TrackProperty(nameof(_settingsService.ChordHighlightBadgeVerticalPosition), badgeVerticalPosition.ToString());
    }

    /// <summary>
    /// Opens the picker only while the custom checkbox is ticked; otherwise it explains that the
    /// scale palette color is used and returns without navigating.
    /// </summary>
    private async Task ExecuteChangeCustomChordHighlightBadgeTextColorCommand()
    {
        if (!IsCustomChordHighlightBadgeTextColor)
        {
            await ShowColorApplyWarning("Otherwise the color from scale palette will be used.");

            return;
        }

        // Sends the current color as the picker's starting value and the property name as the tag
        // that OnNavigatedTo uses to route the result.
        NavigationParameters parameters = new()
        {
            { ConstantsService.ParamReturnBackData, nameof(CustomChordHighlightBadgeTextColor) },
            { ConstantsService.ParamColor, CustomChordHighlightBadgeTextColor }
        };

        await _navigationService.NavigateAsync(ConstantsService.NavigationPopupColorPicker, parameters);
    }

    /// <summary>
    /// Same flow as the text color, except the fallback message names the intervals highlight
    /// color.
    /// </summary>
    private async Task ExecuteChangeCustomChordHighlightBadgeBorderColorCommand()
    {
        if (!IsCustomChordHighlightBadgeBorderColor)
        {
            await ShowColorApplyWarning("Otherwise the color from intervals highlight will be used.");

            return;
        }

        NavigationParameters parameters = new()
        {
            { ConstantsService.ParamReturnBackData, nameof(CustomChordHighlightBadgeBorderColor) },
            { ConstantsService.ParamColor, CustomChordHighlightBadgeBorderColor }
        };

        await _navigationService.NavigateAsync(ConstantsService.NavigationPopupColorPicker, parameters);
    }

    /// <summary>
    /// Same flow as the text color, with the scale palette named as the fallback.
    /// </summary>
    private async Task ExecuteChangeCustomChordHighlightBadgeBackgroundColorCommand()
    {
        if (!IsCustomChordHighlightBadgeBackgroundColor)
        {
            await ShowColorApplyWarning("Otherwise the color from scale palette will be used.");

            return;
        }

        NavigationParameters parameters = new()
        {
            { ConstantsService.ParamReturnBackData, nameof(CustomChordHighlightBadgeBackgroundColor) },
            { ConstantsService.ParamColor, CustomChordHighlightBadgeBackgroundColor }
        };

        await _navigationService.NavigateAsync(ConstantsService.NavigationPopupColorPicker, parameters);
    }

    /// <summary>
    /// Same flow as the other color commands, with the intervals highlight color named as the
    /// fallback.
    /// </summary>
    private async Task ExecuteChangeCustomChordNoteHighlightColorCommand()
    {
        if (!IsCustomChordNoteHighlightColor)
        {
            await ShowColorApplyWarning("Otherwise the color from intervals highlight will be used.");

            return;
        }

        NavigationParameters parameters = new()
        {
            { ConstantsService.ParamReturnBackData, nameof(CustomChordNoteHighlightColor) },
            { ConstantsService.ParamColor, CustomChordNoteHighlightColor }
        };

        await _navigationService.NavigateAsync(ConstantsService.NavigationPopupColorPicker, parameters);
    }

    /// <summary>
    /// Prefixes the shared checkbox requirement to the fallback sentence given by each color
    /// command.
    /// </summary>
    private async Task ShowColorApplyWarning(string otherwiseMessage)
    {
        await _dialogService.ShowMessage("Information", $"Checkbox has to be enabled for the color to apply. {otherwiseMessage}");
    }
}
