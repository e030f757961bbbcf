/*
 * Wraps the in-app billing plugin to look up, buy, verify and consume two products: a one-time
 * purchase and a subscription. It mirrors each outcome into the settings service through IsPro,
 * ProType and NextIsProCheckDate. Each public billing method connects first, throws if the
 * connection fails, and disconnects in a finally block whether it returns or throws. A purchase
 * sets Pro once the store reports Purchased or Restored, then finalizes it; a confirmed finalize
 * also moves the check date to one month after the transaction. ProcessPurchases compares the
 * stored settings with the store's owned purchases and grants or revokes Pro.
 */
using GuitarFretboard.Models;
using Plugin.InAppBilling;

namespace GuitarFretboard.Services;

internal class PurchaseService : IPurchaseService
{
    /// <summary>
    /// The product ids passed to every lookup, purchase and consume call below; these two strings
    /// choose which products each flow acts on.
    /// </summary>
    private const string OneTimeForeverProductId = "normelin.guitarfretboard.forever";
    private const string SubscriptionProductId = "normelin.guitarfretboard.subscription";

    private readonly ISettingsService _settingsService;
    private readonly IInAppBilling _inAppBilling;

    public PurchaseService(IInAppBilling inAppBilling, ISettingsService settingsService)
    {
        _inAppBilling = inAppBilling;
        _settingsService = settingsService;
    }

    /// <summary>
    /// Read from settings, not from the store; within this class, ProcessPurchases is what compares
    /// it with the store.
    /// </summary>
    public bool IsPro => _settingsService.IsPro;

    public async Task<InAppBillingProduct> GetOneTimeForeverProduct()
    {
        try
        {
            var connected = await _inAppBilling.ConnectAsync();
            if (!connected)
            {
                // A failed connect still reaches the finally block, so DisconnectAsync runs.
                throw new Exception($"Not connected");
            }

            var pro = await _inAppBilling.GetProductInfoAsync(ItemType.InAppPurchase, OneTimeForeverProductId);
            // A null or empty result throws; otherwise the first match is returned.
            if (pro == null || !pro.Any())
            {
                throw new Exception($"One-time forever product wasn't found");
            }
            return pro.First();
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }
    }

    public async Task<InAppBillingProduct> GetSubscriptionProduct()
    {
        try
        {
            var connected = await _inAppBilling.ConnectAsync();
            if (!connected)
            {
                throw new Exception($"Not connected");
            }

            var pro = await _inAppBilling.GetProductInfoAsync(ItemType.Subscription, SubscriptionProductId);
            if (pro == null || !pro.Any())
            {
                throw new Exception($"Subscription wasn't found");
            }
            return pro.First();
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }
    }

    public async Task<PurchaseFlowResult> BuyOneTimeForeverProduct()
    {
        try
        {
            var connected = await _inAppBilling.ConnectAsync();
            if (!connected)
            {
                throw new Exception($"Not connected");
            }

            var purchase = await _inAppBilling.PurchaseAsync(OneTimeForeverProductId, ItemType.InAppPurchase);
            if (purchase == null)
            {
                //Not purchased
                throw new Exception($"Purchase failed");
            }

            // Restored is handled like a new purchase. Pro is written before finalizing, so it
            // stays set even if FinalizePurchaseAsync reports failure or throws.
            if (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored)
            {
                _settingsService.IsPro = true;
                _settingsService.ProType = ProType.Forever;
                var finalizeResult = await _inAppBilling.FinalizePurchaseAsync(purchase.TransactionIdentifier);
                // Success means the first tuple's Item2 is true; only then is the check date moved
                // to the transaction time plus one month.
                if (finalizeResult != null && finalizeResult.Any() && finalizeResult.First().Item2)
                {
                    _settingsService.NextIsProCheckDate = GetOneTimePurchaseExpiration(purchase.TransactionDateUtc);
                    return PurchaseFlowResult.Purchased;
                }
            }
            else if (purchase.State == PurchaseState.PaymentPending)
            {
                // A pending payment records the intended type but leaves Pro off until
                // ProcessPurchases finds the purchase in the Purchased state.
                _settingsService.IsPro = false;
                _settingsService.ProType = ProType.Forever;
                return PurchaseFlowResult.PendingPurchase;
            }
            return PurchaseFlowResult.Purchased;
        }
        catch (InAppBillingPurchaseException pEx)
        {
            // Only user cancellation becomes a result; other billing errors propagate unchanged,
            // and the bare throw keeps their original stack.
            if (pEx.PurchaseError == PurchaseError.UserCancelled)
            {
                return PurchaseFlowResult.Cancelled;
            }
            else
            {
                throw;
            }
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }
    }
    
    public async Task<PurchaseFlowResult> Subscribe()
    {
        try
        {
            var connected = await _inAppBilling.ConnectAsync();
            if (!connected)
            {
                throw new Exception($"Not connected");
            }

            var purchase = await _inAppBilling.PurchaseAsync(SubscriptionProductId, ItemType.Subscription);
            if (purchase == null)
            {
                //Not purchased
                throw new Exception($"Purchase failed");
            }

            // Same flow as the one-time purchase, using ProType Subscription and the Subscribed
            // result.
            if (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored)
            {
                _settingsService.IsPro = true;
                _settingsService.ProType = ProType.Subscription;
                var finalizeResult = await _inAppBilling.FinalizePurchaseAsync(purchase.TransactionIdentifier);
                if (finalizeResult != null && finalizeResult.Any() && finalizeResult.First().Item2)
                {
                    _settingsService.NextIsProCheckDate = GetSubscriptionExpiration(purchase.TransactionDateUtc);
                    return PurchaseFlowResult.Subscribed;
                }
            }
            else if (purchase.State == PurchaseState.PaymentPending)
            {
                _settingsService.IsPro = false;
                _settingsService.ProType = ProType.Subscription;
                return PurchaseFlowResult.PendingPurchase;
            }
            return PurchaseFlowResult.Subscribed;

        }
        catch (InAppBillingPurchaseException pEx)
        {
            if (pEx.PurchaseError == PurchaseError.UserCancelled)
            {
                return PurchaseFlowResult.Cancelled;
            }
            else
            {
                throw;
            }
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }
    }

