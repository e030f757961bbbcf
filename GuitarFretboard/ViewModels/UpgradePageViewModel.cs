/*
 * Drives the upgrade screen that sells Pro either as a one-time purchase or as a monthly
 * subscription. On forward navigation it checks for a connection and loads both localized prices
 * in turn, stopping at the first failure. The buy, subscribe and restore commands each run a flow
 * through the purchase service and react to its result. They show messages, track telemetry and,
 * on success, switch the main page to the fretboard. Each command sets IsBusy before its flow and
 * clears it on the way out.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Plugin.InAppBilling;
using Microsoft.Maui.ApplicationModel;

namespace GuitarFretboard.ViewModels
{
    class UpgradePageViewModel : BaseViewModel
    {
        private readonly IPurchaseService _purchaseService;
        private readonly IDialogsService _dialogsService;
        private readonly IConnectivityService _connectivityService;
        private string _subscriptionFormattedPrice;
        private string _buyFormattedPrice;

        public LockDelayAsyncCommand CloseCommand { get; }

        public LockDelayAsyncCommand SubscribeCommand { get; }

        public LockDelayAsyncCommand BuyCommand { get; }

        public LockDelayAsyncCommand OpenPrivacyPolicyCommand { get; }

        public LockDelayAsyncCommand OpenTermsOfUseCommand { get; }

        public LockDelayAsyncCommand RestorePurchasesCommand { get; }

        public override string ScreenName => "Upgrade";

        /// <summary>
        /// Set once in the constructor with a private setter and no change notification, as is
        /// SubscriptionInformation. Neither changes after that.
        /// </summary>
        public IEnumerable<string> ProItems { get; private set; }

        public string SubscriptionFormattedPrice
        {
            get => _subscriptionFormattedPrice;
            set => SetProperty(ref _subscriptionFormattedPrice, value);
        }

        public string BuyFormattedPrice
        {
            get => _buyFormattedPrice;
            set => SetProperty(ref _buyFormattedPrice, value);
        }

        public string SubscriptionInformation { get; private set; }

        public UpgradePageViewModel(
            INavigationService navigationService,
            ITelemetryService telemetryService,
            IPurchaseService purchaseService,
            IDialogsService dialogsService,
            IConnectivityService connectivityService
        ) : base(navigationService, telemetryService)
        {
            _purchaseService = purchaseService;
            _dialogsService = dialogsService;
            _connectivityService = connectivityService;

            InitializeProItems();
            InitializeSubscriptionInformation();

            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, 250);
            SubscribeCommand = new LockDelayAsyncCommand(ExecuteSubscribeCommand, 250);
            BuyCommand = new LockDelayAsyncCommand(ExecuteBuyCommand, 250);
            OpenPrivacyPolicyCommand = new LockDelayAsyncCommand(ExecuteOpenPrivacyPolicyCommand, 250);
            OpenTermsOfUseCommand = new LockDelayAsyncCommand(ExecuteOpenTermsOfUseCommandCommand, 250);
            RestorePurchasesCommand = new LockDelayAsyncCommand(ExecuteRestorePurchasesCommand, 250);
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Set here so the page shows as busy from the start, before OnNavigatedTo begins
            // loading prices.
            IsBusy = true;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back to this page keeps the prices that were already loaded.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                return;
            }

            // Without a connection the prices cannot be fetched, so the user is told and the page
            // closes itself.
            if (!_connectivityService.HasInternetConnection)
            {
                await _dialogsService.ShowMessage("Error", "No Internet connection", "OK", true);
                _telemetryService.TrackError(new Exception("No Internet connection"));
                await _navigationService.GoBackAsync(null);

                return;
            }

            IsBusy = true;

            // The two prices are fetched in separate blocks. A failure on the one-time product
            // returns before the subscription price is requested, which leaves
            // SubscriptionFormattedPrice unset.
            try
            {
                var buyProduct = await _purchaseService.GetOneTimeForeverProduct();
                BuyFormattedPrice = buyProduct.LocalizedPrice;
            }
            catch (Exception ex)
            {
                _telemetryService.TrackError(ex);
                // Busy is cleared before the dialog so the indicator does not stay up behind it.
                // The page itself stays open.
                IsBusy = false;
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
                return;
            }
            try
            {
                var subscriptionProduct = await _purchaseService.GetSubscriptionProduct();
                SubscriptionFormattedPrice = subscriptionProduct.LocalizedPrice;
            }
            catch (Exception ex)
            {
                _telemetryService.TrackError(ex);
                IsBusy = false;
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
                return;
            }

            IsBusy = false;
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync(null);
        }

        private async Task ExecuteBuyCommand()
        {
            // The attempt is tracked before the flow starts, whatever its outcome.
            _telemetryService.TrackAction("BuyProLifetime");

            IsBusy = true;
            try
            {
                var result = await _purchaseService.BuyOneTimeForeverProduct();
                // Only PendingPurchase, Purchased and Cancelled are handled. Any other result ends
                // quietly with IsBusy cleared.
                if (result == PurchaseFlowResult.PendingPurchase)
                {
                    await _dialogsService.ShowMessage("Information", "Purchase is pending. You will get Pro version of the app once puchase is finished", "OK", true);
                }
                else if (result == PurchaseFlowResult.Purchased)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("Thank you for purchase! It will help to support the app and add new features. If you have any suggestions or issues please use \"Request a feature\" or \"Report a bug\" on the menu.");
                    _telemetryService.TrackAction("ProLifetimeBought");
                    // Once the awaited thank-you popup completes, the fretboard page becomes the
                    // main page.
                    await _navigationService.SetMainPageAsync("FretboardPage", true, null);
                }
                else if (result == PurchaseFlowResult.Cancelled)
                {
                    _telemetryService.TrackAction("BuyingProLifetimeCancelled");
                }
            }
            catch (Exception ex) when (ex is InAppBillingPurchaseException purchaseEx)
            {
                var customEx = new Exception($"{ex.Message} : {purchaseEx.PurchaseError}", ex);
                _telemetryService.TrackError(customEx);
                IsBusy = false;
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
                return;
            }
            catch (Exception ex)
            {
                _telemetryService.TrackError(ex);
                IsBusy = false;
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
                return;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Same flow as ExecuteBuyCommand, but success comes back as Subscribed instead of
        /// Purchased and is tracked under subscription names.
        /// </summary>
        private async Task ExecuteSubscribeCommand()
        {
            _telemetryService.TrackAction("BuySubscription");

            IsBusy = true;
            try
            {
                var result = await _purchaseService.Subscribe();
                if (result == PurchaseFlowResult.PendingPurchase)
                {
                    await _dialogsService.ShowMessage("Information", "Purchase is pending. You will get Pro version of the app once puchase is finished", "OK", true);
                }
                else if (result == PurchaseFlowResult.Subscribed)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("Thank you for subscription! It will help to support the app and add new features. If you have any suggestions or issues please use \"Request a feature\" or \"Report a bug\" on the menu.");
                    _telemetryService.TrackAction("SubscriptionBought");
                    await _navigationService.SetMainPageAsync("FretboardPage", true, null);
                }
                else if (result == PurchaseFlowResult.Cancelled)
                {
                    _telemetryService.TrackAction("BuyingSubscriptionCancelled");
                }
            }
            catch (Exception ex) when (ex is InAppBillingPurchaseException purchaseEx)
            {
                var customEx = new Exception($"{ex.Message} : {purchaseEx.PurchaseError}", ex);
                _telemetryService.TrackError(customEx);
                IsBusy = false;
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
                return;
            }
            catch (Exception ex)
            {
                _telemetryService.TrackError(ex);
                IsBusy = false;
                await _dialogsService.ShowMessage("Error", ex.Message, "OK", true);
                return;
            }
            IsBusy = false;
        }

        private void InitializeProItems()
        {
            ProItems = new List<string>
            {
                "Remove ads",
                "Unlock all scales, tunings, scale / fretboard palettes and Pro features",
                "Create unlimited number of custom scales, tunings, scale and fretboard palettes",
                "Unlock all patterns and ability to add unlimited number of groups with custom patterns"
            };
        }

        private void InitializeSubscriptionInformation()
        {
            SubscriptionInformation = "Monthly subscription automatically renews with the price and duration given above " +
                "unless it is canceled at least 24 hours before the end of the current period. " +
                "Payment will be charged to your Google play account at the confirmation of purchase. " +
                "Your account will be charged for renewal within 24 hours prior to the end of the current period. " +
                "You can manage and cancel your subscriptions by going to your account settings on the Google Play after purchase.";
        }

        private async Task ExecuteOpenTermsOfUseCommandCommand()
        {
            // Browser.OpenAsync hands the address to the platform browser. The privacy command
            // below works the same way.
            await Browser.OpenAsync("https://lorvelio.github.io/GuitarFretboardTermsOfUse/");
        }

        private async Task ExecuteOpenPrivacyPolicyCommand()
        {
            await Browser.OpenAsync("https://lorvelio.github.io/GuitarFretboardPrivacyPolicy/");
        }

        /// <summary>
        /// Asks the purchase service to check existing purchases and grants the matching result.
        /// Unlike buy and subscribe, it reports None as nothing bought and does not handle
        /// PurchaseCancelled. It also clears IsBusy only after any error dialog has closed.
        /// </summary>
        private async Task ExecuteRestorePurchasesCommand()
        {
            _telemetryService.TrackAction("RestorePurchases");

            IsBusy = true;
            try
            {
                var result = await _purchaseService.ProcessPurchases();
                if (result == PurchaseFlowResult.Purchased)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("One time purchase forever restored successfully! Pro version of the app granted!");
                    await _navigationService.SetMainPageAsync("FretboardPage", true, null);
                }
                else if (result == PurchaseFlowResult.Subscribed)
                {
                    await _navigationService.OpenUpgradedpopupAndAwait("Subscription restored successfully! Pro version of the app granted!");
                    await _navigationService.SetMainPageAsync("FretboardPage", true, null);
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
    }
}
