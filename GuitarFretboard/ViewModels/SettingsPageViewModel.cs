using GuitarFretboard.Constants;
using System;
using System.Threading.Tasks;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Navigation;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace GuitarFretboard.ViewModels
{
    internal class SettingsPageViewModel : BaseViewModel
    {
        #region Fields

        private readonly ISettingsService _settingsService;
        private readonly IPurchaseService _purchaseService;
        private readonly IDialogsService _dialogsService;
        private readonly IBackupService _backupService;
        private readonly IScaleService _scaleService;
        private readonly ITuningService _tuningService;
        private readonly IFretboardPaletteService _fretboardPaletteService;
        private readonly IFocusSelectionService _focusSelectionService;
        private readonly IScalePaletteService _scalePaletteService;
        private readonly IFavoriteScaleService _favoriteScaleService;
        private readonly IDatabaseService _databaseService;

        private int _numberOfFrets;
        private int _initialNumberOfFrets;
        private bool _noteMarkerCircle;
        private bool _initialNoteMarkerCircle;
        private bool _isLefty;
        private bool _initialIslefty;
        private bool _initialIsNoteSoundEnabled;
        private bool _initialIsZoomEnabled;
        private float _initialMarkerSizeScale;
        private bool _initialIsAllStringsSameGauge;
        private bool _initialShowFretboardFretNumbers;
        private bool _initialIsFretDistanceEven;
        private int _initialHalfStringFret;

        private bool _zoomWasReset;
        private bool _fretboardDotsChanged;
        private bool _notesTypeChanged;
        private bool _intervalsTypeChanged;

        #endregion Fields

        public SettingsPageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService,
            IPurchaseService purchaseService,
            IDialogsService dialogsService,
            IBackupService backupService,
            IScaleService scaleService,
            ITuningService tuningService,
            IFretboardPaletteService fretboardPaletteService,
            IFocusSelectionService focusSelectionService,
            IScalePaletteService scalePaletteService,
            IFavoriteScaleService favoriteScaleService,
            IDatabaseService databaseService)
            : base(navigationService, telemetryService)
        {
            _settingsService = settingsService;
            _purchaseService = purchaseService;
            _dialogsService = dialogsService;
            _backupService = backupService;
            _scaleService = scaleService;
            _tuningService = tuningService;
            _fretboardPaletteService = fretboardPaletteService;
            _focusSelectionService = focusSelectionService;
            _scalePaletteService = scalePaletteService;
            _favoriteScaleService = favoriteScaleService;
            _databaseService = databaseService;

            // initialize settings
            _numberOfFrets = _settingsService.NumberOfFrets;

            // initialize initial values
            _initialNumberOfFrets = _settingsService.NumberOfFrets;
            _noteMarkerCircle = _settingsService.NoteMarkerCircle;
            _initialNoteMarkerCircle = _noteMarkerCircle;
            _isLefty = _settingsService.IsLefty;
            _initialIslefty = _isLefty;
            _initialIsZoomEnabled = _settingsService.IsZoomEnabled;
            _initialIsNoteSoundEnabled = _settingsService.IsNoteSoundEnabled;
            _initialMarkerSizeScale = _settingsService.MarkerSizeScale;
            _initialIsAllStringsSameGauge = _settingsService.IsAllStringsSameGauge;
            _initialShowFretboardFretNumbers = _settingsService.ShowFretboardFretNumbers;
            _initialIsFretDistanceEven = _settingsService.IsFretsDistanceEven;
            _initialHalfStringFret = _settingsService.HalfStringFret;

            // prepare commands
            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
            ChangeNoteMarkerShapeCommand = new LockCommand<bool>(ExecuteChangeNoteMarkerShapeCommand);
            ChangeIsLeftyCommand = new LockCommand<bool>(ExecuteChangeIsLeftyCommand);
            RestorePurchasesCommand = new LockDelayAsyncCommand(ExecuteRestorePurchasesCommand, 250);
            ResetZoomCommand = new LockDelayAsyncCommand(ExecuteResetZoomCommand, 250);
            NotesTypeSettingsCommand = new LockDelayAsyncCommand(ExecuteNotesTypeSettingsCommand, 250);
            IntervalsTypeSettingsCommand = new LockDelayAsyncCommand(ExecuteIntervalsTypeSettingsCommand, 250);
            FretboardDotsSettingsCommand = new LockDelayAsyncCommand(ExecuteFretboardDotsSettingsCommand, 250);
            BackupAndRestoreCommand = new LockDelayAsyncCommand(ExecuteBackupAndRestoreCommand, 250);
            SelectFocusKeyChangeActionCommand = new LockDelayAsyncCommand(ExecuteSelectFocusKeyChangeActionCommand, 250);
            ConsumeForeverPurchaseCommand = new LockDelayAsyncCommand(
                async () => await ExecuteConsumeForeverPurchaseCommand(),
                250);
        }

        #region Commands

        public LockDelayAsyncCommand CloseCommand { get; }
        public LockCommand<bool> ChangeNoteMarkerShapeCommand { get; }
        public LockCommand<bool> ChangeIsLeftyCommand { get; }
        public LockDelayAsyncCommand RestorePurchasesCommand { get; }
        public LockDelayAsyncCommand ResetZoomCommand { get; }
        public LockDelayAsyncCommand NotesTypeSettingsCommand { get; }
        public LockDelayAsyncCommand IntervalsTypeSettingsCommand { get; }
        public LockDelayAsyncCommand FretboardDotsSettingsCommand { get; }
        public LockDelayAsyncCommand SelectFocusKeyChangeActionCommand { get; }
        public LockDelayAsyncCommand BackupAndRestoreCommand { get; }
        public LockDelayAsyncCommand ConsumeForeverPurchaseCommand { get; }

        #endregion Commands

        #region Presentation properties

        public override string ScreenName => "Settings";

        public int MinNumberOfFrets => AppConstants.MinNumberOfFrets;

        public int MaxNumberOfFrets => AppConstants.MaxNumberOfFrets;

        public int NumberOfFrets
        {
            get => _numberOfFrets;
            set => SetProperty(ref _numberOfFrets, value);
        }

        public bool KeepScreenOn
        {
            get => _settingsService.KeepScreenOn;
            set
            {
                DeviceDisplay.KeepScreenOn = value;
                _settingsService.KeepScreenOn = value;
                _telemetryService.TrackProperty(nameof(KeepScreenOn), value.ToString());
            }
        }

        public bool NoteMarkerCicle
        {
            get => _noteMarkerCircle;
            set => SetProperty(ref _noteMarkerCircle, value);
        }

        public bool IsLefty
        {
            get => _isLefty;
            set => SetProperty(ref _isLefty, value);
        }

        public bool IsZoomEnabled
        {
            get => _settingsService.IsZoomEnabled;
            set
            {
                _settingsService.IsZoomEnabled = value;
                _telemetryService.TrackProperty("IsFretboardZoomEnabled", value.ToString());
            }
        }

        public bool IsNoteSoundEnabled
        {
            get => _settingsService.IsNoteSoundEnabled;
            set
            {
                _settingsService.IsNoteSoundEnabled = value;
                _telemetryService.TrackProperty(nameof(IsNoteSoundEnabled), value.ToString());
            }
        }

        public float MarkerSizeScale
        {
            get => _settingsService.MarkerSizeScale;
            set => _settingsService.MarkerSizeScale = value;
        }

        public bool IsAllStringsSameGauge
        {
            get => _settingsService.IsAllStringsSameGauge;
            set => _settingsService.IsAllStringsSameGauge = value;
        }

        public bool ShowFretboardFretNumbers
        {
            get => _settingsService.ShowFretboardFretNumbers;
            set
            {
                _settingsService.ShowFretboardFretNumbers = value;
                _telemetryService.TrackProperty(nameof(ShowFretboardFretNumbers), value.ToString());
            }
        }

        public bool IsFretDistanceEven
        {
            get => _settingsService.IsFretsDistanceEven;
            set
            {
                _settingsService.IsFretsDistanceEven = value;
                RaisePropertyChanged(nameof(IsFretDistanceEven));
                _telemetryService.TrackProperty(nameof(IsFretDistanceEven), value.ToString());
            }
        }

        public int HalfStringFret
        {
            get => _settingsService.HalfStringFret;
            set => _settingsService.HalfStringFret = value;
        }

        public FocusKeyChangeAction FocusKeyChangeAction
        {
            get => _settingsService.FocusKeyChangeAction;
            set
            {
                if (_settingsService.FocusKeyChangeAction == value)
                    return;

                _settingsService.FocusKeyChangeAction = value;
                RaisePropertyChanged(nameof(FocusKeyChangeAction));
                RaisePropertyChanged(nameof(FocusKeyChangeActionString));
                _telemetryService.TrackProperty(nameof(FocusKeyChangeAction), value.ToString());
            }
        }

        public string FocusKeyChangeActionString => FocusKeyChangeActionToString(FocusKeyChangeAction);

        public bool IsFocusKeyChangeActionSet => _settingsService.FocusKeyChangeAction != FocusKeyChangeAction.None;

        public bool StopMetronomeWhenLeavingApp
        {
            get => _settingsService.StopMetronomeWhenLeavingApp;
            set
            {
                _settingsService.StopMetronomeWhenLeavingApp = value;
                _telemetryService.TrackProperty(nameof(StopMetronomeWhenLeavingApp), value.ToString());
            }
        }

        public bool IsPro => _settingsService.IsPro;

        public bool IsTestMode
        {
#if TEST || DEBUG
            get => true;
#else
            get => false;
#endif
        }

        #endregion Presentation properties

        #region Overrides

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (parameters.NavigationMode == NavigationMode.New)
                return;

            if (_initialNumberOfFrets != NumberOfFrets)
            {
                // these values must not be above NumberOfFrets
                _settingsService.NumberOfFrets = NumberOfFrets;
                _settingsService.TrainerEndFret = Math.Min(_settingsService.TrainerEndFret, NumberOfFrets);
                // clean backuped selections (frets out of bounds)
                _settingsService.CleanSelectedPatternIds();
                _settingsService.FocusedFretLocations = null;
                _settingsService.LastFocusSelectionId = 0;

                _telemetryService.TrackProperty(nameof(NumberOfFrets), NumberOfFrets.ToString());
                parameters.Add("numberOfFretsChanged", true);
            }
            if (_initialNoteMarkerCircle != NoteMarkerCicle)
                parameters.Add("noteMarkerCircle", NoteMarkerCicle);
            if (_initialIslefty != IsLefty)
                parameters.Add("isLefty", IsLefty);
            if (_initialIsNoteSoundEnabled != IsNoteSoundEnabled)
                parameters.Add("isNoteSoundEnabled", IsNoteSoundEnabled);
            if (_initialIsZoomEnabled != IsZoomEnabled)
                parameters.Add("isZoomEnabled", IsZoomEnabled);
            if (_initialMarkerSizeScale != MarkerSizeScale)
                parameters.Add("markerSizeScaleChanged", true);
            if (_initialIsAllStringsSameGauge != IsAllStringsSameGauge)
                parameters.Add("isAllStringsSameGaugesChanged", true);
            if (_initialShowFretboardFretNumbers != ShowFretboardFretNumbers)
                parameters.Add("showFretboardFretNumbersChanged", true);
            if (_initialIsFretDistanceEven != IsFretDistanceEven)
            {
                _settingsService.ResetZoom();
                _settingsService.ResetTrainerZoom();
                _zoomWasReset = true;

                parameters.Add("isFretDistanceEvenChanged", true);
            }
            if (_initialHalfStringFret != HalfStringFret)
            {
                _settingsService.ResetZoom();
                _settingsService.ResetTrainerZoom();
                _zoomWasReset = true;

                parameters.Add("halfStringFretChanged", true);
            }

            if (_zoomWasReset)
                parameters.Add("zoomChanged", true);
            if (_fretboardDotsChanged)
                parameters.Add("fretboardDotsChanged", true);
            if (_notesTypeChanged)
                parameters.Add("notesTypeChanged", true);
            if (_intervalsTypeChanged)
                parameters.Add("intervalsTypeChanged", true);
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.NavigationMode == NavigationMode.Back)
            {
                if (parameters.TryGetValue("fretboardDotsChanged", out bool fretboardDotsChanged) && fretboardDotsChanged)
                    _fretboardDotsChanged = true;
                if (parameters.TryGetValue("notesTypeChanged", out bool notesTypeChanged) && notesTypeChanged)
                    _notesTypeChanged = true;
                if (parameters.TryGetValue("intervalsTypeChanged", out bool intervalsTypeChanged) && intervalsTypeChanged)
                    _intervalsTypeChanged = true;
            }
        }

        #endregion Overrides

        #region Methods

        private void ExecuteChangeNoteMarkerShapeCommand(bool noteMarkerCircle)
        {
            NoteMarkerCicle = noteMarkerCircle;
            _settingsService.NoteMarkerCircle = noteMarkerCircle;
            _telemetryService.TrackProperty("NoteMarkerShape", noteMarkerCircle ? "Circle" : "Square");
        }

        private void ExecuteChangeIsLeftyCommand(bool isLefty)
        {
            IsLefty = isLefty;
            _settingsService.IsLefty = isLefty;
            _telemetryService.TrackProperty(nameof(IsLefty), isLefty ? "Left-handed" : "Right-handed");
        }

        private async Task ExecuteRestorePurchasesCommand()
        {
            _telemetryService.TrackAction("RestorePurchases");

            IsBusy = true;

            try
            {
                PurchaseFlowResult result = await _purchaseService.ProcessPurchases();

                if (result == PurchaseFlowResult.Purchased)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("One time purchase forever restored successfully! Pro version of the app granted!");
                    await _navigationService.SetMainPageAsync(NavigationKeys.FretboardPage, true);
                }
                else if (result == PurchaseFlowResult.Subscribed)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("Subscription restored successfully! Pro version of the app granted!");
                    await _navigationService.SetMainPageAsync(NavigationKeys.FretboardPage, true);
                }
                else if (result == PurchaseFlowResult.None)
                {
                    await _dialogsService.ShowMessage("Information", "You haven't bought Pro version of the app", "OK", true);
                }
            }
            catch (Exception ex)
            {
                _telemetryService.TrackError(ex);
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
            }

            IsBusy = false;
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync();
        }

        private async Task ExecuteResetZoomCommand()
        {
            _settingsService.ResetZoom();
            _settingsService.ResetTrainerZoom();
            _zoomWasReset = true;

            _telemetryService.TrackAction("ResetZoom");

            await _navigationService.GoBackAsync();
        }

        private async Task ExecuteNotesTypeSettingsCommand()
        {
            await _navigationService.NavigateAsync(NavigationKeys.NotesTypeSettingsPage);
        }

        private async Task ExecuteIntervalsTypeSettingsCommand()
        {
            await _navigationService.NavigateAsync(NavigationKeys.IntervalsTypeSettingsPage);
        }

        private async Task ExecuteFretboardDotsSettingsCommand()
        {
            await _navigationService.NavigateAsync(NavigationKeys.FretboardDotsSettingsPage);
        }

        private async Task ExecuteBackupAndRestoreCommand()
        {
            string selection = await _dialogsService.ShowActionList(
                actions: new string[] { "Backup", "Restore" },
                closeWhenClickedOutside: true);

            if (selection == "Backup")
            {
                try
                {
                    bool successful = await _backupService.Backup();

                    if (successful)
                    {
                        await _dialogsService.ShowMessage("Success", "Backup was successuful", "OK", true);
                    }
                }
                catch (Exception ex)
                {
                    _telemetryService.TrackError(ex);
                    await _dialogsService.ShowMessage("Error", "Backup failed", "OK", true);
                }
            }
            else if (selection == "Restore")
            {
                try
                {
                    bool successful = await _backupService.Restore();

                    if (successful)
                    {
                        // reopen the database so the restored file is read
                        await _databaseService.Initialize();

                        // clean cache for all resources which might have been changed
                        _scaleService.ClearCache();
                        _tuningService.ClearCache();
                        _scalePaletteService.ClearCache();
                        _favoriteScaleService.ClearCache();
                        _fretboardPaletteService.ClearCache();
                        _focusSelectionService.ClearCache();

                        await _dialogsService.ShowMessage("Success", "Restore was successuful.\nIf version of the app where backup was created is different than current app version it is good to restart the app for migration to apply.", "OK", true);
                        await _navigationService.SetMainPageAsync(NavigationKeys.FretboardPage, true);
                    }
                }
                catch (Exception ex)
                {
                    _telemetryService.TrackError(ex);
                    await _dialogsService.ShowMessage("Error", "Restore failed", "OK", true);
                }
            }
        }

        private async Task ExecuteConsumeForeverPurchaseCommand()
        {
            if (!IsTestMode) return;

            IsBusy = true;

            try
            {
                await _purchaseService.ConsumeOneTimeForeverPurchase();

                await _navigationService.SetMainPageAsync(NavigationKeys.FretboardPage, true);
            }
            catch (Exception ex)
            {
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
            }

            IsBusy = false;
        }

        private async Task ExecuteSelectFocusKeyChangeActionCommand()
        {
            string action = await _dialogsService.ShowActionList(actions: new string[]
            {
                FocusKeyChangeActionToString(FocusKeyChangeAction.AlwaysTranspose),
                FocusKeyChangeActionToString(FocusKeyChangeAction.NeverTranspose),
                FocusKeyChangeActionToString(FocusKeyChangeAction.AlwaysAsk)
            }, closeWhenClickedOutside: true);

            if (!string.IsNullOrEmpty(action))
                FocusKeyChangeAction = StringToFocusKeyChangeAction(action);
        }

        private string FocusKeyChangeActionToString(FocusKeyChangeAction action)
        {
            return action switch
            {
                FocusKeyChangeAction.AlwaysTranspose => "Always transpose",
                FocusKeyChangeAction.NeverTranspose => "Never transpose",
                FocusKeyChangeAction.AlwaysAsk => "Always ask",
                _ => string.Empty
            };
        }

        private FocusKeyChangeAction StringToFocusKeyChangeAction(string action)
        {
            return action switch
            {
                "Always transpose" => FocusKeyChangeAction.AlwaysTranspose,
                "Never transpose" => FocusKeyChangeAction.NeverTranspose,
                "Always ask" => FocusKeyChangeAction.AlwaysAsk,
                _ => FocusKeyChangeAction.None
            };
        }

        #endregion Methods
    }
}
