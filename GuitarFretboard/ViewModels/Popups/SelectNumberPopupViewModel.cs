/*
 * Shows a grid of numbers supplied by the caller and returns the one tapped to the previous
 * screen. Initialize reads the optional "returnBackObject", "rows", "columns" and "numbers"
 * parameters. The select command then goes back with the number and the echoed return object.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class SelectNumberPopupViewModel : BaseViewModel
    {
        private IEnumerable<int>? _numbers;
        /// <summary>
        /// Opaque value from the caller, returned as is alongside the chosen number.
        /// </summary>
        private object? _returnBackObject = null;

        /// <summary>
        /// Rows and Columns default to a 3 by 3 grid and are auto-properties, so setting them
        /// raises no change notification.
        /// </summary>
        public int Rows { get; set; } = 3;

        public int Columns { get; set; } = 3;

        public SelectNumberPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService)
            : base(navigationService, telemetryService)
        {
            SelectNumberCommand = new LockDelayAsyncCommand<int>(ExecuteSelectNumberCommand);
        }

        public override string ScreenName => "Select number popup";

        public IEnumerable<int>? Numbers
        {
            get => _numbers;
            set => SetProperty(ref _numbers, value);
        }

        public LockDelayAsyncCommand<int> SelectNumberCommand { get; }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Each parameter is optional; any that is missing or of another type leaves the
            // current value, such as the 3 by 3 default.
            if (parameters.TryGetValue("returnBackObject", out object? returnBackObject))
            {
                _returnBackObject = returnBackObject;
            }
            if (parameters.TryGetValue("rows", out int rows))
            {
                Rows = rows;
            }
            if (parameters.TryGetValue("columns", out int columns))
            {
                Columns = columns;
            }
            // If "numbers" is not passed, Numbers stays null and the grid has nothing to show.
            if (parameters.TryGetValue("numbers", out IEnumerable<int> numbers))
            {
                Numbers = numbers;
            }
        }

        private async Task ExecuteSelectNumberCommand(int number)
        {
            // The number goes back under "number", plus "returnBackObject" when one was given.
            NavigationParameters parameters = new NavigationParameters
            {
                {"number", number }
            };

            if (_returnBackObject != null)
            {
                parameters.Add("returnBackObject", _returnBackObject);
            }

            await _navigationService.GoBackAsync(parameters);
        }
    }
}
