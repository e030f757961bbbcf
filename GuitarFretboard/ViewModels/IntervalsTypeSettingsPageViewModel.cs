/*
 * View model for a settings page where the user picks how fretboard intervals are named and which
 * spelling of each interval is shown. On a forward navigation it loads the saved naming type,
 * comparison type and interval spellings from the settings service, and builds one group of
 * enharmonic options per interval. Every command writes its change back to settings straight away.
 * The selected naming type sets each option's Name, and the separately chosen equivalent type sets
 * its NameToCompare.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels;

internal class IntervalsTypeSettingsPageViewModel : BaseViewModel
{
    private readonly ISettingsService _settingsService;
    private readonly IDialogsService _dialogsService;
    private IEnumerable<IntervalTypeSelectable>? _intervalsTypes;
    private List<IntervalWithEnharmonicSelectableList>? _intervalsNamesOptions;
    private IntervalsType _intervalsType;
    private IntervalEquivalentType _intervalEquivalentType;
    /// <summary>
    /// Parsed once in the constructor from the stored default, and used by the reset command to
    /// choose which option in each group to select.
    /// </summary>
    private IEnumerable<IntervalWithEnharmonic> _defaultIntervalsSelection;
    /// <summary>
    /// Options offered by the comparison-type action list. Unlike the naming types, this list
    /// includes None, which clears the comparison names.
    /// </summary>
    private readonly IEnumerable<IntervalEquivalentTypeOption> _intervalEquivalentTypeOptions = new[]
    {
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.None
        },
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.IntervalsNumbers
        },
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.IntervalsEnglish
        },
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.IntervaslSymbols
        },
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.IntervalsSolfegeMovableDo
        },
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.IntervalsSolfegeMovableLa
        },
        new IntervalEquivalentTypeOption()
        {
            Type = IntervalEquivalentType.Semitones
        }
    };

    public override string ScreenName => "Intervals type settings";

    public LockDelayAsyncCommand CloseCommand { get; }
    public LockCommand<IntervalTypeSelectable> SelectIntervalsTypeCommand { get; }
    public LockCommand<IntervalWithEnharmonicSelectable> SelectIntervalNameCommand { get; }
    public LockDelayAsyncCommand SelectIntervalEquivalentTypeCommand { get; }
    public LockCommand ResetSelectionCommand { get; }

    public IEnumerable<IntervalTypeSelectable>? IntervalsTypes => _intervalsTypes;

    /// <summary>
    /// Setting a different list also raises a change for MaxIntervalNameNumberOfOptions, because
    /// that value is computed from this list and has no notification of its own.
    /// </summary>
    public List<IntervalWithEnharmonicSelectableList>? IntervalsNamesOptions
    {
        get => _intervalsNamesOptions;
        set
        {
            if (SetProperty(ref _intervalsNamesOptions, value))
                RaisePropertyChanged(nameof(MaxIntervalNameNumberOfOptions));
        }
    }

    public IntervalEquivalentType IntervalEquivalentType
    {
        get => _intervalEquivalentType;
        set => SetProperty(ref _intervalEquivalentType, value);
    }

    /// <summary>
    /// This is the size of the largest enharmonic group. With the groups built in OnNavigatedTo it
    /// is 3, for example "b2|#1|b9". It is 0 before any groups are loaded.
    /// </summary>
    public int MaxIntervalNameNumberOfOptions => IntervalsNamesOptions?.Max(x => x.Count) ?? 0;

    public IntervalsType IntervalsType
    {
        get => _intervalsType;
        set => SetProperty(ref _intervalsType, value);
    }

    public IntervalsTypeSettingsPageViewModel(INavigationService navigationService, ITelemetryService telemetryService,
        ISettingsService settingsService, IDialogsService dialogsService) : base(navigationService, telemetryService)
    {
        _settingsService = settingsService;
        _dialogsService = dialogsService;
        _defaultIntervalsSelection = IntervalWithEnharmonicExtensions.DeserializeIntervalsWithEnharmonics(_settingsService.StaticIntervalsDefault);

        CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand);
        SelectIntervalsTypeCommand = new LockCommand<IntervalTypeSelectable>(ExecuteSelectIntervalsTypeCommand);
        SelectIntervalNameCommand = new LockCommand<IntervalWithEnharmonicSelectable>(ExecuteSelectIntervalNameCommand);
        SelectIntervalEquivalentTypeCommand = new LockDelayAsyncCommand(ExecuteSelectIntervalEquivalentTypeCommand);
        ResetSelectionCommand = new LockCommand(ExecuteResetSelectionCommand);

        InitializeIntervalTypes();
        // Stays busy until OnNavigatedTo has filled in the selections and option groups.
        IsBusy = true;
    }

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // Returning to this page by back navigation keeps the state already loaded, so a user's
        // choices are not rebuilt from settings.
        if (parameters.NavigationMode == NavigationMode.Back)
            return;

        IntervalEquivalentType = _settingsService.IntervalsTypeSettingsIntervalEquivalentType;
        IntervalsType = _settingsService.IntervalsType;
        IntervalsTypes.ForEach(x => x.IsSelected = x.Type == IntervalsType);

        // Each space-separated token becomes one group, and its pipe-separated parts become that
        // group's alternative spellings. "5" gives a group with one option, and "b3|#2|#9" gives a
        // group with three. There are 12 groups in all.
        var intervalsNamesOptions = "1 b2|#1|b9 2|bb3|9 b3|#2|#9 3|b4|b11 4|#3|11 b5|#4|#11 5 b6|#5|b13 6|bb7|13 b7|#6|#13 7"
            .Split(" ")
            .Select(x => new IntervalWithEnharmonicSelectableList(x.Split("|")
                    .Select(interval => new IntervalWithEnharmonicSelectable()
                        {
                            Interval = interval.ToIntervalWithEnharmonic()
                        }
                    )))
            .ToList();

        intervalsNamesOptions.ForEach(x => x.ForEach(y =>
        {
            // Reads IntervalsType from the settings service directly. The property was set from
            // the same value just above.
            y.Name = _settingsService.IntervalsType.GetNameForInterval(y.Interval);
            // An option starts selected when a stored static interval matches both its interval
            // and its enharmonic.
            y.IsSelected = _settingsService.StaticIntervals.Any(i => i.Interval == y.Interval.Interval && i.Enharmonic == y.Interval.Enharmonic);
        }));

        IntervalsNamesOptions = intervalsNamesOptions;

        // Runs after the groups are assigned, because it writes into every option of
        // IntervalsNamesOptions.
        UpdateNameToCompare();
        IsBusy = false;
    }

    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);

        // The flag is added on every back navigation from this page, whether or not anything
        // changed.
        if (parameters.NavigationMode == NavigationMode.Back)
            parameters.Add("intervalsTypeChanged", true);
    }

    private async Task ExecuteCloseCommand()
        => await _navigationService.GoBackAsync();

    private void ExecuteSelectIntervalsTypeCommand(IntervalTypeSelectable intervalsType)
    {
        // Compares by reference, so only the tapped entry stays selected.
        IntervalsTypes.ForEach(x => x.IsSelected = x == intervalsType);
        _settingsService.IntervalsType = intervalsType.Type;
        IntervalsType = intervalsType.Type;
        // Only the display names change here. NameToCompare depends on IntervalEquivalentType, so
        // it is left as it is.
        IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.Name = IntervalsType.GetNameForInterval(y.Interval)));
        // Saves the current spellings again along with the new naming type.
        SaveStaticIntervalsSelection();
    }

    private void ExecuteSelectIntervalNameCommand(IntervalWithEnharmonicSelectable selectedInterval)
    {
        // Finds the group that holds the tapped option, then selects it and clears its siblings,
        // so each group keeps one chosen spelling.
        IntervalsNamesOptions.First(x => x.Any(n => n == selectedInterval))
            .ForEach(x => x.IsSelected = x == selectedInterval);
        SaveStaticIntervalsSelection();
    }

    private void ExecuteResetSelectionCommand()
    {
        // In each group, selects the option whose interval and enharmonic match an entry in the
        // stored default, and clears the others.
        IntervalsNamesOptions.ForEach(x => x.ForEach(n =>
            n.IsSelected = n.Interval != null && _defaultIntervalsSelection
                .Any(d => d.Interval == n.Interval.Interval && d.Enharmonic == n.Interval.Enharmonic)));
        SaveStaticIntervalsSelection();
    }

    private async Task ExecuteSelectIntervalEquivalentTypeCommand()
    {
        var newType = await _dialogsService.ShowActionList(_intervalEquivalentTypeOptions, true);

        // A null result from the dialog leaves the type, settings and names as they were.
        if (newType == null)
            return;

        _settingsService.IntervalsTypeSettingsIntervalEquivalentType = newType.Type;
        IntervalEquivalentType = newType.Type;
        UpdateNameToCompare();
    }

    private void UpdateNameToCompare()
    {
        // Fills NameToCompare for every option using the naming scheme that matches the equivalent
        // type. None empties it instead.
        switch (IntervalEquivalentType)
        {
            case IntervalEquivalentType.None:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = string.Empty));
                break;
            case IntervalEquivalentType.IntervalsNumbers:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.Numbers.GetNameForInterval(y.Interval)));
                break;
            case IntervalEquivalentType.IntervalsEnglish:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.English.GetNameForInterval(y.Interval)));
                break;
            case IntervalEquivalentType.IntervalsSolfegeMovableDo:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.SolfegeMovableDo.GetNameForInterval(y.Interval)));
                break;
            case IntervalEquivalentType.IntervalsSolfegeMovableLa:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.SolfegeMovableLa.GetNameForInterval(y.Interval)));
                break;
            case IntervalEquivalentType.IntervaslSymbols:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.Symbols.GetNameForInterval(y.Interval)));
                break;
            case IntervalEquivalentType.Semitones:
                IntervalsNamesOptions.ForEach(x => x.ForEach(y => y.NameToCompare = IntervalsType.Semitones.GetNameForInterval(y.Interval)));
                break;
        }
    }

    private void SaveStaticIntervalsSelection()
    {
        // Stores one interval per group, in group order: the first selected option in each group.
        // Every group needs a selected option at this point, because First throws when none
        // matches.
        _settingsService.StaticIntervals =
            IntervalsNamesOptions.Select(x => x.First(i => i.IsSelected).Interval).ToList();
    }

    private void InitializeIntervalTypes()
    {
        // Selection flags are not set here. OnNavigatedTo sets them from the stored type, and the
        // select command changes them.
        _intervalsTypes = new[]
        {
            new IntervalTypeSelectable()
            {
                Type = IntervalsType.Numbers
            },
            new IntervalTypeSelectable()
            {
                Type = IntervalsType.English
            },
            new IntervalTypeSelectable()
            {
                Type = IntervalsType.Symbols
            },
            new IntervalTypeSelectable()
            {
                Type = IntervalsType.SolfegeMovableDo
            },
            new IntervalTypeSelectable()
            {
                Type = IntervalsType.SolfegeMovableLa
            },
            new IntervalTypeSelectable()
            {
                Type = IntervalsType.Semitones
            }
        };
    }
}
