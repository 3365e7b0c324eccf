/*
 * Drives the Android app through the test device helper to check the resolve dialog, the options
 * screen, the tutorial, the store, saved games, rotation, Play Games sign-in, billing and fonts.
 * Each test starts the app with AppDevice.Start. It then taps views by resource id and waits for
 * the expected fragment to fill the fragment container. After that it asserts on the navigation
 * bar text, the device log or the state the app saved. The helpers at the top read app state
 * through Device.Run, and every test ends with AppDevice.NoErrors.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Gms.Games;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using MELVINIX.Takuzu.Algorithms;
using MELVINIX.Takuzu.Model;
using Takuzu.Android;
using Xamarin.InAppBilling;
using Xunit;
using static Takuzu.Tests.AppDevice;

namespace Takuzu.Tests
{
	/// <summary>Jobs A11-A19: resolve, options, tutorial, store, saved games, tablet, Play Games sign-in, billing, fonts.</summary>
	public class AppScreensTests
	{
		/// <summary>
		/// True when FindFragmentById finds a T in the fragment container; passed as the condition
		/// to Device.WaitUntil whenever a tap is meant to change the screen.
		/// </summary>
		static bool Shown<T>() where T : Fragment => Main.FragmentManager.FindFragmentById<T>(Resource.Id.fragment_container) != null;
		/// <summary>
		/// Counts as signed in only when the client is connected and the achievement manager is
		/// set; both are read on Device.Run.
		/// </summary>
		static bool Connected => Device.Run(() => Main.mGoogleApiClient.IsConnected && Main.mAchievManager != null);
		/// <summary>
		/// Locks Device.Logged while scanning it, because log lines may be added while the test
		/// reads; any line containing the part matches.
		/// </summary>
		static bool Seen(string part) { lock (Device.Logged) return Device.Logged.Any(l => l.Contains(part)); }

		/// <summary>The title and the navigation bar buttons shown, e.g. "Takuzu: options store".</summary>
		static string NavBar() => Device.Run(() => Main.titleNavBar.Text + ":" + string.Concat(
			new[] { ("back", Main.backButton), ("options", Main.optionButton), ("ok", Main.okButton), ("store", Main.buyButton) }
				.Where(b => b.Item2.Visibility == ViewStates.Visible).Select(b => " " + b.Item1)));

		/// <summary>The cell view of a game or tutorial board: the last layer of the container.</summary>
		static View Cell(int container, int row, int column) => Device.Run(() =>
		{
			// The board container stacks layers and the last child holds the rows, each row a
			// ViewGroup of cell views; callers map a 4x4 index i to (i / 4, i % 4), so Cell(c, 1,
			// 2) is index 6.
			var board = Device.Find<ViewGroup>(container);
			return ((ViewGroup)((ViewGroup)board.GetChildAt(board.ChildCount - 1)).GetChildAt(row)).GetChildAt(column);
		});

		/// <summary>Adds the saved games and opens the first one added from its tile.</summary>
		static GameFragment OpenSaved(int count = 1)
		{
			// With one game already listed and count 2, ListGame.Count becomes 3 after the adds
			// and the returned index is 1, the first tile added.
			int first = Device.Run(() =>
			{
				for (int i = 0; i < count; i++)
					Main.ListGame.Add(new Game(new GeneratorResult { Level = Level.One, Puzzle = new Grid(Puzzle), Solution = new Grid(Solution) }));
				Main.mainGridFragment.refreshGrid();
				return Main.ListGame.Count - count;
			});
			// The tile is looked up on Device.Run but tapped from the test; the fragment returned
			// is the one the app stores as currentGameFragment.
			Device.Tap(Device.Run(() => List.GetChildAt(first)));
			Assert.True(Device.WaitUntil(Shown<GameFragment>));
			return Main.currentGameFragment;
		}

		static void OpenOptions()
		{
			// Works from any screen that shows the options button and fails the test if the
			// options fragment never appears.
			Tap(Resource.Id.optionButton);
			Assert.True(Device.WaitUntil(Shown<OptionsFragment>));
		}

		// A11
		[Fact]
		public void Resolve_AsksFirst_CancelKeepsTheGame_AcceptFillsTheSolutionRemovesItAndSendsNothing()
		{
			// Clearing Sent first means the Empty check at the end sees only what this test
			// causes.
			lock (GamesClass.Sent) GamesClass.Sent.Clear();
			AppDevice.Start();
			// The wait makes sure the empty Sent list is checked while signed in.
			Assert.True(Device.WaitUntil(() => Connected));
			var game = OpenSaved().currentGame;
			Tap(Resource.Id.resolveButton);
			// A dialog titled "Solve" must appear before the board changes.
			Assert.Equal("Solve", Device.Find<TextView>(Resource.Id.dialogTitle).Text);
			Tap(Resource.Id.cancelDialogButton);
			Assert.Null(Device.Find<View>(Resource.Id.dialogTitle));
			// After cancel, the board still equals the Puzzle string and the game is still listed.
			Assert.Equal(Puzzle, game.CurentGame.ToString());
			Assert.Single(Main.ListGame);

			Tap(Resource.Id.resolveButton);
			Tap(Resource.Id.solveDialogButton);
			Assert.Null(Device.Find<View>(Resource.Id.dialogTitle));
			// The 16 cells cover the whole board of the added game; each must now hold its
			// solution digit.
			Assert.True(Enumerable.Range(0, 16).All(i => game.CurentGame[i].Digit == game.GeneratedGame.Solution[i].Digit));
			Assert.Empty(Device.Run(() => Main.ListGame.ToArray()));
			Assert.True(AppDevice.Logged("sound: Release"));
			// While the solved game is shown, the options button, the resolve button and the board
			// cell at row 0, column 1 are all disabled.
			Assert.False(Device.Run(() => Main.optionButton.Enabled || Device.Find<View>(Resource.Id.resolveButton).Enabled || Cell(Resource.Id.gamePreview, 0, 1).Enabled));
			// The revealed game stays on screen until the player leaves it; nothing is sent meanwhile.
			Device.Wait(1.2);
			Assert.True(Shown<GameFragment>());
			// Sent is locked while it is checked, just as it is when cleared.
			lock (GamesClass.Sent) Assert.Empty(GamesClass.Sent);
			Device.Back();
			// Going back waits for the list to show exactly one child view, with ListGame already
			// empty.
			Assert.True(Device.WaitUntil(() => Shown<MainGridFragment>() && List.ChildCount == 1));
			Assert.True(Device.Run(() => Main.optionButton.Enabled));
			AppDevice.NoErrors();
		}

		// A12
		[Fact]
		public void Options_SavesTheChoices_SharesText_OpensTheTutorial_AndOkRestoresTheNavBar()
		{
			AppDevice.Start();
			OpenSaved();
			// Kept so the bar can be compared once ok returns to this game.
			string gameBar = NavBar();
			Assert.Equal("Level 1 - 4x4: back options", gameBar);
			OpenOptions();
			Assert.Equal("Options: ok store", NavBar());
			// Leaving the app and coming back keeps the options screen's bar.
			Device.Home();
			Assert.Equal("Options: ok store", NavBar());
			// The error option starts on RadioError before any tap.
			Assert.Equal(Resource.Id.RadioError, Device.Find<RadioGroup>(Resource.Id.GroupeError).CheckedRadioButtonId);
			// Chooses no error and no sound; the saved values are checked after ok, where both
			// must read false.
			Tap(Resource.Id.RadioNoError);
			Tap(Resource.Id.RadioNoSon);

			Tap(Resource.Id.relativeLayoutPartager);
			// Sharing opens a chooser outside the app, which shows up as an "outside screen"
			// marker and log lines carrying a text/plain SEND intent with the share text.
			Assert.True(Device.WaitUntil(() => Device.Screen().Contains("-- outside screen:")));
			Assert.True(Seen("outside screen: android.intent.action.CHOOSER [android.intent.extra.INTENT=(android.intent.action.SEND type text/plain"));
			Assert.True(Seen("TEXT=\"Have a look at this game: http://play.google.com/store/apps/details?id=ch.takuzu.android\""));
			Device.Back();
			Assert.DoesNotContain("-- outside screen:", Device.Screen());

			// Ok returns to the game that was open, not to the list, and restores the bar kept
			// above.
			Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(Shown<GameFragment>));
			Assert.Equal(gameBar, NavBar());
			Assert.False(Device.Run(() => Main.saveManager.getOptionError() || Main.saveManager.getOptionSound()));

			// Reopened, the screen shows what was saved; the tutorial opens from it.
			OpenOptions();
			// Reopened, the radio groups show the choices saved earlier.
			Assert.Equal(Resource.Id.RadioNoError, Device.Find<RadioGroup>(Resource.Id.GroupeError).CheckedRadioButtonId);
			Assert.Equal(Resource.Id.RadioNoSon, Device.Find<RadioGroup>(Resource.Id.GroupeSound).CheckedRadioButtonId);
			Tap(Resource.Id.relativeLayoutTuto);
			Assert.True(Device.WaitUntil(Shown<TutoFragment>));
			AppDevice.NoErrors();
		}

		// A12 branch: signed in or not; the Play Games button signs out or in and returns.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Options_PlayGamesScreensOnlyWhenSignedIn_AndTheButtonTurnsSignInOverAndReturns(bool signedIn)
		{
			AppDevice.Start();
			Assert.True(Device.WaitUntil(() => Connected));
			// The signed-out case is set up by disconnecting before the options screen opens.
			if (!signedIn) Device.Run(() => Main.disconnectGooglePlayGame());
			OpenOptions();
			Assert.Equal(signedIn ? "Disconnect from Google Play Games" : "Connect to Google Play Games", Device.Find<TextView>(Resource.Id.GooglePlayGamesText).Text);
			// Each pair holds the layout to tap and the outside screen name, with its request
			// code, that a signed-in tap opens.
			foreach (var (id, screen) in new[] { (Resource.Id.relativeLayoutScore, "VIEW_LEADERBOARDS request 21"), (Resource.Id.relativeLayoutTrophy, "VIEW_ACHIEVEMENTS request 23") })
			{
				Tap(id);
				Device.Wait(0);
				Assert.Equal(signedIn, AppDevice.Logged("outside screen: com.google.android.gms.games." + screen));
				// Back is pressed only when signed in, since only then did an outside screen open.
				if (signedIn) Device.Back();
			}
			// Signed out, both layout taps are logged as disabled, giving 2; signed in, none are.
			lock (Device.Logged) Assert.Equal(signedIn ? 0 : 2, Device.Logged.Count(l => l.StartsWith("tap: RelativeLayout #relativeLayout") && l.EndsWith("is disabled")));
			Assert.True(Shown<OptionsFragment>());

			Tap(Resource.Id.GooglePlayGamesButton);
			// The button flips the sign-in state and returns to the list, so Connected must end up
			// the opposite of signedIn.
			Assert.True(Device.WaitUntil(() => Shown<MainGridFragment>() && Connected == !signedIn));
			Assert.Equal("Takuzu: options store", NavBar());
			// The saved Play Games flag follows the new state.
			Assert.Equal(!signedIn, Device.Run(() => Main.saveManager.isGPGConnected()));
			AppDevice.NoErrors();
		}

		// A13
		[Fact]
		public void Tutorial_EasyFourByFourWithHints_StartsAgainOnceSolved_AndLeavingRestoresTheNavBar()
		{
			AppDevice.Start();
			string listBar = NavBar();
			OpenOptions();
			Tap(Resource.Id.relativeLayoutTuto);
			// Waits for the preview container to hold 4 children; its last child, index 3, is the
			// board layer.
			Assert.True(Device.WaitUntil(() => Shown<TutoFragment>() && Device.Find<ViewGroup>(Resource.Id.container_view_preview).ChildCount == 4));
			Assert.Equal("Tutorial: back", NavBar());
			var tuto = Main.FragmentManager.FindFragmentById<TutoFragment>(Resource.Id.fragment_container);
			// The tutorial game is a private field, read by reflection.
			var game = (Game)typeof(TutoFragment).GetField("tutoGame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tuto);
			var grid = game.CurentGame;
			Assert.Equal((4, Level.One), (grid.Size, game.GeneratedGame.Level));

			// A mistake: a run of three cells whose given digits agree, its free cells tapped to that digit.
			var run = Enumerable.Range(0, 4).SelectMany(line => Enumerable.Range(0, 2).SelectMany(start => new[] { false, true }.Select(column =>
				Enumerable.Range(start, 3).Select(k => column ? k * 4 + line : line * 4 + k).ToArray())))
				.First(cells => cells.Any(i => !grid[i].IsLocked) && cells.Select(i => grid[i].Digit).Distinct().Count(d => d != Digit.None) == 1);
			foreach (int i in run.Where(i => !grid[i].IsLocked))
				for (int t = grid[run.First(k => grid[k].IsLocked)].Digit == Digit.Zero ? 1 : 2; t > 0; t--) Device.Tap(Cell(Resource.Id.container_view_preview, i / 4, i % 4));
			// Waits up to 3 seconds for an "error" or "error_line" word in the screen dump.
			Assert.True(Device.WaitUntil(() => Regex.IsMatch(Device.Screen(), @"\berror(_line)?\b"), 3));
			Assert.True(AppDevice.Logged("sound: Error"));

			// The current board layer is kept so the wait below can see it replaced.
			var board = Device.Run(() => Device.Find<ViewGroup>(Resource.Id.container_view_preview).GetChildAt(3));
			foreach (int i in Enumerable.Range(0, 16).Where(i => !grid[i].IsLocked))
				while (Device.Run(() => grid[i].Digit) != game.GeneratedGame.Solution[i].Digit) Device.Tap(Cell(Resource.Id.container_view_preview, i / 4, i % 4));
			Assert.DoesNotMatch(@"\berror\b", Device.Screen());
			// Solved: the cells turn away, then the same puzzle starts again on a new board.
			Assert.True(Device.WaitUntil(() => Device.Find<ViewGroup>(Resource.Id.container_view_preview) is var c && c.ChildCount == 4 && c.GetChildAt(3) != board
				&& Enumerable.Range(0, 16).All(i => grid[i].IsLocked || grid[i].Digit == Digit.None), 5));
			// After the restart, the same grid object is back to the puzzle's digits.
			Assert.Equal(game.GeneratedGame.Puzzle.ToString(), grid.ToString());

			Tap(Resource.Id.backButton);
			Assert.True(Device.WaitUntil(Shown<OptionsFragment>));
			Assert.Equal("Options: ok store", NavBar());
			Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(Shown<MainGridFragment>));
			// Leaving the tutorial through options and ok restores the list's bar.
			Assert.Equal(listBar, NavBar());
			AppDevice.NoErrors();
		}

		// A14
		[Fact]
		public void Store_ShowsTheGamesLeftAndTheProducts_ATapAsksTheStoreToBuy_OkReturns()
		{
			// Starting with no purchases means the store has nothing to consume.
			lock (InAppBillingHandler.Purchases) InAppBillingHandler.Purchases.Clear();
			AppDevice.Start();
			// Taking 8 free games makes the title read 42 games left.
			Device.Run(() => Main.saveManager.removeFromGameCount(8));
			Tap(Resource.Id.buyButton);
			Assert.True(Device.WaitUntil(() => Shown<BuyFragment>() && Device.Find<ViewGroup>(Resource.Id.productLayout).ChildCount == 8));
			Assert.Equal("42 games left: ok", NavBar());
			var layout = Device.Find<ViewGroup>(Resource.Id.productLayout);
			// The four products sit at the even child indices 0, 2, 4 and 6 of the product layout.
			var items = Device.Run(() => Enumerable.Range(0, 4).Select(i => layout.GetChildAt(2 * i)).ToArray());
			Assert.Equal(new[] { "50_games", "150_games", "250_games", "unlimited_games" }, items.Select(v => v.FindViewById<TextView>(Resource.Id.titleTextView).Text));
			Device.Tap(items[1].FindViewById<View>(Resource.Id.imageLayout));
			// A buy tap only logs a refusal, and the game count and unlimited flag stay unchanged.
			Assert.True(AppDevice.Logged("store: buy 150_games: this store takes no payment, no purchase made"));
			Device.Wait(0.2);
			Assert.Equal(42, Device.Run(() => Main.saveManager.getNBGameLeft()));
			Assert.False(Device.Run(() => Main.saveManager.getUnlimited()));

			Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(Shown<MainGridFragment>));
			Assert.Equal("Takuzu: options store", NavBar());
			// Leaving the store disconnects from it.
			Assert.True(AppDevice.Logged("store: disconnected"));
			AppDevice.NoErrors();
		}

		// A14 branch: each product, consumed once its purchase is complete (with no free game left, unlimited or not).
		[Theory]
		[InlineData("50_games", "50 games left")]
		[InlineData("150_games", "150 games left")]
		[InlineData("250_games", "250 games left")]
		[InlineData("unlimited_games", "Unlimited games")]
		public void Store_ConsumesACompletedPurchase_MoreGamesOrUnlimited(string product, string title)
		{
			AppDevice.Start();
			// Removes every free game left, so the count comes only from the purchase.
			Device.Run(() => Main.saveManager.removeFromGameCount(Main.saveManager.getNBGameLeft()));
			// One completed purchase of the product is queued before the store opens.
			lock (InAppBillingHandler.Purchases) { InAppBillingHandler.Purchases.Clear(); InAppBillingHandler.Purchases.Add(new Purchase { ProductId = product }); }
			try
			{
				Tap(Resource.Id.buyButton);
				Assert.True(Device.WaitUntil(() => Shown<BuyFragment>() && Device.Find<ViewGroup>(Resource.Id.productLayout).ChildCount == 8));
				Assert.Equal(title + ": ok", NavBar());
				bool unlimited = product == "unlimited_games";
				// A game pack is consumed and leaves the list, while the unlimited purchase stays,
				// so the count is 1 only for unlimited.
				lock (InAppBillingHandler.Purchases) Assert.Equal(unlimited ? 1 : 0, InAppBillingHandler.Purchases.Count);
				Assert.Equal(unlimited, Device.Run(() => Main.saveManager.getUnlimited()));
				// For a pack the count is the title's first word, e.g. "150 games left" gives 150;
				// unlimited leaves 0.
				Assert.Equal(unlimited ? 0 : int.Parse(title.Split(' ')[0]), Device.Run(() => Main.saveManager.getNBGameLeft()));
				// Once unlimited, the products can no longer be bought.
				var layout = Device.Find<ViewGroup>(Resource.Id.productLayout);
				// The buy area of each product is enabled exactly when the purchase was not
				// unlimited.
				Assert.All(Device.Run(() => Enumerable.Range(0, 4).Select(i => layout.GetChildAt(2 * i).FindViewById<View>(Resource.Id.imageLayout).Enabled).ToArray()), e => Assert.Equal(!unlimited, e));
			}
			finally { lock (InAppBillingHandler.Purchases) InAppBillingHandler.Purchases.Clear(); }
			Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(Shown<MainGridFragment>));
			Device.Tap(Device.Run(() => List.GetChildAt(0)));
			Assert.NotNull(Device.Find<Button>(Resource.Id.confirmbutton));
			AppDevice.NoErrors();
		}

		// A15
		[Fact]
		public void SavedGames_AreListedAgainAfterTheAppStops_WithTheOptionsAndTheFreeGameCount()
		{
			// A fresh data folder, reused by the restart, lets the second start read what the
			// first one saved.
			string data = AppDevice.NewDataDir();
			AppDevice.Start(dataDir: data);
			AppDevice.NewGame(Resource.Id.level1Button, Resource.Id.sizeSmallButton);
			Device.Back();
			var game = AppDevice.NewGame(Resource.Id.level2Button, Resource.Id.sizeMediumButton).currentGame;
			// The medium board has 36 cells (6x6); the first free one is tapped to start the
			// game's timer.
			int free = Enumerable.Range(0, 36).First(i => !game.CurentGame[i].IsLocked);
			Device.Tap(Cell(Resource.Id.gamePreview, free / 6, free % 6));
			// Waits up to 2 seconds for at least one second of play time.
			Assert.True(Device.WaitUntil(() => game.Time >= 1, 2));
			Device.Back();
			Assert.True(Device.WaitUntil(Shown<MainGridFragment>));
			OpenOptions();
			Tap(Resource.Id.RadioNoSon);
			Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(Shown<MainGridFragment>));
			// Writes each game's level, puzzle, solution, current board and time on one line, so a
			// single string compares the whole save.
			string Saved() => Device.Run(() => string.Join("\n", Main.ListGame.Select(g => string.Join(" ",
				g.GeneratedGame.Level, g.GeneratedGame.Puzzle, g.GeneratedGame.Solution, g.CurentGame, g.Time))));
			string before = Saved();
			// The second game must be partly filled and timed before the restart.
			Assert.True(Device.Run(() => Main.ListGame[1].CurentGame.GetCompletionPercentage() > 0 && Main.ListGame[1].Time >= 1));

			Device.Quit();
			AppDevice.Start(dataDir: data);
			Assert.Equal(before, Saved());
			Assert.Equal(new[] { "Level 1 - 4x4", "Level 2 - 6x6" }, Device.Run(() => Enumerable.Range(0, 2).Select(t => List.GetChildAt(t).FindViewById<TextView>(Resource.Id.GameInfo).Text).ToArray()));
			// After the restart the error option is still on, sound is off, and 48 free games are
			// left after the two new games.
			Assert.Equal((true, false, 48), Device.Run(() => (Main.saveManager.getOptionError(), Main.saveManager.getOptionSound(), Main.saveManager.getNBGameLeft())));
			AppDevice.NoErrors();
		}

		// A15 branch: a game gone since the last save does not come back.
		[Fact]
		public void SavedGames_AGameRemovedSinceTheLastSave_DoesNotComeBack()
		{
			string data = AppDevice.NewDataDir();
			AppDevice.Start(dataDir: data);
			// Two saved games are added and the first is opened; Back and Quit save both.
			OpenSaved(2);
			Device.Back();
			Device.Quit();
			AppDevice.Start(dataDir: data);
			Assert.Equal(2, Device.Run(() => Main.ListGame.Count));
			Device.Tap(Device.Run(() => List.GetChildAt(1)));
			Assert.True(Device.WaitUntil(Shown<GameFragment>));
			// Saved again while away, before the game goes.
			Device.Home();
			// Solving removes the second game after it was saved while away, so after the restart
			// only the first is left, unchanged from Puzzle.
			Tap(Resource.Id.resolveButton);
			Tap(Resource.Id.solveDialogButton);
			Device.Quit();
			AppDevice.Start(dataDir: data);
			Assert.Equal(Puzzle, Device.Run(() => Main.ListGame.Single().CurentGame.ToString()));
			AppDevice.NoErrors();
		}

		// A16, with its branch: phone or tablet.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Rotation_OnATabletOpensTheOpenGameAgain_APhoneKeepsPortrait(bool tablet)
		{
			// The returned activity is compared with Device.Top after rotation to see whether the
			// activity was recreated.
			var first = AppDevice.Start(tablet);
			Assert.Equal(tablet, first.isTablet);
			var game = AppDevice.NewGame(Resource.Id.level1Button, Resource.Id.sizeSmallButton).currentGame;
			// The small size gives a 6x6 board on a tablet and 4x4 on a phone.
			Assert.Equal(tablet ? 6 : 4, game.CurentGame.Size);
			Device.Rotate();
			// A phone logs that it keeps portrait and keeps its activity; a tablet gets a new
			// activity on top.
			Assert.Equal(!tablet, AppDevice.Logged("rotation: the activity keeps its orientation (Portrait)"));
			Assert.Equal(tablet, Device.Top != first);
			Assert.True(Device.WaitUntil(() => Shown<GameFragment>() && Main.currentGameFragment.currentGame != null));
			// The recreated activity reopens the same puzzle.
			Assert.Equal(game.GeneratedGame.Puzzle.ToString(), Main.currentGameFragment.currentGame.GeneratedGame.Puzzle.ToString());
			Assert.True(Device.WaitUntil(() => Connected));
			Assert.Equal(!tablet, Main.isPortrait);
			Assert.Equal("Level 1 - " + game.CurentGame.Size + "x" + game.CurentGame.Size + ": back options", NavBar());

			// Back on the list, a rotation keeps the list.
			Device.Back();
			Assert.True(Device.WaitUntil(Shown<MainGridFragment>));
			Device.Rotate();
			Device.Wait(0.2);
			Assert.True(Shown<MainGridFragment>());
			// After a second rotation the list still shows its 2 child views.
			Assert.Equal(2, Device.Run(() => List.ChildCount));
			AppDevice.NoErrors();
		}

		// A17, with its branch: signed in or signed out last time (both start signed in the first time).
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PlayGames_SignsInOnTheFirstStartAndWhenSignedInLastTime_ASignOutSticks(bool signOut)
		{
			string data = AppDevice.NewDataDir();
			AppDevice.Start(dataDir: data);
			Assert.True(Device.WaitUntil(() => Connected));
			if (signOut)
			{
				OpenOptions();
				Tap(Resource.Id.GooglePlayGamesButton);
				Assert.True(Device.WaitUntil(() => Shown<MainGridFragment>() && !Connected));
			}
			// Leaving the app and coming back signs in again, unless signed out.
			Device.Home();
			// With a 1 second limit, WaitUntil's result tells whether coming back signed in again.
			Assert.Equal(!signOut, Device.WaitUntil(() => Connected, 1));
			Device.Quit();
			AppDevice.Start(dataDir: data);
			// Signed out, a short wait gives any sign-in time to happen before Connected is
			// checked.
			if (signOut) Device.Wait(0.2);
			else Assert.True(Device.WaitUntil(() => Connected));
			Assert.Equal(!signOut, Connected);
			Assert.Equal(!signOut, AppDevice.Logged("play games: signed in"));
			AppDevice.NoErrors();
		}

		// A18
		[Fact]
		public void InAppBillingClass_ConnectsToTheStoreAndQueriesTheReservedTestProducts()
		{
			AppDevice.Start();
			// The billing class is built on Device.Run with the main activity; the test waits for
			// its product list to be filled.
			var billing = Device.Run(() => new InAppBillingClass(Main));
			Assert.True(Device.WaitUntil(() => billing._products != null));
			// The reserved test product IDs from Xamarin.InAppBilling are expected in this order.
			var ids = new[] { ReservedTestProductIDs.Purchased, ReservedTestProductIDs.Canceled, ReservedTestProductIDs.Refunded, ReservedTestProductIDs.Unavailable };
			Assert.Equal(ids, billing._products.Select(p => p.ProductId));
			Assert.True(AppDevice.Logged("store: connected"));
			Assert.True(AppDevice.Logged("store: products asked for: " + string.Join(", ", ids)));
			AppDevice.NoErrors();
		}

		// A19
		[Fact]
		public void TakuzuTextView_FromALayout_TakesItsTypefaceFromTtfName()
		{
			AppDevice.Start();
			// Each navigation button is a ViewGroup whose first child is its label.
			var labels = Device.Run(() => new[] { Main.optionButton, Main.okButton, Main.buyButton }.Select(b => (TextView)((ViewGroup)b).GetChildAt(0)).ToArray());
			Assert.Equal(new[] { "Options", "OK", "Store" }, labels.Select(l => l.Text));
			// The null-conditional turns a missing typeface into a failed comparison rather than
			// an exception.
			Assert.All(labels, l => Assert.Equal(("TakuzuTextView", "Fonts/FredokaOne-Regular.ttf"), (l.GetType().Name, l.Typeface?.Name)));
			AppDevice.NoErrors();
		}
	}
}
