/*
 * In-app purchasing with two products, a one-time forever purchase and a subscription. It can
 * fetch either product, buy or subscribe, process existing purchases and consume the forever
 * purchase. Results are reported as PurchaseFlowResult, and IsPro exposes the current status.
 */
using GuitarFretboard.Models;
using Plugin.InAppBilling;

namespace GuitarFretboard.Services;

public interface IPurchaseService
{
    bool IsPro { get; }

    Task<InAppBillingProduct> GetOneTimeForeverProduct();
    Task<InAppBillingProduct> GetSubscriptionProduct();

    Task<PurchaseFlowResult> BuyOneTimeForeverProduct();
    Task<PurchaseFlowResult> Subscribe();
    Task<PurchaseFlowResult> ProcessPurchases();
    Task ConsumeOneTimeForeverPurchase();
}
