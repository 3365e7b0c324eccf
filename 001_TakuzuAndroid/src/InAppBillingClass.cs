/*
 * Connects to the in-app billing service on construction and, once connected, queries the reserved
 * test product IDs, storing the result in a public list that stays null until the query finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using Xamarin.InAppBilling;

namespace Takuzu.Android
{
	public class InAppBillingClass
	{
		
		InAppBillingServiceConnection _serviceConnection;
		Context mContext;
		public IList<Product> _products;
		public InAppBillingClass(Context context)
		{
			mContext = context;
			string key = "";
			key += "YOUR_GOOGLE_PLAY_LICENSE_KEY";
			// The context must be an Activity, or this cast throws.
			_serviceConnection = new InAppBillingServiceConnection((Activity) mContext, key);
			// Inventory is queried only after connecting, when BillingHandler is usable.
			_serviceConnection.OnConnected += ()=> {
				GetInventory();
			};
			// Attempt to connect to the service.
			_serviceConnection.Connect();
		}
		// Async method to query the inventory of the test products.
		async Task GetInventory()
		{
			_products = await _serviceConnection.BillingHandler.QueryInventoryAsync(new List<string> {
				ReservedTestProductIDs.Purchased,
				ReservedTestProductIDs.Canceled,
				ReservedTestProductIDs.Refunded,
				ReservedTestProductIDs.Unavailable
			}, ItemType.Product);
		}
	}
}
