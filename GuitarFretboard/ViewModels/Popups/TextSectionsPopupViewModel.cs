/*
 * Shows a titled list of text sections with one button, all given by the caller, and tells the
 * caller when the popup goes away. Initialize copies the optional "title", "textSections",
 * "buttonTitle", "closeWhenClickedOutside" and "taskCompletionSource" parameters into properties.
 * Accept simply goes back. OnNavigatedFrom completes the caller's task with true, so awaiting code
 * resumes however the popup was left.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class TextSectionsPopupViewModel : BaseViewModel
    {
        private IEnumerable<TextSection>? _textSections;
        private string? _buttonTitle;
        /// <summary>
        /// Only stored and exposed for binding; this class does not act on it.
        /// </summary>
        private bool _closeWhenClickedOutside;

        /// <summary>
        /// Always completed with true: it marks that the popup closed, not which way it closed.
        /// </summary>
        private TaskCompletionSource<bool>? _taskCompletionSource;

        public TextSectionsPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService)
            : base(navigationService, telemetryService)
        {
            AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
        }

        public override string ScreenName => "Text sections popup";

        /// <summary>
        /// This popup turns off the screen event tracking that BaseViewModel uses.
        /// </summary>
        public override bool TrackScreenEvent => false;

        public LockDelayAsyncCommand AcceptCommand { get; }

        public IEnumerable<TextSection>? TextSections
        {
            get => _textSections;
            set => SetProperty(ref _textSections, value);
        }

        public string? ButtonTitle
        {
            get => _buttonTitle;
            set => SetProperty(ref _buttonTitle, value);
        }

        public bool CloseWhenClickedOutside
        {
            get => _closeWhenClickedOutside;
            set => SetProperty(ref _closeWhenClickedOutside, value);
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("title", out string? title))
            {
                Title = title;
            }
            if (parameters.TryGetValue("textSections", out IEnumerable<TextSection> textSections))
            {
                TextSections = textSections;
            }
            if (parameters.TryGetValue("buttonTitle", out string? buttonTitle))
            {
                ButtonTitle = buttonTitle;
            }
            // Without this parameter the flag keeps its default of false.
            if (parameters.TryGetValue("closeWhenClickedOutside", out bool closeWhenClickedOutside))
            {
                CloseWhenClickedOutside = closeWhenClickedOutside;
            }
            if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<bool> taskCompletionSource))
            {
                _taskCompletionSource = taskCompletionSource;
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Runs on any navigation away, not just back. TrySetResult keeps a second departure
            // from throwing.
            _taskCompletionSource?.TrySetResult(true);
        }

        private async Task ExecuteAcceptCommand()
        {
            // Closing the popup is all the button does; the result comes from OnNavigatedFrom.
            await _navigationService.GoBackAsync(null);
        }
    }
}
