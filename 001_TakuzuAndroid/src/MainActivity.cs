/*
 * Hosts the Takuzu game: it loads saved games into ListGame, shows them in a grid fragment, opens
 * a GameFragment for a tapped game and builds new puzzles from a size and level dialog. The action
 * bar buttons and fragment swaps all go through switchFragment, switchOptionsFragment and the back
 * stack, while currentGamePosition tracks which game is open and survives rotation through the
 * saved instance state. A Google Play Games client is built once, connected on first launch or
 * when a past session was connected, dropped in OnStop and reconnected in OnStart. Games are
 * written back through SaveManager whenever the activity stops.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using MELVINIX.Takuzu.Algorithms;
using System;
using System.Collections.Generic;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Gms.Games;
using Android.Gms.AppStates;
using Android.Views;

namespace Takuzu.Android {
	[Activity (Label = "Takuzu")]
	public class MainActivity : Activity, IGoogleApiClientConnectionCallbacks,
		IGoogleApiClientOnConnectionFailedListener, IGooglePlayServicesClientOnConnectionFailedListener{
		public static int REQUEST_CODE_RESOLVE_ERR = 9000;
		public static int RC_SELECT_PLAYERS = 9001;
		public static int RC_OPEN_INBOX = 9002;
		/// <summary>
		/// Index in this list is the position passed to gridClicked and stored in
		/// currentGamePosition.
		/// </summary>
		public List<Game> ListGame = new List<Game>();
		public MainGridFragment mainGridFragment;
		public  GameFragment currentGameFragment;
		public  TakuzuSound sounds;
		/// <summary>
		/// -1 means no game is open; any other value is an index into ListGame.
		/// </summary>
		public int currentGamePosition = -1;
		public RelativeLayout backButton;
		public RelativeLayout optionButton;
		public RelativeLayout okButton;
		public RelativeLayout buyButton;
		public SaveManager saveManager;
		public TextView titleNavBar;
		public TextView backButtonText;
		public bool mServicesAvailable;
		public IGoogleApiClient mGoogleApiClient;
		public GameAchievementManager mAchievManager;
		public bool isPortrait;
		public bool isTablet;
		/// <summary>
		/// Only becomes true when read from a saved bundle or set at the end of OnCreate, so on a
		/// fresh launch it is false.
		/// </summary>
		bool screenChanged;
		protected override void OnCreate (Bundle bundle) {
			base.OnCreate (bundle);

			isTablet = IsTabletDevice (this);

			SetContentView (Resource.Layout.Main);

			if (!isTablet) {
				RequestedOrientation = ScreenOrientation.Portrait;
				RequestedOrientation = ScreenOrientation.Portrait;
			} 

			// A non-null bundle means the activity is being re-created, for example after
			// rotation, so the open game and the sign-in flag are restored.
			if (bundle != null) {
				currentGamePosition = bundle.GetInt ("click_count", -1);
				screenChanged = bundle.GetBoolean ("screen_changed");
			}

			SurfaceOrientation rot = WindowManager.DefaultDisplay.Rotation;
			// isPortrait is passed to each GameFragment so it can lay itself out for the current
			// orientation.
			var screenOrientation = GetScreenOrientation ();
			if(screenOrientation == ScreenOrientation.Portrait || screenOrientation == ScreenOrientation.ReversePortrait) {
				isPortrait = true;
			}
			else {
				isPortrait = false;
			}

			saveManager = new SaveManager (ApplicationContext);

			//set the action bar
			ActionBar.SetCustomView (Resource.Layout.NavBar);
			ActionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom;
			titleNavBar = ActionBar.CustomView.FindViewById<TextView> (Resource.Id.navBarTitle);
			Typeface fredokaOne = Typeface.CreateFromAsset (global::Android.App.Application.Context.Assets, "Fonts/FredokaOne-Regular.ttf");
			titleNavBar.SetTypeface (fredokaOne, TypefaceStyle.Normal);
			backButtonText = ActionBar.CustomView.FindViewById<TextView> (Resource.Id.backButtonText);

			buyButton = ActionBar.CustomView.FindViewById<RelativeLayout> (Resource.Id.buyButton);
			buyButton.Click += delegate {
				switchOptionsFragment (new BuyFragment (), "Game");
			};
			backButton = ActionBar.CustomView.FindViewById<RelativeLayout> (Resource.Id.backButton);
			backButton.Click += delegate {
				popBackStackFragment ();
			};
			optionButton = ActionBar.CustomView.FindViewById<RelativeLayout> (Resource.Id.optionButton);
			optionButton.Click += delegate {
				switchOptionsFragment (new OptionsFragment (), "Game");
			};
			okButton = ActionBar.CustomView.FindViewById<RelativeLayout> (Resource.Id.okbutton);
			okButton.Click += delegate {
				popBackStackFragment ();
			};
			ListGame = saveManager.getAllGame();

			sounds = new TakuzuSound (this, new[] { Resource.Raw.level0, Resource.Raw.level1, Resource.Raw.level2, Resource.Raw.newGame, Resource.Raw.percussionTap, Resource.Raw.Win, Resource.Raw.Down, Resource.Raw.Erase, Resource.Raw.Error, Resource.Raw.Release, Resource.Raw.Special, Resource.Raw.flipping_card_5, Resource.Raw.sound2 });
			mainGridFragment = new MainGridFragment ();
			// Positions past the last saved game stand for the add tile, so they open the new-game
			// dialog instead.
			mainGridFragment.OnClick += delegate(object sender, int position) {
				if (position < ListGame.Count) {
					gridClicked(position);
				} else {
					creatNewGrid();
				}
			};
			// Passing null keeps the grid out of the back stack, so it stays as the root screen
			// that every pop returns to.
			switchFragment (mainGridFragment, null);

			if (mGoogleApiClient == null) {
				mGoogleApiClient = new GoogleApiClientBuilder (this, this, this)
					.AddApi (GamesClass.Api).AddApi(AppStateManager.Api)
						.AddScope (GamesClass.ScopeGames).AddScope(AppStateManager.ScopeAppState)
							.Build ();
			}

			if (saveManager.isFirstLaunch() || saveManager.isGPGConnected()) {
				// When screenChanged is false the second test is never evaluated, so bundle is
				// only read here when it is non-null.
				if (!screenChanged || bundle.GetBoolean ("gpg_connected")) {
					connectGooglePlayGame ();
				}
			}
			// Set after the connect check so that a later re-creation from a saved state
			// (rotation) does not start a second sign-in; a client that was connected connects
			// again.
			screenChanged = true;
			// Reopens the game that was showing before re-creation; the bounds check skips it if
			// the list no longer reaches that index.
			if (currentGamePosition < ListGame.Count && currentGamePosition != -1) {
				gridClicked (currentGamePosition);
			}


		}




		/// <summary>
		/// Computes the diagonal in inches from pixels over dpi on each axis; for 1080x1920 at 440
		/// dpi that is sqrt(2.45² + 4.36²) ≈ 5.0, below 6, so the device counts as a phone.
		/// </summary>
		static bool IsTabletDevice(Context context) {
			try {
				DisplayMetrics metrics = context.Resources.DisplayMetrics;

				float wi = (float)metrics.WidthPixels / (float)metrics.Xdpi;
				float hi = (float)metrics.HeightPixels / (float)metrics.Ydpi;
				double x = Math.Pow (wi, 2);
				double y = Math.Pow (hi, 2);
				double screenInches = (double)Math.Sqrt (x + y);

				return screenInches >= 6d;
			} catch {}
			return false;
		}

		public void connectGooglePlayGame() {
			mGoogleApiClient.Connect ();
		}

		/// <summary>
		/// Records the sign-out before disconnecting and clears mAchievManager, which also stops
		/// OnStart from reconnecting.
		/// </summary>
		public void disconnectGooglePlayGame() {
			saveManager.GPGConnection (false);
			mGoogleApiClient.Disconnect ();
			mAchievManager = null;
		}

		/**
    	* Permet la gestion du click sur un élément de la grille des jeux
		*/
		public void gridClicked(int position) {
			
				if (saveManager.getOptionSound()) {
					sounds.PlaySound (Resource.Raw.newGame);
				}
				Bundle args = new Bundle ();
				args.PutInt ("position", position);
				args.PutBoolean ("portrait", isPortrait);
				// A new fragment is built for each click and receives its game index and
				// orientation through Arguments.
				currentGameFragment = new GameFragment ();
				currentGameFragment.Arguments = args;
				currentGamePosition = position;
				switchFragment (currentGameFragment, "Game");
		}
		/**
		* Permet la gestion du click sur l'élément vide de la grille des jeux (aka le bouton +)
		*/
		public void creatNewGrid() {
			// A game can only be created while credits remain or the unlimited option is set;
			// otherwise the buy screen is shown.
			if (saveManager.getNBGameLeft () > 0 || saveManager.getUnlimited()) {
				global::Android.Graphics.Drawables.Drawable d = new ColorDrawable (global::Android.Graphics.Color.Transparent);
				Dialog newGame = new Dialog (this);
				newGame.Window.SetBackgroundDrawable (d);
				newGame.Window.RequestFeature (WindowFeatures.NoTitle);

				// Phones and tablets use different dialog layouts, and the size buttons map to
				// different grid sizes below.
				if (!isTablet) {
					newGame.SetContentView (Resource.Layout.DialogNewGameLargestandPhone);
				} else {
					newGame.SetContentView (Resource.Layout.DialogNewGameTablet);
				
				}

				//la police
				Typeface fredokaOne = Typeface.CreateFromAsset (global::Android.App.Application.Context.Assets, "Fonts/FredokaOne-Regular.ttf");

				//RadioButtons
				var lvl1 = newGame.FindViewById<RadioButton> (Resource.Id.level1Button);
				var lvl2 = newGame.FindViewById<RadioButton> (Resource.Id.level2Button);
				var lvl3 = newGame.FindViewById<RadioButton> (Resource.Id.level3Button);


				lvl1.SetTypeface (fredokaOne, TypefaceStyle.Normal);
				lvl2.SetTypeface (fredokaOne, TypefaceStyle.Normal);
				lvl3.SetTypeface (fredokaOne, TypefaceStyle.Normal);

				var size1 = newGame.FindViewById<RadioButton> (Resource.Id.sizeSmallButton);
				var size2 = newGame.FindViewById<RadioButton> (Resource.Id.sizeMediumButton);
				var size3 = newGame.FindViewById<RadioButton> (Resource.Id.sizeLargeButton);

				size1.SetTypeface (fredokaOne, TypefaceStyle.Normal);
				size2.SetTypeface (fredokaOne, TypefaceStyle.Normal);
				size3.SetTypeface (fredokaOne, TypefaceStyle.Normal);

				// On phones the smallest size is only allowed at level one.
				lvl1.Click += delegate {
					if(!isTablet) {
						size1.Enabled = true;
					}
				};

				lvl2.Click += delegate {

					if(!isTablet) {
						// If the small size was chosen, selection moves to medium before small is
						// disabled, so a valid size stays checked.
						if(size1.Checked) {
							size2.Checked = true;
						}
						size1.Enabled = false;
					}
				};

				lvl3.Click += delegate {
					if(!isTablet) {
						if(size1.Checked) {
							size2.Checked = true;
						}
						size1.Enabled = false;
					}
				};

				var goBackButton = newGame.FindViewById<Button> (Resource.Id.cancelbutton);
				goBackButton.SetTypeface (fredokaOne, TypefaceStyle.Normal);
				goBackButton.Click += delegate {
					newGame.Dismiss ();
				};
				var confirmButton = newGame.FindViewById<Button> (Resource.Id.confirmbutton);
				confirmButton.SetTypeface (fredokaOne, TypefaceStyle.Normal);
				confirmButton.Click += delegate {
					// Maps the checked size button to a grid side: phones use 4, 6 or 8, tablets
					// 6, 8 or 12; with no small or medium button checked the largest is used.
					int size;
					if(size1.Checked) {
						if(!isTablet) {
							size = 4;
						}
						else {
							size = 6;
						}
					}
					else if(size2.Checked) {
						if(!isTablet) {
							size = 6;
						}
						else {
							size = 8;
						}
					}
					else if (!isTablet) {
						size = 8;
					}
					else {
						size = 12;
					} 
					// Level three is the fallback when neither of the first two levels is checked.
					if (lvl1.Checked) {
						ListGame.Add (new Game (new Generator ().Generate (size, Level.One)));
					} else if (lvl2.Checked) {
						ListGame.Add (new Game (new Generator ().Generate (size, Level.Two)));
					} else {
						ListGame.Add (new Game (new Generator ().Generate (size, Level.Three)));
					}
					mainGridFragment.refreshGrid ();
					newGame.Dismiss ();
					// One credit is spent for each created game, and the new game, now last in the
					// list, is opened at once.
					saveManager.removeFromGameCount (1);
					gridClicked (ListGame.Count-1);
				};
			
				newGame.Show ();
			}
			else {
				switchOptionsFragment(new BuyFragment(), "Game");
			}
		}

		/// <summary>
		/// Replaces the main container with vertical slide animations; a null backstack name means
		/// the screen is not added to the back stack.
		/// </summary>
		public void switchFragment(Fragment frag, string backstack) {
			var tx = FragmentManager.BeginTransaction ();
			tx.SetCustomAnimations(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out, Resource.Animation.slide_down_in, Resource.Animation.slide_down_out);
			tx.Replace (Resource.Id.fragment_container, frag);
			if (backstack != null) {
				tx.AddToBackStack (backstack);
			}
			tx.Commit ();
		}

		/// <summary>
		/// Same as switchFragment but with horizontal slide animations, used for the options and
		/// buy screens.
		/// </summary>
		public void switchOptionsFragment(Fragment frag, string backstack) {
			var tx = FragmentManager.BeginTransaction ();
			tx.SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
			tx.Replace (Resource.Id.fragment_container, frag);
			if (backstack != null) {
				tx.AddToBackStack (backstack);
			}
			tx.Commit ();
		}

		public void popBackStackFragment() {
			FragmentManager.PopBackStack();
		}

		/// <summary>
		/// Only removes a game when one is open, then resets the position so no stale index
		/// remains; the grid is refreshed in both cases.
		/// </summary>
		public void removeCurrentGame() {
			if (currentGamePosition != -1) {
				ListGame.RemoveAt (currentGamePosition);
				currentGamePosition = -1;
			}
			mainGridFragment.refreshGrid ();
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			// The connection dropped in OnStop is made again, unless the player signed out.
			if (mAchievManager != null) {
				connectGooglePlayGame ();
			}
		}

		protected override void OnResume ()
		{
			// OnCreate always builds the client, so this only runs if it was cleared; the
			// connection dropped in OnStop is restored in OnStart.
			if (mGoogleApiClient == null) {
				mGoogleApiClient = new GoogleApiClientBuilder (this, this, this)
					.AddApi (GamesClass.Api).AddApi(AppStateManager.Api)
						.AddScope (GamesClass.ScopeGames).AddScope(AppStateManager.ScopeAppState)
							.Build ();
				connectGooglePlayGame ();
			}

			// The back button starts hidden each time the activity resumes.
			backButton.Visibility = ViewStates.Invisible;
			base.OnResume ();
		}

		protected override void OnStop ()
		{
			// Saves every game before the activity goes to the background.
			saveManager.saveAll (ListGame);

			// Disconnecting only when connected avoids calling Disconnect on a client that never
			// connected.
			if (mGoogleApiClient.IsConnected) {
				mGoogleApiClient.Disconnect ();
			}
			base.OnStop ();
		}



		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
			base.OnActivityResult (requestCode, resultCode, data);
			// Results with code 1001 are forwarded to the buy screen, but only if it is the
			// fragment currently in the container.
			if (requestCode == 1001) {
				BuyFragment frag = FragmentManager.FindFragmentById<BuyFragment>(Resource.Id.fragment_container);
				if (frag != null) {
					frag.OnActivityResult (requestCode, resultCode, data);
				}
			}

			// After the user resolves a sign-in problem successfully, the connection is attempted
			// again.
			if (requestCode == REQUEST_CODE_RESOLVE_ERR && resultCode == Result.Ok) {
				mGoogleApiClient.Connect ();
			}

		}

		/// <summary>
		/// Each successful connection builds a new achievement manager and stores the connected
		/// state so later launches sign in again.
		/// </summary>
		public void OnConnected(Bundle p0) {
			mAchievManager = new GameAchievementManager  (this, mGoogleApiClient);
			saveManager.GPGConnection (true);
		}

		public void OnConnectionSuspended (int p0)
		{

		}

		public void OnConnectionFailed (ConnectionResult p0)
		{
			ResolveConnectionResult (p0);
		}
		/// <summary>
		/// Failures with no resolution are left as they are; no retry is made.
		/// </summary>
		void ResolveConnectionResult (ConnectionResult result)
		{
			if (result.HasResolution) {
				try
				{
					result.StartResolutionForResult (this, REQUEST_CODE_RESOLVE_ERR);

				}
				catch (IntentSender.SendIntentException)
				{
					mGoogleApiClient.Connect ();
				}
			}
		}


		protected override void OnSaveInstanceState (Bundle outState)
		{
			// The open game index is saved under "click_count", which OnCreate reads back.
			outState.PutInt ("click_count", currentGamePosition);
			outState.PutBoolean("screen_changed", screenChanged);
			// Lets the re-created activity reconnect only if the client was connected at save
			// time.
			outState.PutBoolean("gpg_connected", mGoogleApiClient.IsConnected);
			base.OnSaveInstanceState (outState);
		}
	
		ScreenOrientation GetScreenOrientation()
		{
			ScreenOrientation orient;
			SurfaceOrientation rot = WindowManager.DefaultDisplay.Rotation;
			DisplayMetrics dm = new DisplayMetrics ();
			WindowManager.DefaultDisplay.GetMetrics (dm);
			// The first branch covers a display whose natural orientation is portrait, taller than
			// wide at rotation 0 or 180 or wider than tall at 90 or 270.
			if (((rot == SurfaceOrientation.Rotation0 || rot == SurfaceOrientation.Rotation180) && dm.HeightPixels > dm.WidthPixels) ||
				((rot == SurfaceOrientation.Rotation90 || rot == SurfaceOrientation.Rotation270) && dm.WidthPixels > dm.HeightPixels)) {
				switch (rot) {
				case SurfaceOrientation.Rotation0:
					orient = ScreenOrientation.Portrait;
					break;
				case SurfaceOrientation.Rotation90:
					orient = ScreenOrientation.Landscape;
					break;
				case SurfaceOrientation.Rotation180:
					orient = ScreenOrientation.ReversePortrait;
					break;
				case SurfaceOrientation.Rotation270:
					orient = ScreenOrientation.ReverseLandscape;
					break;
				default:
					orient = ScreenOrientation.Portrait;
					break;
				}
			} else {
				// The display is naturally landscape here, so rotations map the other way: a
				// tablet at Rotation90 with height greater than width gives Portrait.
				switch (rot) {
				case SurfaceOrientation.Rotation0:
					orient = ScreenOrientation.Landscape;
					break;
				case SurfaceOrientation.Rotation90:
					orient = ScreenOrientation.Portrait;
					break;
				case SurfaceOrientation.Rotation180:
					orient = ScreenOrientation.ReverseLandscape;
					break;
				case SurfaceOrientation.Rotation270:
					orient = ScreenOrientation.ReversePortrait;
					break;
				default:
					orient = ScreenOrientation.Landscape;
					break;
				}
			}

			return orient;
		}
	}
}
