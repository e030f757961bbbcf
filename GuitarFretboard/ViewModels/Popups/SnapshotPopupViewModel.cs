/*
 * Lets the user choose how a fretboard snapshot is taken: whole, visible part or a fret range, a
 * height in pixels, and whether to add a title. The three text fields are filtered to digits on
 * every edit and saved to settings as soon as they contain a digit, so last values come back next
 * time. Save checks the values and builds a SnapshotOptions, then goes back. When the popup is
 * left by back navigation, OnNavigatedFrom completes the caller's TaskCompletionSource with those
 * options. If Save never succeeded, the result is null, which means cancelled.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class SnapshotPopupViewModel : BaseViewModel
    {
        private readonly IDialogsService _dialogsService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Supplied by the caller in OnNavigatedTo; it gets the result only on back navigation.
        /// </summary>
        private TaskCompletionSource<SnapshotOptions?>? _taskCompletionSource;
        /// <summary>
        /// Stays null until ExecuteSaveCommand passes every check.
        /// </summary>
        private SnapshotOptions? _snapshotOptions;

        private string? _heightResolution;
        
        private string? _fromFret;

        private string? _toFret;

        private FretboardSnapshotType _snapshotType;

        private bool _addTitle;

        public SnapshotPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService, IDialogsService dialogsService, ISettingsService settingsService)
            : base(navigationService, telemetryService)
        {
            _dialogsService = dialogsService;
            _settingsService = settingsService;
            SaveCommand = new LockDelayAsyncCommand(ExecuteSaveCommand);
            ChangeSnapshotTypeCommand = new LockCommand<FretboardSnapshotType>(ExecuteChangeSnapshotTypeCommand);
            ChangeAddTitleCommand = new LockCommand(ExecuteChangeAddTitleCommand);

            // The text fields start from the persisted numbers, so the popup reopens with the last
            // values entered.
            _heightResolution = _settingsService.SnapshotHeightResolution.ToString();
            _fromFret = _settingsService.SnapshotFromFret.ToString();
            _toFret = _settingsService.SnapshotToFret.ToString();
        }

        public override string ScreenName => "Snapshot popup";

        public LockDelayAsyncCommand SaveCommand { get; }

        public LockCommand<FretboardSnapshotType> ChangeSnapshotTypeCommand { get; }

        public LockCommand ChangeAddTitleCommand { get; }

        public string? HeightResolution
        {
            get => _heightResolution;
            set
            {
                // Example: "12a345" becomes "12345", is cut to "1234", and 1234 is stored in
                // settings. A cap of four digits keeps int.Parse at or below 9999, so it cannot
                // overflow.
                _heightResolution = value.ToDigitsOnly();

                if (_heightResolution.Length > 4)
                {
                    _heightResolution = _heightResolution.Substring(0, 4);
                }

                // Input with no digits leaves the stored setting unchanged, while the field itself
                // shows the empty text.
                if (value.AnyDigit())
                {
                    _settingsService.SnapshotHeightResolution = int.Parse(_heightResolution);
                }

                // Raised even when nothing changed, so the binding gets the cleaned text back
                // after non-digit input.
                RaisePropertyChanged(nameof(HeightResolution));
            }
        }

        public FretboardSnapshotType SnapshotType
        {
            get => _snapshotType;
            set 
            { 
                // The three Is* flags depend on SnapshotType, so they are raised together here.
                SetProperty(ref _snapshotType, value);

                RaisePropertyChanged(nameof(IsSpanshotTypeWhole));
                RaisePropertyChanged(nameof(IsSpanshotTypeVisible));
                RaisePropertyChanged(nameof(IsSpanshotTypeFretsRange));
            }
        }

        public string? FromFret
        {
            get => _fromFret;
            set
            {
                // Input is cut to 4 characters. The 0 to 24 range is checked only on save.
                _fromFret = value.ToDigitsOnly();

                if (_fromFret.Length > 4)
                {
                    _fromFret = _fromFret.Substring(0, 4);
                }

                if (value.AnyDigit())
                {
                    _settingsService.SnapshotFromFret = int.Parse(_fromFret);
                }

                RaisePropertyChanged(nameof(FromFret));
            }
        }

        public string? ToFret
        {
            get => _toFret;
            set
            {
                // Same filtering, four-character cap and saving to settings as HeightResolution.
                _toFret = value.ToDigitsOnly(); 

                if (_toFret.Length > 4)
                {
                    _toFret = _toFret.Substring(0, 4);
                }

                if (value.AnyDigit())
                {
                    _settingsService.SnapshotToFret = int.Parse(_toFret);
                }

                RaisePropertyChanged(nameof(ToFret));
            }
        }

        public bool AddTitle
        {
            get => _addTitle;
            set => SetProperty(ref _addTitle, value);
        }

        public bool IsSpanshotTypeWhole => SnapshotType == FretboardSnapshotType.Whole;
        public bool IsSpanshotTypeVisible => SnapshotType == FretboardSnapshotType.Visible;
        public bool IsSpanshotTypeFretsRange => SnapshotType == FretboardSnapshotType.FretsRange;

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<SnapshotOptions?> taskCompletionSource))
            {
                _taskCompletionSource = taskCompletionSource;
            }
            if (parameters.TryGetValue("title", out string? title))
            {
                Title = title;
            }

            // Setting a different value first means the second assignment always differs from the
            // current one. So the setting is applied as a real change, and the Is* flags refresh
            // even when it matches the field's value.
            SnapshotType = FretboardSnapshotType.FretsRange;
            SnapshotType = _settingsService.SnapshotType;

            // Same reason as above: toggling first makes the assignment from settings a real
            // change.
            AddTitle = !_settingsService.SnapshotAddTitle;
            AddTitle = _settingsService.SnapshotAddTitle;
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Only back navigation gives a result, so leaving forward does not complete the
            // caller's task. TrySetResult does not throw if the task is already done.
            if (_taskCompletionSource != null && parameters.NavigationMode == NavigationMode.Back)
            {
                _taskCompletionSource.TrySetResult(_snapshotOptions);
            }
        }

        /// <summary>
        /// The choice is saved to settings before the view state is updated.
        /// </summary>
        private void ExecuteChangeSnapshotTypeCommand(FretboardSnapshotType snapshotType)
        {
            _settingsService.SnapshotType = snapshotType;

            SnapshotType = snapshotType;
        }

        private void ExecuteChangeAddTitleCommand()
        {
            AddTitle = !AddTitle;

            _settingsService.SnapshotAddTitle = AddTitle;
        }

        private async Task ExecuteSaveCommand()
        {
            // Checks run in this order and stop at the first failure, showing one message. The
            // order is: height present, height from 50 to 4096, and then, for a fret range, both
            // ends present, each from 0 to MaxNumberOfFrets, and FROM not above TO.
            if (string.IsNullOrEmpty(HeightResolution))
            {
                await _dialogsService.ShowMessage("Error", "HeightResolution is required", "OK", true);
                return;
            }

            // HeightResolution holds only digits, at most four, so this parse does not throw once
            // it is not empty.
            int heightResolution = int.Parse(HeightResolution);

            if (heightResolution < 50)
            {
                await _dialogsService.ShowMessage("Error", "Minimum HeightResolution is 50", "OK", true);
                return;
            }

            if (heightResolution > 4096)
            {
                await _dialogsService.ShowMessage("Error", "Maximum HeightResolution is 4096", "OK", true);
                return;
            }

            if (SnapshotType == FretboardSnapshotType.FretsRange)
            {
                if (string.IsNullOrEmpty(FromFret) || string.IsNullOrEmpty(ToFret))
                {
                    await _dialogsService.ShowMessage("Error", "FROM and TO are required to make Frets Range snapshot", "OK", true);
                    return;
                }
            }

            // For Whole and Visible snapshots both fret bounds stay 0; they are only checked and
            // filled for FretsRange.
            int from = 0;
            int to = 0;

            if (SnapshotType == FretboardSnapshotType.FretsRange)
            {
                from = int.Parse(FromFret);
                to = int.Parse(ToFret);

                if (from < 0 || from > AppConstants.MaxNumberOfFrets)
                {
                    await _dialogsService.ShowMessage("Error", "FROM has to be in range from 0 to 24", "OK", true);
                    return;
                }

                if (to < 0 || to > AppConstants.MaxNumberOfFrets)
                {
                    await _dialogsService.ShowMessage("Error", "TO has to be in range from 0 to 24", "OK", true);
                    return;
                }

                // Example: FROM "3" and TO "12" pass, but FROM "12" and TO "3" stop here. Equal
                // values such as 5 and 5 pass.
                if (from > to)
                {
                    await _dialogsService.ShowMessage("Error", "FROM can't be bigger than TO", "OK", true);
                    return;
                }
            }

            _snapshotOptions = new SnapshotOptions
            {
                Type = SnapshotType,
                HeightResolution = heightResolution,
                FromFret = from,
                ToFret = to,
            };

            // Title is the value passed in OnNavigatedTo; without AddTitle the options carry no
            // title.
            if (AddTitle)
            {
                _snapshotOptions.Title = Title;
            }

            // The options are not returned here; they reach the caller when OnNavigatedFrom runs
            // during this back navigation.
            await _navigationService.GoBackAsync(null);
        }
    }
}
