/*
 * Lets the user choose whether each fret from 1 to AppConstants.MaxNumberOfFrets shows no dot, one
 * dot or two dots, and stores the choice through ISettingsService. When the page is shown,
 * InitializeFretDotOptions builds one FretDotOptions per fret from the stored OneDotFrets and
 * TwoDotFrets lists. The per-fret commands and Reset then change those objects in place. Accept
 * writes them back as two lists and goes back with a "fretboardDotsChanged" flag, while Close goes
 * back without saving. IsBusy is set in Initialize and cleared only once the options are built in
 * OnNavigatedTo.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels
{
    internal class FretboardDotsSettingsPageViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;

        private IEnumerable<FretDotOptions> _fretDotOptions;

        public FretboardDotsSettingsPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService)
            : base(navigationService, telemetryService)
        {
            _settingsService = settingsService;

            AcceptCommand = new LockDelayAsyncCommand(async () => await ExecuteAcceptCommand(), 250);
            CloseCommand = new LockDelayAsyncCommand(async () => await ExecuteCloseCommand(), 250);
            ResetCommand = new LockCommand(ExecuteResetCommand, 0);
            HiddenFretDotOptionCommand = new LockCommand<FretDotOptions>(ExecuteHiddenFretDotOptionCommand, 0);
            OneDotFretDotOptionCommand = new LockCommand<FretDotOptions>(ExecuteOneDotFretDotOptionCommand, 0);
            TwoDotsFretDotOptionCommand = new LockCommand<FretDotOptions>(ExecuteTwoDotsFretDotOptionCommand, 0);
        }

        public override string ScreenName => "Fretboard dots settings";

        public LockDelayAsyncCommand AcceptCommand { get; }

        public LockDelayAsyncCommand CloseCommand { get; }

        public LockCommand ResetCommand { get; }

        public LockCommand<FretDotOptions> HiddenFretDotOptionCommand { get; }

        public LockCommand<FretDotOptions> OneDotFretDotOptionCommand { get; }

        public LockCommand<FretDotOptions> TwoDotsFretDotOptionCommand { get; }

        public IEnumerable<FretDotOptions> FretDotsOptions
        {
            get => _fretDotOptions;
            set => SetProperty(ref _fretDotOptions, value);
        }

        /// <summary>
        /// Reset gives these frets one dot and the frets in TwoDotFretsDefault two dots; every
        /// other fret is hidden.
        /// </summary>
        static int[] OneDotFretsDefault = { 3, 5, 7, 9, 15, 17, 19, 21 };

        static int[] TwoDotFretsDefault = { 12, 24 };

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            IsBusy = true;
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            InitializeFretDotOptions();

            IsBusy = false;
        }

        private async Task ExecuteAcceptCommand()
        {
            // With no options loaded, Accept saves nothing and stays on the page.
            if (FretDotsOptions == null)
                return;

            // Hidden frets go into neither list, so the next load, which hides any fret found in
            // neither list, shows them hidden again.
            _settingsService.OneDotFrets = FretDotsOptions.Where(x => x.IsOneDot).Select(x => x.Fret).ToList();
            _settingsService.TwoDotFrets = FretDotsOptions.Where(x => x.IsTwoDots).Select(x => x.Fret).ToList();

            var navigationParameters = new NavigationParameters()
            {
                { "fretboardDotsChanged", true }
            };

            await _navigationService.GoBackAsync(navigationParameters);
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync(null);
        }

        private void ExecuteResetCommand()
        {
            if (FretDotsOptions == null)
                return;

            foreach (var item in FretDotsOptions)
            {
                // Reset only changes the loaded options, and nothing is saved until Accept. The
                // one-dot array is checked first. For example, fret 12 is not in
                // OneDotFretsDefault but is in TwoDotFretsDefault, so it gets IsTwoDots, while
                // fret 4 is in neither and gets IsHidden.
                if (OneDotFretsDefault.Contains(item.Fret))
                    item.IsOneDot = true;
                else if (TwoDotFretsDefault.Contains(item.Fret))
                    item.IsTwoDots = true;
                else
                    item.IsHidden = true;
            }
        }

        private void InitializeFretDotOptions()
        {
            var oneDotFrets = _settingsService.OneDotFrets;
            var twoDotFrets = _settingsService.TwoDotFrets;

            var fretDots = new List<FretDotOptions>();

            // Frets are numbered from 1 up to and including the maximum, so fret 0 gets no option.
            for (int i = 1; i <= AppConstants.MaxNumberOfFrets; i++)
            {
                var fretDot = new FretDotOptions
                {
                    Fret = i,
                };

                // The one-dot list is checked first, so a fret stored in both lists loads as one
                // dot.
                if (oneDotFrets.Contains(i))
                    fretDot.IsOneDot = true;
                else if (twoDotFrets.Contains(i))
                    fretDot.IsTwoDots = true;
                else
                    fretDot.IsHidden = true;

                fretDots.Add(fretDot);
            }

            // The list is assigned through the property, so SetProperty can notify the view of the
            // new collection.
            FretDotsOptions = fretDots;
        }

        /// <summary>
        /// Each of the three handlers sets only the flag it names on the option passed as the
        /// command parameter.
        /// </summary>
        private void ExecuteHiddenFretDotOptionCommand(FretDotOptions fretDotOption)
        {
            fretDotOption.IsHidden = true;
        }

        private void ExecuteOneDotFretDotOptionCommand(FretDotOptions fretDotOption)
        {
            fretDotOption.IsOneDot = true;
        }

        private void ExecuteTwoDotsFretDotOptionCommand(FretDotOptions fretDotOption)
        {
            fretDotOption.IsTwoDots = true;
        }
    }
}
