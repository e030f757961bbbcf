/*
 * Shows the user's saved focus selections so one can be loaded back onto the fretboard or deleted.
 * Initialize takes the current key and string count from the navigation parameters. OnNavigatedTo
 * then loads the list from the focus selection service, marking and ordering entries against those
 * two values. Selecting an entry stores its id in settings and returns its notes and key to the
 * previous page through GoBackAsync parameters. Deleting asks for confirmation, removes the entry
 * and reloads the list.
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

namespace GuitarFretboard.ViewModels.Popups;

class LoadFocusSelectionPopupViewModel : BaseViewModel
{
    readonly IFocusSelectionService _focusSelectionService;
    readonly IDialogsService _dialogsService;
    readonly ISettingsService _settingsService;

    /// <summary>
    /// Describe the instrument currently on the fretboard; both disabling and ordering of saved
    /// selections compare against these two fields.
    /// </summary>
    NoteOffset _key;
    int _numberOfStrings;
    IEnumerable<FocusSelection> _focusSelections;
    bool _noSavedFocusSelections;


    public LoadFocusSelectionPopupViewModel(INavigationService navigationService,
                                            ITelemetryService telemetryService,
                                            IFocusSelectionService focusSelectionService,
                                            IDialogsService dialogsService,
                                            ISettingsService settingsService) : base(navigationService, telemetryService)
    {
        _focusSelectionService = focusSelectionService;
        _dialogsService = dialogsService;
        _settingsService = settingsService;

        SelectCommand = new LockDelayAsyncCommand<FocusSelection>(ExecuteSelectCommand, 250);
        DeleteCommand = new LockAsyncCommand<FocusSelection>(ExecuteDeleteCommand, 0);
    }
    
    public override string ScreenName
        => "Load focus selection popup";
    
    

    public LockDelayAsyncCommand<FocusSelection> SelectCommand { get; }
    public LockAsyncCommand<FocusSelection> DeleteCommand { get; }

    public IEnumerable<FocusSelection> FocusSelections
    {
        get => _focusSelections;
        set => SetProperty(ref _focusSelections, value);
    }

    public bool NoSavedFocusSelections
    {
        get => _noSavedFocusSelections;
        set => SetProperty(ref _noSavedFocusSelections, value);
    }

    
    //
    // METHODS  
    //
    
    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        // A missing parameter leaves the default, e.g. _numberOfStrings stays 0, so every
        // selection with a nonzero string count would be disabled.
        if (parameters.TryGetValue("key", out NoteOffset key))
        {
            _key = key;
        }
        
        if (parameters.TryGetValue("numberOfstrings", out int numberOfStrings))
        {
            _numberOfStrings = numberOfStrings;
        }
        
        IsBusy = true;
    }


    public override async void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // Coming back to this popup from another page keeps the already loaded list instead of
        // fetching it again.
        if (parameters.NavigationMode == NavigationMode.Back)
        {
            return;
        }
        
        IsBusy = true;
        
        // Load focus selections
        await LoadFocusSelections();
        
        IsBusy = false;
    }
    
    
    async Task LoadFocusSelections()
    {
        // Cleared first so the empty-state flag is not shown from a previous load while the new
        // one is in progress.
        NoSavedFocusSelections = false;
        
        var focusSelections = await _focusSelectionService.GetAll();
        
        // Entries for another string count stay in the list but are flagged; ExecuteSelectCommand
        // refuses flagged entries.
        focusSelections.ForEach(x => x.IsDisabled = x.NumberOfStrings != _numberOfStrings);

        // OrderBy on a bool puts false before true, so entries matching both string count and key
        // come first. For 6 strings in E, a 6-string E selection precedes a 6-string A one and a
        // 7-string E one, which keep the service's order among themselves because OrderBy is
        // stable.
        FocusSelections = focusSelections.OrderBy(x => x.NumberOfStrings != _numberOfStrings || x.Key != _key)
                                         .ToList();

        NoSavedFocusSelections = !FocusSelections.Any();
    }
    
    
    async Task ExecuteSelectCommand(FocusSelection focusSelection)
    {
        // Disabled entries only explain the string-count mismatch and leave the popup open.
        if (focusSelection.IsDisabled)
        {
            await _dialogsService.ShowMessage("Information", $"This focus selection can't be selected because it is made for {focusSelection.NumberOfStrings} string instrument but currently selected instrument has {_numberOfStrings} strings", "OK", true);
            
            return;
        }
        
        var parameters = new NavigationParameters
        {
            { "focusSelection", focusSelection.SelectedNotes },
            { "focusSelectionKey", focusSelection.Key },
        };

        _settingsService.LastFocusSelectionId = focusSelection.Id;
        
        _telemetryService.TrackAction("SelectFocusSelection");

        // The previous page receives the chosen notes and key as back-navigation parameters.
        await _navigationService.GoBackAsync(parameters);
    }
    
    
    async Task ExecuteDeleteCommand(FocusSelection focusSelection)
    {
        var answer = await _dialogsService.ShowConfirmation("Remove?", "Are you sure you want to remove focus selection?", "YES", "NO", true, true);

        if (!answer)
        {
            return;
        }
        
        IsBusy = true;

        // Cleared on every deletion, whichever entry is removed, so the stored id cannot refer to
        // the selection being deleted.
        _settingsService.LastFocusSelectionId = 0;
        await _focusSelectionService.Delete(focusSelection.Id);
        // Reloading recomputes disabled flags and ordering, and sets NoSavedFocusSelections once
        // the last entry is gone.
        await LoadFocusSelections();
            
        IsBusy = false;
        
        _telemetryService.TrackAction("DeleteFocusSelection");
    }
}
