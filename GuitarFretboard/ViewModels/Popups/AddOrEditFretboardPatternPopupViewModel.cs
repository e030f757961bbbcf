/*
 * Backs a popup where the user names a fretboard pattern and marks it as key-specific, while the
 * rest of the pattern's data arrives through navigation parameters. Initialize stores those
 * parameters in fields, and Save copies them onto the pattern before navigating back with it.
 * Cancel navigates back without it. Initialize has to run before Save, because it supplies the
 * pattern object that Save writes to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

internal class AddOrEditFretboardPatternPopupViewModel : BaseViewModel
{
    private string _name;
    private bool _isKeySpecific;
    private IEnumerable<FretboardLocation> _locations;
    private NoteOffset _key;
    private bool _isMutedStringIndicatorEnabled;
    private bool _isBarreIndicatorEnabled;
    private FretboardPattern _pattern;
    
    private readonly ISettingsService _settingsService;
    private readonly IDialogsService _dialogsService;

    public AddOrEditFretboardPatternPopupViewModel(
        INavigationService navigationService, 
        ITelemetryService telemetryService,
        ISettingsService settingsService,
        IDialogsService dialogsService) : base(navigationService, telemetryService)
    {
        _settingsService = settingsService;
        _dialogsService = dialogsService;
        
        // Both commands are wrapped in LockDelayAsyncCommand with an argument of 250, rather than
        // being plain async commands.
        CancelCommand = new LockDelayAsyncCommand(ExecuteCancelCommand, 250);
        SaveCommand = new LockDelayAsyncCommand(ExecuteSaveCommand, 250);
    }
    
    public override string ScreenName => "Add or Edit fretboard pattern popup";
    public LockDelayAsyncCommand CancelCommand { get; set; }
    public LockDelayAsyncCommand SaveCommand { get; set; }
    
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }
    
    public bool IsKeySpecific
    {
        get => _isKeySpecific;
        set => SetProperty(ref _isKeySpecific, value);
    }
    
    /// <summary>
    /// Holds display text only, built from the notes type in the settings with enharmonic
    /// equivalents joined by " / ". It is set only in Initialize.
    /// </summary>
    public string Key { get; private set; }

    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        // Each parameter is optional. A missing one leaves its field unchanged, so the two
        // indicator flags stay false unless they are passed.
        if (parameters.TryGetValue("pattern", out FretboardPattern pattern))
        {
            _pattern = pattern;
            
            Name = pattern.Name;
            IsKeySpecific = pattern.IsKeySpecific;
        }
        
        if (parameters.TryGetValue("locations", out IEnumerable<FretboardLocation> locations))
        {
            _locations = locations;
        }
        
        // The key is kept in two forms: as an offset to store on the pattern, and as the readable
        // Key text.
        if (parameters.TryGetValue("key", out NoteWithEnharmonic key))
        {
            _key = key.ToOffset();
            Key = _settingsService.NotesType.GetNameForNoteWithEnharmonicEquivalents(key, " / ");
        }
        
        if (parameters.TryGetValue("isMutedStringIndicatorEnabled", out bool isMutedStringIndicatorEnabled))
        {
            _isMutedStringIndicatorEnabled = isMutedStringIndicatorEnabled;
        }
        
        if (parameters.TryGetValue("isBarreIndicatorEnabled", out bool isBarreIndicatorEnabled))
        {
            _isBarreIndicatorEnabled = isBarreIndicatorEnabled;
        }
    }

    private async Task ExecuteSaveCommand()
    {
        // A name that is empty or only whitespace shows an error dialog and returns, so the popup
        // stays open.
        if (string.IsNullOrWhiteSpace(Name))
        {
            await _dialogsService.ShowMessage("Error", "Enter Name", "OK", true);
            return;
        }

        // Only Name and IsKeySpecific can be edited here. The other values are written back
        // exactly as Initialize received them.
        _pattern.Name = Name;
        _pattern.IsKeySpecific = IsKeySpecific;
        _pattern.Locations = _locations;
        _pattern.Key = _key;
        _pattern.IsMutedStringIndicatorEnabled = _isMutedStringIndicatorEnabled;
        _pattern.IsBarreIndicatorEnabled = _isBarreIndicatorEnabled;

        var parameters = new NavigationParameters
        {
            { "patternToAddOrUpdate", _pattern }
        };
        
        // The pattern is passed back under the key "patternToAddOrUpdate".
        await _navigationService.GoBackAsync(parameters);
    }

    private async Task ExecuteCancelCommand()
    {
        // Going back with null parameters carries no pattern back.
        await _navigationService.GoBackAsync(null);
    }
}
