/*
 * Lets the user name a fretboard focus selection and save it as a new record or over an existing
 * one. Initialize copies the selection id, key, string count and selected locations out of the
 * navigation parameters. OnNavigatedTo then loads the stored name when a non-zero id was passed.
 * The save command checks the name, builds a FocusSelection from those captured values, adds or
 * updates it through the focus selection service, and navigates back. An id of zero means a new
 * selection at every step.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

internal class SaveFocusSelectionPopupViewModel : BaseViewModel
{
    private readonly IDialogsService _dialogsService;
    private readonly IFocusSelectionService _focusSelectionService;
    private readonly ISettingsService _settingsService;

    private string _name;
    private NoteOffset _key;
    private int _numberOfStrings;
    private IEnumerable<FretboardLocation> _focusSelection;
    /// <summary>
    /// Stays 0 when no id parameter arrives, which marks the popup as creating a new selection; any
    /// other value is the record being edited.
    /// </summary>
    private int _focusSelectionId;

    public SaveFocusSelectionPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService, IDialogsService dialogsService, IFocusSelectionService focusSelectionService, ISettingsService settingsService) : base(navigationService, telemetryService)
    {
        _dialogsService = dialogsService;
        _focusSelectionService = focusSelectionService;
        _settingsService = settingsService;

        SaveCommand = new LockDelayAsyncCommand(ExecuteSaveCommand);
    }

    public LockDelayAsyncCommand SaveCommand { get; }

    public override string ScreenName => "Save focus selection popup";

    public string Name
    {
        get
        {
            return _name;
        }

        set
        {
            _ = SetProperty(ref _name, value);
        }
    }

    /// <summary>
    /// Every parameter is optional; a missing one leaves its field at the default (0, default
    /// NoteOffset, or null), and that value is what the save command stores.
    /// </summary>
    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        if (parameters.TryGetValue(ConstantsService.ParamFocusSelectionId, out int focusSelectionId))
        {
            _focusSelectionId = focusSelectionId;
        }

        if (parameters.TryGetValue(ConstantsService.ParamKey, out NoteOffset key))
        {
            _key = key;
        }

        if (parameters.TryGetValue(ConstantsService.ParamNumberOfstrings, out int numberOfstrings))
        {
            _numberOfStrings = numberOfstrings;
        }

        if (parameters.TryGetValue(ConstantsService.ParamFocusSelection, out IEnumerable<FretboardLocation> focusSelection))
        {
            _focusSelection = focusSelection;
        }
    }

    public override async void OnNavigatedTo(NavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // Depends on Initialize having run first, because it is the only place _focusSelectionId
        // is set.
        if (_focusSelectionId != 0)
        {
            IsBusy = true;

            // Replaces Name with the stored name, so editing starts from the saved value rather
            // than an empty field.
            Name = (await _focusSelectionService.Get(_focusSelectionId)).Name;

            IsBusy = false;
        }
    }

    private async Task ExecuteSaveCommand()
    {
        // Empty or whitespace-only names are rejected before IsBusy is set, so the popup stays
        // open and is not left busy.
        if (string.IsNullOrWhiteSpace(Name))
        {
            await _dialogsService.ShowMessage("Error", "Name is required");

            return;
        }

        IsBusy = true;

        FocusSelection focusSelection = new()
        {
            Name = Name,
            NumberOfStrings = _numberOfStrings,
            Key = _key,
            SelectedNotes = _focusSelection
        };

        if (_focusSelectionId == 0)
        {
            // The id returned for the new record is stored as LastFocusSelectionId, so the
            // selection just created becomes the last one used.
            int insertedFocusSelectionId = await _focusSelectionService.Add(focusSelection);

            _settingsService.LastFocusSelectionId = insertedFocusSelectionId;

            _telemetryService.TrackAction("AddFocusSelection");
        }
        else
        {
            // Id is assigned only on this branch, so Update targets the record that was opened;
            // the add branch leaves Id unset for the service to fill.
            focusSelection.Id = _focusSelectionId;

            await _focusSelectionService.Update(focusSelection);

            _telemetryService.TrackAction("UpdateFocusSelection");
        }

        await _navigationService.GoBackAsync();

        IsBusy = false;
    }
}
