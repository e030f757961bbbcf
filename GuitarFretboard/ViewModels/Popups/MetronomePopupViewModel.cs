/*
 * Backs the metronome popup. It loads tempo, beat count, sound, subdivision and per-beat accents
 * from ISettingsService, mirrors them in bindable properties, and pushes each user change both to
 * the settings store and to IMetronomeService. Initialize has to run before the commands are used,
 * because it loads the sounds and builds BeatsAccents, which NumberOfBeats and ApplyBeatsAccents
 * index into. The metronome service owns the play state: the view model only copies IsPlaying from
 * it after a toggle and on app sleep or resume. When navigating back, it reports a changed play
 * state to the previous page.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups;

class MetronomePopupViewModel : BaseViewModel, IAppLifecycleAware
{
    private readonly ISettingsService _settingsService;
    private readonly IMetronomeService _metronomeService;
    private readonly IDialogsService _dialogsService;

    private int _bpm;
    private int _numberOfBeats;
    private MetronomeBeepSoundType _metronomeBeepSoundType;
    private MetronomeBeatSubdivisionType _metronomeBeatSubdivisionType;
    private bool _isPlaying;
    /// <summary>
    /// Play state captured in Initialize; OnNavigatedFrom compares against it, so the caller hears
    /// about the play state only when it differs from what it was at open.
    /// </summary>
    private bool _initialIsPlaying;
    /// <summary>
    /// Options offered by the sound picker; the dialog returns the chosen option object, whose Type
    /// is then persisted and applied.
    /// </summary>
    private readonly IEnumerable<MetronomeBeepSoundTypeOption> _metronomeBeepSoundTypes = new[]
    {
        new MetronomeBeepSoundTypeOption { Type = MetronomeBeepSoundType.Ableton },
        new MetronomeBeepSoundTypeOption { Type = MetronomeBeepSoundType.LogicProMarimba },
        new MetronomeBeepSoundTypeOption { Type = MetronomeBeepSoundType.Cubase },
        new MetronomeBeepSoundTypeOption { Type = MetronomeBeepSoundType.FLStudio },
        new MetronomeBeepSoundTypeOption { Type = MetronomeBeepSoundType.DrumStick },
        new MetronomeBeepSoundTypeOption { Type = MetronomeBeepSoundType.Pop }
    };

    /// <summary>
    /// Options offered by the subdivision picker, handled the same way as the sound options.
    /// </summary>
    private readonly IEnumerable<MetronomeBeatSubdivisionTypeOption> _metronomeBeatSubdivisionTypes = new[]
    {
        new MetronomeBeatSubdivisionTypeOption { Type = MetronomeBeatSubdivisionType.Single },
        new MetronomeBeatSubdivisionTypeOption { Type = MetronomeBeatSubdivisionType.Double },
        new MetronomeBeatSubdivisionTypeOption { Type = MetronomeBeatSubdivisionType.Triple },
        new MetronomeBeatSubdivisionTypeOption { Type = MetronomeBeatSubdivisionType.Quadruple },
        new MetronomeBeatSubdivisionTypeOption{ Type = MetronomeBeatSubdivisionType.Swing }
    };

    public MetronomePopupViewModel(
        INavigationService navigationService,
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        IMetronomeService metronomeService,
        IDialogsService dialogsService) : base(navigationService, telemetryService)
    {
        _settingsService = settingsService;
        _metronomeService = metronomeService;
        _dialogsService = dialogsService;

        // The play and accent commands wrap synchronous methods, while the three picker commands
        // take async methods that await a dialog.
        PlayCommand = new LockCommand(ExecutePlayCommand);
        BeatAccentChangedCommand = new LockCommand<SelectableBeatAccentType>(ExecuteBeatAccentChangedCommand);
        SelectMetronomeBeepSoundTypeCommand = new LockDelayAsyncCommand(ExcecuteSelectMetronomeBeepSoundTypeCommand);
        SelectMetronomeBeatSubdivisionTypeCommand = new LockDelayAsyncCommand(ExecuteSelectMetronomeBeatSubdivisionTypeCommand);
        SelectBpmCommand = new LockDelayAsyncCommand(ExecuteSelectBpmCommand);
    }

    public override string ScreenName
    {
        get => "Metronome popup";
    }

    #region Properties

    public LockCommand PlayCommand { get; }
    public LockCommand<SelectableBeatAccentType> BeatAccentChangedCommand { get; }
    public LockDelayAsyncCommand SelectMetronomeBeepSoundTypeCommand { get; }
    public LockDelayAsyncCommand SelectMetronomeBeatSubdivisionTypeCommand { get; }
    public LockDelayAsyncCommand SelectBpmCommand { get; }

    public int Bpm
    {
        get => _bpm;
        set
        {
            // Persisting and applying happen only when SetProperty reports a change, so picking
            // 120 while the tempo is already 120 writes nothing.
            if (SetProperty(ref _bpm, value))
            {
                ApplyBpm(_bpm);
            }
        }
    }

    public bool IsPlaying
    {
        get => _isPlaying;
        set => SetProperty(ref _isPlaying, value);
    }

    public int NumberOfBeats
    {
        get => _numberOfBeats;
        set
        {
            // Unlike Bpm, this setter applies every assignment, even an unchanged value. It
            // persists the count, hides accent slots at or past it (with 4 beats, slots 0 to 3
            // stay visible and 4 and up are hidden), then updates the service.
            _numberOfBeats = value;
            _settingsService.MetronomeNumberOfBeats = _numberOfBeats;

            for (int i = 0; i < BeatsAccents.Length; ++i)
            {
                BeatsAccents[i].IsVisible = i < _numberOfBeats;
            }

            _metronomeService.NumberOfBeats = value;
        }
    }

    public SelectableBeatAccentType[] BeatsAccents { get; private set; }
    public MetronomeBeepSoundType MetronomeBeepSoundType
    {
        get => _metronomeBeepSoundType;
        set => SetProperty(ref _metronomeBeepSoundType, value);
    }

    public MetronomeBeatSubdivisionType MetronomeBeatSubdivisionType
    {
        get => _metronomeBeatSubdivisionType;
        set => SetProperty(ref _metronomeBeatSubdivisionType, value);
    }

    #endregion Properties

    #region Implementation

    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        // Sounds are loaded first, and BeatsAccents is built here so it exists before
        // NumberOfBeats or the accent command touch it.
        _metronomeService.LoadSounds();
        InitializeBeatsAccents();

        _isPlaying = _metronomeService.IsPlaying;
        _initialIsPlaying = _isPlaying;

        // Backing fields are assigned directly, skipping the setters, so loading neither writes
        // the same values back to settings nor raises change notifications.
        _bpm = _settingsService.MetronomeBpm;
        _metronomeBeepSoundType = _settingsService.MetronomeBeepSoundType;
        _metronomeBeatSubdivisionType = _settingsService.MetronomeBeatSubdivisionType;
        _numberOfBeats = _settingsService.MetronomeNumberOfBeats;

        // When the metronome is already running, its current configuration is left untouched;
        // saved settings are pushed to the service only while it is stopped.
        if (!_isPlaying)
        {
            _metronomeService.Bpm = _bpm;
            _metronomeService.BeepSound = _metronomeBeepSoundType;
            _metronomeService.BeatSubdivision = _metronomeBeatSubdivisionType;
            _metronomeService.NumberOfBeats = _numberOfBeats;
            ApplyBeatsAccents();
        }
    }

    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);

        // Only a back navigation whose final play state differs from the one at open adds
        // metronomeIsPlaying, carrying the new state.
        if (parameters.NavigationMode == NavigationMode.Back && _isPlaying != _initialIsPlaying)
        {
            parameters.Add("metronomeIsPlaying", _isPlaying);
        }
    }

    #region Commands execute

    private void ExecutePlayCommand()
    {
        // The service's own state decides the direction of the toggle, and IsPlaying is read back
        // from the service afterwards rather than inverted locally.
        if (_metronomeService.IsPlaying)
        {
            _metronomeService.Stop();
        }
        else
        {
            _metronomeService.Start();
        }

        IsPlaying = _metronomeService.IsPlaying;
    }

    private void ExecuteBeatAccentChangedCommand(SelectableBeatAccentType type)
    {
        // The argument is not used: every accent is copied from the selectable items into the
        // service, and the service's array is then saved as the stored accents.
        ApplyBeatsAccents();
        _settingsService.MetronomeBeatsAccents = _metronomeService.BeatsAccents;
    }

    private async Task ExcecuteSelectMetronomeBeepSoundTypeCommand()
    {
        // A null result means the list was dismissed without a choice, which leaves settings and
        // service unchanged.
        var selectedItem = await _dialogsService.ShowActionList(_metronomeBeepSoundTypes);
        if (selectedItem == null)
            return;

        _settingsService.MetronomeBeepSoundType = selectedItem.Type;
        MetronomeBeepSoundType = selectedItem.Type;
        _metronomeService.BeepSound = selectedItem.Type;
    }

    private async Task ExecuteSelectMetronomeBeatSubdivisionTypeCommand()
    {
        var selectedItem = await _dialogsService.ShowActionList(_metronomeBeatSubdivisionTypes);
        if (selectedItem == null)
            return;

        _settingsService.MetronomeBeatSubdivisionType = selectedItem.Type;
        MetronomeBeatSubdivisionType = selectedItem.Type;
        _metronomeService.BeatSubdivision = selectedItem.Type;
    }

    private async Task ExecuteSelectBpmCommand()
    {
        var selectedOption = await _dialogsService.ShowActionList(AppConstants.BpmOptions);
        if (selectedOption == null) return;

        // BPM options are strings; the chosen one is parsed to an int and assigned through the Bpm
        // setter, which persists and applies it.
        Bpm = int.Parse(selectedOption);
    }
    #endregion

    private void ApplyBpm(int bpm)
    {
        // Called from the Bpm setter after the field has been updated; writes the tempo to
        // settings and to the service.
        _settingsService.MetronomeBpm = Bpm;
        _metronomeService.Bpm = _bpm;
    }

    private void InitializeBeatsAccents()
    {
        var savedAccents = _settingsService.MetronomeBeatsAccents;
        // Creates one item per slot of the service's accent array, takes each accent by index from
        // the saved settings, and shows only the slots below the saved beat count.
        BeatsAccents = IEnumerableExtensions.CreateMany(i => new SelectableBeatAccentType
        {
            IsVisible = i < _settingsService.MetronomeNumberOfBeats,
            Type = savedAccents[i]
        }, _metronomeService.BeatsAccents.Length)
            .ToArray();
    }

    private void ApplyBeatsAccents()
    {
        // Copies by index over the service array's length, which matches BeatsAccents because
        // InitializeBeatsAccents sized it from that same array.
        for (int i = 0; i < _metronomeService.BeatsAccents.Length; ++i)
        {
            _metronomeService.BeatsAccents[i] = BeatsAccents[i].Type;
        }
    }

    public void OnAppSleep()
    {
        // On sleep and on resume the displayed state is re-read from the service, so the view
        // shows what the service reports after the lifecycle change.
        IsPlaying = _metronomeService.IsPlaying;
    }

    public void OnAppResume()
    {
        IsPlaying = _metronomeService.IsPlaying;
    }

    #endregion Implementation
}