    public async Task<PurchaseFlowResult> ProcessPurchases()
    {
        try
        {
            var connected = await _inAppBilling.ConnectAsync();
            if (!connected)
            {
                throw new Exception($"Not connected");
            }

            // The one-time purchase is checked first; when it newly grants Pro, the subscription
            // is not examined. Example: with IsPro false and only a Purchased subscription in the
            // store, the first check gives None and the second sets IsPro and returns Subscribed.
            var onceResult = await CheckIsProAndApply(ProType.Forever);
            if (onceResult == PurchaseFlowResult.Purchased)
            {
                return PurchaseFlowResult.Purchased;
            }

            var subsResult = await CheckIsProAndApply(ProType.Subscription);
            if (subsResult == PurchaseFlowResult.Subscribed)
            {
                return PurchaseFlowResult.Subscribed;
            }

            // A revocation is reported only when neither check granted Pro.
            if (onceResult == PurchaseFlowResult.PurchaseCancelled || subsResult == PurchaseFlowResult.PurchaseCancelled)
            {
                return PurchaseFlowResult.PurchaseCancelled;
            }
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }
        // None also covers the case where nothing changed, such as Pro already set and its
        // purchase still present.
        return PurchaseFlowResult.None;
    }

    /// <summary>
    /// Runs inside ProcessPurchases' connection. It returns Purchased or Subscribed only when it
    /// switches Pro from off to on, PurchaseCancelled when it switches Pro off, and None otherwise.
    /// </summary>
    private async Task<PurchaseFlowResult> CheckIsProAndApply(ProType proType)
    {
        var productId = proType == ProType.Forever ? OneTimeForeverProductId : SubscriptionProductId;
        var purchases = await _inAppBilling.GetPurchasesAsync(proType == ProType.Forever ? ItemType.InAppPurchase : ItemType.Subscription);
        // Only entries in the Purchased state count here; Restored or pending entries are treated
        // as absent.
        var purchase = purchases.FirstOrDefault(x => x.ProductId == productId && x.State == PurchaseState.Purchased);
        if (purchase != null)
        {
            // Negating a null IsAcknowledged gives null, which ?? turns into true, so both
            // unacknowledged and unknown purchases are finalized.
            if(!purchase.IsAcknowledged ?? true)
            {
                var finalizeResult = await _inAppBilling.FinalizePurchaseAsync(purchase.TransactionIdentifier);
                purchase.IsAcknowledged = finalizeResult?.Any() == true && finalizeResult.First().Item2 == true;
            }
            // The check date moves only for acknowledged purchases; a failed finalize leaves it as
            // it was.
            if(purchase.IsAcknowledged == true)
            {
                if (proType == ProType.Forever)
                {
                    _settingsService.NextIsProCheckDate = GetOneTimePurchaseExpiration(purchase.TransactionDateUtc);
                }
                else
                {
                    _settingsService.NextIsProCheckDate = GetSubscriptionExpiration(purchase.TransactionDateUtc);
                }
            }
            // A user who is already Pro keeps the stored ProType here, even if it differs from
            // proType.
            if (!_settingsService.IsPro)
            {
                _settingsService.IsPro = true;
                _settingsService.ProType = proType;
                return proType == ProType.Forever ? PurchaseFlowResult.Purchased : PurchaseFlowResult.Subscribed;
            }
        }
        else if (_settingsService.IsPro && _settingsService.ProType == proType)
        {
            // Revokes only when the settings say Pro of this same type, so a missing purchase of
            // the other type leaves Pro alone; DateTime.MinValue resets the check date.
            _settingsService.IsPro = false;
            _settingsService.NextIsProCheckDate = DateTime.MinValue;
            return PurchaseFlowResult.PurchaseCancelled;
        }
        return PurchaseFlowResult.None;
    }

    public async Task ConsumeOneTimeForeverPurchase()
    {
        try
        {
            var connected = await _inAppBilling.ConnectAsync();
            if (!connected)
            {
                throw new Exception($"Not connected");
            }

            // First throws InvalidOperationException when no one-time purchase is listed; the
            // finally block still disconnects.
            var purchase = (await _inAppBilling.GetPurchasesAsync(ItemType.InAppPurchase)).First(x => x.ProductId == OneTimeForeverProductId);
            var result = await _inAppBilling.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);
            if (result)
            {
                // Only IsPro is cleared; ProType and NextIsProCheckDate keep their values.
                _settingsService.IsPro = false;
            }
            else
            {
                throw new Exception($"Failed");
            }
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }
    }

    /// <summary>
    /// Compares calendar dates only. AddMonths clamps the day to the end of a shorter month, so a
    /// start on the 31st ends on the next month's last day.
    /// </summary>
    private bool IsSubscriptionActive(DateTime subscriptionStart) => (subscriptionStart.AddMonths(1)).Date > DateTime.UtcNow.Date;
    private DateTime GetSubscriptionExpiration(DateTime transactionDateTime) => transactionDateTime.AddMonths(1);
    /// <summary>
    /// Uses the same one-month span as subscriptions, so the one-time purchase also gets a check
    /// date a month after its transaction.
    /// </summary>
    private DateTime GetOneTimePurchaseExpiration(DateTime transactionDateTime) => transactionDateTime.AddMonths(1);
}
