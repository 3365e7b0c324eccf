using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Xamarin.InAppBilling;
using Xamarin.InAppBilling.Utilities;

namespace Takuzu.Android
{
    /// <summary>
    /// Store screen. While open, it swaps the nav bar buttons and title and restores them in
    /// OnDestroyView. Activity is cast to MainActivity throughout, so it must be hosted there.
    /// </summary>
    public class BuyFragment : Fragment
    {
        #region Vars
        View view;
        string titleSave;
        ViewStates saveViewStates;
        Xamarin.InAppBilling.InAppBillingServiceConnection _serviceConnection;
        #endregion

        public BuyFragment() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Buy, container, false);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

			// If tablet, lock orientation
			if (((MainActivity)Activity).isTablet)
				((MainActivity)Activity).RequestedOrientation = ScreenOrientation.Locked;

            // Hide buy and option, show player
            ((MainActivity)Activity).optionButton.Visibility = ViewStates.Invisible;
            ((MainActivity)Activity).buyButton.Visibility = ViewStates.Invisible;
            ((MainActivity)Activity).okButton.Visibility = ViewStates.Visible;

            // Save title to restore it later
            titleSave = ((MainActivity)Activity).titleNavBar.Text;
            // Same title logic as SetView. It is repeated there so the title refreshes after a
            // purchase.
            if (!((MainActivity)Activity).saveManager.getUnlimited())
                ((MainActivity)Activity).titleNavBar.Text = String.Format(Resources.GetString(Resource.String.title_game_left),
                    ((MainActivity)Activity).saveManager.getNBGameLeft());
            else
                ((MainActivity)Activity).titleNavBar.Text = Resources.GetString(Resource.String.title_unlimited_games);

            // Saving visibility of backButton before setting it off
            //   allow back button to return to game when quitting the store
			saveViewStates = ((MainActivity)Activity).backButton.Visibility;
			((MainActivity)Activity).backButton.Visibility = ViewStates.Invisible;

