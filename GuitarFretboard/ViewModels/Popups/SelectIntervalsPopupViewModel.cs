/*
 * View model for a popup where the user picks at most one spelling from each of twelve interval
 * groups, each group holding one interval's enharmonic spellings. Initialize parses the groups,
 * pre-selects the spellings passed as "intervals" and keeps "returnBackObject". When leaving by
 * any mode other than New, and only if the selection changed, it returns the chosen intervals
 * ordered by offset along with the kept object.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

using System.Collections.Generic;
using System.Linq;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class SelectIntervalsPopupViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;

        public SelectIntervalsPopupViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            ISettingsService settingsService) :
            base(navigationService, telemetryService)
        {
            _settingsService = settingsService;

            SelectIntervalCommand = new LockCommand<IntervalWithEnharmonicSelectable>(ExecuteSelectIntervalCommand);
            ClearCommand = new LockCommand(ExecuteClearCommand);

        }

        public override string ScreenName => "Select intervals popup";

        #region commands
        public LockCommand<IntervalWithEnharmonicSelectable> SelectIntervalCommand { get; }
        public LockCommand ClearCommand { get; }
        #endregion

        #region props

        public IEnumerable<IntervalWithEnharmonicSelectableList> IntervalsOptions { get; private set; }

        /// <summary>
        /// Size of the largest group. It is three for the groups defined below.
        /// </summary>
        public int MaxIntervalOptions => IntervalsOptions.Max(x => x.Count);

        public IntervalsType IntervalsType => _settingsService.IntervalsType;

        #endregion

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Each group string is split on "|", and every part is parsed into an interval and
            // named with the current IntervalsType.
            IntervalsOptions = _intervalOptionsStr
                .Select(x => new IntervalWithEnharmonicSelectableList(x.Split(AllowedDelimiter)
                    .Select(i =>
                    {
                        var interval = i.ToIntervalWithEnharmonic();

                        return new IntervalWithEnharmonicSelectable
                        {
                            Interval = interval,
                            Name = _settingsService.IntervalsType.GetNameForInterval(interval)
                        };
                    })))
                .ToList();

            if (parameters.TryGetValue<IEnumerable<IntervalWithEnharmonic>>("intervals", out var obj))
            {
                // A spelling is pre-selected only when both Interval and Enharmonic match, so "b3"
                // and "#2" are told apart.
                IntervalsOptions.ForEach(x => x.ForEach(y => y.IsSelected = obj.Any(i => i.Interval == y.Interval.Interval && i.Enharmonic == y.Interval.Enharmonic)));
            }

            if (parameters.TryGetValue<object>("returnBackObject", out var obj1))
            {
                _returnBackData = obj1;
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Nothing is returned for New navigations.
            if (parameters.NavigationMode == NavigationMode.New)
            {
                return;
            }

            if (_intervalsChanged)
            {
                // One interval per group that has a selection, in offset order; groups with
                // nothing selected are skipped.
                var intervalOffsetList = IntervalsOptions
                    .Where(x => x.Any(y => y.IsSelected))
                    .Select(x => x.First(y => y.IsSelected))
                    .OrderBy(x => x.Interval.ToOffset())
                    .Select(x => x.Interval)
                    .ToList();

                parameters.Add("intervals", intervalOffsetList);

                if (_returnBackData is not null)
                {
                    parameters.Add("returnBackObject", _returnBackData);
                }
            }
        }

        /// <summary>
        /// Selecting a spelling deselects the other members of its group. Tapping a selected
        /// spelling clears it, leaving the group empty.
        /// </summary>
        private void ExecuteSelectIntervalCommand(IntervalWithEnharmonicSelectable selectable)
        {
            if (selectable.IsSelected)
            {
                selectable.IsSelected = false;
            }
            else
            {
                IntervalsOptions
                    .First(x => x.Any(y => y == selectable))
                    .ForEach(x => x.IsSelected = x == selectable);
            }

            _intervalsChanged = true;
        }

        private void ExecuteClearCommand()
        {
            IntervalsOptions.ForEach(x => x.ForEach(a => a.IsSelected = false));
            _intervalsChanged = true;
        }

        #region fields
        private const string AllowedDelimiter = "|";

        /// <summary>
        /// Each string lists one interval's spellings, separated by AllowedDelimiter. The order of
        /// the strings sets the order of the groups.
        /// </summary>
        private readonly string[] _intervalOptionsStr = 
        {
            "1",
            "b2|#1|b9",
            "2|bb3|9",
            "b3|#2|#9",
            "3|b4|b11",
            "4|#3|11",
            "b5|#4|#11",
            "5",
            "b6|#5|b13",
            "6|bb7|13",
            "b7|#6|#13",
            "7",
        };

        private bool _intervalsChanged;
        private object _returnBackData;
        #endregion
    }
}
