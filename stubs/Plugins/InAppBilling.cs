// Stands in for Plugin.InAppBilling: answers unpaid (nothing owned, a purchase fails with billing unavailable); only a test's own call sets a purchase.
namespace Plugin.InAppBilling;

public enum ItemType
{
	InAppPurchase,
	Subscription,
}

public enum PurchaseState
{
	Purchased,
	Restored,
	PaymentPending,
}

public enum PurchaseError
{
	UserCancelled,
	BillingUnavailable,
}

public class InAppBillingProduct
{
	public string ProductId { get; set; }
	public string LocalizedPrice { get; set; }
}

public class InAppBillingPurchase
{
	public string ProductId { get; set; }
	public PurchaseState State { get; set; }
	public string TransactionIdentifier { get; set; }
	public DateTime TransactionDateUtc { get; set; }
	public string PurchaseToken { get; set; }
	public bool? IsAcknowledged { get; set; }
}

public class InAppBillingPurchaseException : Exception
{
	public InAppBillingPurchaseException(PurchaseError error) : base("Purchase error: " + error)
	{
		PurchaseError = error;
	}

	public PurchaseError PurchaseError { get; }
}

public interface IInAppBilling
{
	Task<bool> ConnectAsync();
	Task DisconnectAsync();
	Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
	Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
	Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
	Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
	Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
}

public static class CrossInAppBilling
{
	public static IInAppBilling Current { get; } = new InAppBillingImplementation();
}

public class InAppBillingImplementation : IInAppBilling
{
	private readonly List<(InAppBillingPurchase Purchase, ItemType ItemType)> _owned = new();

	/// <summary>For tests only: the store then reports this purchase as owned, and buying its product returns it.</summary>
	public void SetOwnedPurchaseForTest(InAppBillingPurchase purchase, ItemType itemType)
	{
		_owned.RemoveAll(x => x.Purchase.ProductId == purchase.ProductId);
		_owned.Add((purchase, itemType));
	}

	/// <summary>For tests only: back to nothing owned.</summary>
	public void ClearOwnedPurchasesForTest() => _owned.Clear();

	/// <summary>Connecting to the store takes a moment, as on a device, so callers go on after it returns.</summary>
	public async Task<bool> ConnectAsync()
	{
		await Task.Delay(50);
		return true;
	}

	public Task DisconnectAsync() => Task.CompletedTask;

	public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
		Task.FromResult(productIds.Select(id => new InAppBillingProduct
		{
			ProductId = id,
			LocalizedPrice = itemType == ItemType.Subscription ? "$1.99" : "$9.99",
		}));

	/// <summary>A purchase does not go through (no billing service here), unless a test set the product as owned.</summary>
	public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
	{
		var owned = _owned.FirstOrDefault(x => x.Purchase.ProductId == productId && x.ItemType == itemType).Purchase;
		return owned is null
			? Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.BillingUnavailable))
			: Task.FromResult(owned);
	}

	public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
	{
		var results = transactionIdentifier.Select(id =>
		{
			var owned = _owned.FirstOrDefault(x => x.Purchase.TransactionIdentifier == id).Purchase;
			if (owned is not null)
				owned.IsAcknowledged = true;
			return (id, owned is not null);
		}).ToList();
		return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
	}

	public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
		Task.FromResult<IEnumerable<InAppBillingPurchase>>(_owned.Where(x => x.ItemType == itemType).Select(x => x.Purchase).ToList());

	public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier) =>
		Task.FromResult(_owned.RemoveAll(x => x.Purchase.ProductId == productId && x.Purchase.PurchaseToken == transactionIdentifier) > 0);
}