			string key = "";
			// The pieces and the index array go to Security.Unify. The resulting string is the key
			// handed to the billing connection.
			key += Security.Unify(new string[] {
			"YOUR_GOOGLE_PLAY_LICENSE_KEY_PART_1",
			"YOUR_GOOGLE_PLAY_LICENSE_KEY_PART_2",
			"YOUR_GOOGLE_PLAY_LICENSE_KEY_PART_3",
			"YOUR_GOOGLE_PLAY_LICENSE_KEY_PART_4"
			
				}, new int[] {0, 1, 2, 3});
			// Establish connection with billing service
            _serviceConnection = new Xamarin.InAppBilling
                .InAppBillingServiceConnection(Activity, key);
            // GetInventory is not awaited, so consumeProduct runs while the inventory query may
            // still be pending.
            _serviceConnection.OnConnected += () => {
				GetInventory();
				consumeProduct();
			};
			// Attempt to connect to the service.
			_serviceConnection.Connect();
        }

        #region Events
		// When a product is bought
		/// <summary>
		/// Consumes the product.
		/// </summary>
		public void consumeProduct()
		{
			// Every owned product except unlimited is consumed so it can be bought again. Games
			// are credited only when consuming returns true. Ids not in the switch are consumed
			// but credit nothing.
			var purchases = _serviceConnection.BillingHandler.GetPurchases(Xamarin.InAppBilling.ItemType.Product);
			foreach (var purchase in purchases) {
				// Matched with Contains, so any id holding "unlimited_games" is kept owned. It is
				// never consumed, and it sets the unlimited flag.
				if (!purchase.ProductId.Contains("unlimited_games")) {
					string productID = purchase.ProductId;
					bool consumed = _serviceConnection.BillingHandler.ConsumePurchase(purchase);
					if (consumed) {
						switch (productID) {
							case "50_games":
								((MainActivity)Activity).saveManager.addFromGameCount(50);
								break;
							case "150_games":
								((MainActivity)Activity).saveManager.addFromGameCount(150);
								break;
							case "250_games":
								((MainActivity)Activity).saveManager.addFromGameCount(250);
								break;
						}
					}
				} else {
					((MainActivity)Activity).saveManager.putUnlimited();
					unlimited = true;
					SetView();
				}
			}
        }
        // When we close the window
        public override void OnDestroyView()
        {
            // Restores the nav bar state saved in OnActivityCreated.
            base.OnDestroyView();

            ((MainActivity)Activity).okButton.Visibility = ViewStates.Invisible;
            ((MainActivity)Activity).optionButton.Visibility = ViewStates.Visible;
            ((MainActivity)Activity).titleNavBar.Text = titleSave;
            ((MainActivity)Activity).backButton.Visibility = saveViewStates;
            ((MainActivity)Activity).buyButton.Visibility = ViewStates.Visible;
        }

        public override void OnDestroy()
        {
			// The null check covers a fragment destroyed before OnActivityCreated created the
			// connection.
			if (_serviceConnection != null)
				_serviceConnection.Disconnect();
			// If tablet, give orientation back to the user
			if (((MainActivity)Activity).isTablet)
				((MainActivity)Activity).RequestedOrientation = ScreenOrientation.User;
			
            base.OnDestroy();
		}

        public override void OnPause()
        {
            base.OnPause();
          
        }
        #endregion
		#region InApp Billing
		// Becarefull when passing data when coming from billing activity
		private async System.Threading.Tasks.Task GetInventory()
		{
			// These ids must match the cases in consumeProduct's switch and the unlimited check.
			_products = await _serviceConnection.BillingHandler.QueryInventoryAsync(new System.Collections.Generic.List<string> {
				"50_games",
				"150_games",
				"250_games",
				"unlimited_games"
			}, Xamarin.InAppBilling.ItemType.Product);
			// Check to see if products were found.
			if (_products != null) {
				// Products stay null until this query completes, and SetView returns early until
				// then.
				SetView();
			}
		}
		public bool unlimited;
		public System.Collections.Generic.IList<Product> _products;
		/// <summary>
		/// Fill the view with the costumizable Linear Layout
		/// </summary>
        void SetView()
        {
            if (!((MainActivity)Activity).saveManager.getUnlimited())
                ((MainActivity)Activity).titleNavBar.Text = String.Format(Resources.GetString(Resource.String.title_game_left),
                    ((MainActivity)Activity).saveManager.getNBGameLeft());
            else
                ((MainActivity)Activity).titleNavBar.Text = Resources.GetString(Resource.String.title_unlimited_games);
            // Products not loaded yet
            if (_products == null)
                return;
            // Linear Layout to be modified
            var layout = view.FindViewById<LinearLayout>(Resource.Id.productLayout);
            // SetView can run more than once (inventory load, unlimited purchase). Clearing first
            // keeps rows from being duplicated.
            layout.RemoveAllViews();
            // Get Density of screen
            float ratio = Activity.Resources.DisplayMetrics.Density;

            // For each product in the store
            for (int i = 0; i < _products.Count; i++)
            {
                // Modify the "Product Model" and put it instead of the empty LL
                View listitem = Activity.LayoutInflater.Inflate(Resource.Layout.ProductItem, layout, false);
                TextView title = listitem.FindViewById<TextView>(Resource.Id.titleTextView);
                TextView description = listitem.FindViewById<TextView>(Resource.Id.descriptionPrice);
                title.Text = _products.ElementAt(i).Title;
                description.Text = _products.ElementAt(i).Price;
                // Price
                RelativeLayout price = listitem.FindViewById<RelativeLayout>(Resource.Id.imageLayout);
                // Tag to persist product reference
                price.Tag = i;
                // Click will act like a buy button
                price.Click += (object sender, EventArgs e) => {
                    RelativeLayout s = sender as RelativeLayout;
                    // Tag holds the row index set above, so each handler buys the product at that
                    // position in _products.
                    _serviceConnection.BillingHandler.BuyProduct(_products[(int)s.Tag]);
                };
                layout.AddView(listitem);
                // Once unlimited is owned, every row's buy area is disabled, including the game
                // packs.
                if (unlimited)
                    price.Enabled = false;

                // Add a separator
                View separator = new View(Activity);
                // Convert int to physial pixel on screen
                var parameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(1 * ratio));
                // The height is 1 dp scaled by density and truncated. A density of 2.0 gives 2 px,
                // and 1.5 gives 1 px.
                separator.LayoutParameters = parameters;
                // Gradient default style
                separator.SetBackgroundResource(Resource.Drawable.line_gradient);
                // Add to layout
                layout.AddView(separator);
            }
        }

        /// <summary>
        /// The billing handler processes the result first, so consumeProduct then sees the new
        /// purchase.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
			_serviceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
			consumeProduct();
        }
		#endregion
    }
}
