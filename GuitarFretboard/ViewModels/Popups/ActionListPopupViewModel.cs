/*
 * Shows a list of choices as a popup and hands the chosen one back to whoever opened it.
 * Initialize wraps each passed object in an ActionItem, marks the final one, and keeps the
 * TaskCompletionSource it was given. Selecting an item stores the choice and navigates back.
 * OnNavigatedFrom then completes that source with the stored choice, or with null if the popup was
 * left without a selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels.Popups
{
    class ActionListPopupViewModel : BaseViewModel
    {
        private IEnumerable<ActionItem> _actions;
        private object _lastAction;
        private bool _closeWhenClickedOutside;
        /// <summary>
        /// Supplied by the opener through the "taskCompletionSource" parameter and completed in
        /// OnNavigatedFrom, so the opener's await ends only after the popup has been left.
        /// </summary>
        private TaskCompletionSource<object> _taskCompletionSource;
        private object _result;

        public ActionListPopupViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService
        ) : base(navigationService, telemetryService)
        {
            SelectActionCommand = new LockDelayAsyncCommand<ActionItem>(ExecuteSelectActionCommand, 250);
        }

        public LockDelayAsyncCommand<ActionItem> SelectActionCommand { get; }

        public override string ScreenName => "Action list popup";

        public override bool TrackScreenEvent => false;

        public IEnumerable<ActionItem> Actions
        {
            get => _actions;
            set => SetProperty(ref _actions, value);
        }

        public object LastAction
        {
            get => _lastAction;
            set => SetProperty(ref _lastAction, value);
        }

        public bool CloseWhenClickedOutside
        {
            get => _closeWhenClickedOutside;
            set => SetProperty(ref _closeWhenClickedOutside, value);
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("actions", out IEnumerable actions))
            {
                var items = actions.Cast<object>()
                    .Select(x => new ActionItem
                    {
                        Action = x
                    })
                    .ToList();

                // Last() needs at least one item, so an empty collection throws
                // InvalidOperationException here. The flag lets the final row be told apart from
                // the others.
                items.Last().IsLast = true;
                Actions = items;
            }

            if (parameters.TryGetValue("closeWhenClickedOutside", out bool closeWhenClickedOutside))
            {
                CloseWhenClickedOutside = closeWhenClickedOutside;
            }

            if (parameters.TryGetValue("taskCompletionSource", out TaskCompletionSource<object> taskCompletionSource))
            {
                _taskCompletionSource = taskCompletionSource;
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (_taskCompletionSource != null)
            {
                // TrySetResult does nothing if the source is already completed, so leaving the
                // popup a second time does not throw. _result is still null when nothing was
                // chosen.
                _taskCompletionSource.TrySetResult(_result);
            }
        }

        private async Task ExecuteSelectActionCommand(ActionItem actionItem)
        {
            // The choice is stored before navigating back because it is only delivered once the
            // page has been left.
            _result = actionItem.Action;
            await _navigationService.GoBackAsync(null);
        }
    }
}
