// Stand-in of the billing service (Xamarin.InAppBilling), not the real thing: it lists the
// products asked for, takes no payment and completes no purchase. Only a test's own call adds a
// purchase to Purchases. No key is checked, made or decoded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;

namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}

	public static class ReservedTestProductIDs
	{
		public const string Purchased = "android.test.purchased";
		public const string Canceled = "android.test.canceled";
		public const string Refunded = "android.test.refunded";
		public const string Unavailable = "android.test.item_unavailable";
	}

	public class Product
	{
		public string ProductId { get; set; }
		public string Title { get; set; }
		public string Price { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
	}

	public class InAppBillingServiceConnection
	{
		public event Action OnConnected;
		public InAppBillingHandler BillingHandler { get; private set; }
		public InAppBillingServiceConnection(Activity activity, string publicKey) { }

		public void Connect()
		{
			BillingHandler = new InAppBillingHandler();
			Device.Log("store: connected");
			Device.Post(() => OnConnected?.Invoke());
		}

		public void Disconnect() { Device.Log("store: disconnected"); }
	}

	public class InAppBillingHandler
	{
		/// <summary>The purchases the store holds: only a test adds one.</summary>
		public static readonly List<Purchase> Purchases = new List<Purchase>();

		/// <summary>One product for each id asked for; no price is invented. The answer comes later on the UI queue, as a service's does, never before the caller goes on.</summary>
		public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType)
		{
			Device.Log("store: products asked for: " + string.Join(", ", skuList));
			var answer = new TaskCompletionSource<IList<Product>>(TaskCreationOptions.RunContinuationsAsynchronously);
			Device.Post(() => answer.SetResult(skuList.Select(id => new Product { ProductId = id, Title = id, Price = "" }).ToList()));
			return answer.Task;
		}

		public void BuyProduct(Product product) { Device.Log("store: buy " + product.ProductId + ": this store takes no payment, no purchase made"); }
		public IList<Purchase> GetPurchases(string itemType) { lock (Purchases) return Purchases.ToList(); }
		public bool ConsumePurchase(Purchase purchase) { lock (Purchases) return Purchases.Remove(purchase); }
		public void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }
	}
}

namespace Xamarin.InAppBilling.Utilities
{
	public static class Security
	{
		/// <summary>Reassembles nothing.</summary>
		public static string Unify(string[] element, int[] order) { return ""; }
	}
}
