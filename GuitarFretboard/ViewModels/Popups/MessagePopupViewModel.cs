/*
 * Backs a simple message popup whose title, text, button caption and outside-click behaviour all
 * come from navigation parameters read in Initialize. A caller can also pass a
 * TaskCompletionSource, which is completed with true when the popup is navigated away from,
 * letting the caller await its closing. The accept command only navigates back, so completion
 * happens in OnNavigatedFrom.
 */
using System.Threading.Tasks;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups;

class MessagePopupViewModel : BaseViewModel
{
    string _message;
    string _buttonTitle;
    bool _closeWhenClickedOutside;

    /// <summary>
    /// Owned by the caller; completing it is the only signal the caller gets that the popup has
    /// closed.
    /// </summary>
    TaskCompletionSource<bool> _taskCompletionSource;

    
    public MessagePopupViewModel(INavigationService navigationService,
                                 ITelemetryService telemetryService) : base(navigationService, telemetryService)
    {
        AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand, 250);
    }
    
    
    public LockDelayAsyncCommand AcceptCommand { get; }

    public override string ScreenName
        => "Message popup";
    
    public override bool TrackScreenEvent
        => false;

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public string ButtonTitle
    {
        get => _buttonTitle;
        set => SetProperty(ref _buttonTitle, value);
    }

    public bool CloseWhenClickedOutside
    {
        get => _closeWhenClickedOutside;
        set => SetProperty(ref _closeWhenClickedOutside, value);
    }
    
    
    //
    // METHODS  
    //
    
    public override void Initialize(NavigationParameters parameters)
    {
        base.Initialize(parameters);

        if (parameters.TryGetValue("title", out string title))
        {
            Title = title;
        }
        
        if (parameters.TryGetValue("message", out string message))
        {
            Message = message;
        }
        
        if (parameters.TryGetValue("buttonTitle", out string buttonTitle))
        {
            ButtonTitle = buttonTitle;
        }
        
        if (parameters.TryGetValue("closeWhenClickedOutside", out bool closeWhenClickedOutside))
        {
            CloseWhenClickedOutside = closeWhenClickedOutside;
        }
        
        // When no source is passed, the field stays null and the null-conditional call in
        // OnNavigatedFrom does nothing.
        if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<bool> taskCompletionSource))
        {
            _taskCompletionSource = taskCompletionSource;
        }
    }


    public override void OnNavigatedFrom(NavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);
        
        // TrySetResult does not throw if the source is already completed. Completing it here
        // rather than in ExecuteAcceptCommand releases the awaiting caller however the popup is
        // left.
        _taskCompletionSource?.TrySetResult(true);
    }


    async Task ExecuteAcceptCommand()
    {
        // No result is set here; OnNavigatedFrom completes the caller's task once navigation away
        // happens.
        await _navigationService.GoBackAsync(null);
    }
    
}
