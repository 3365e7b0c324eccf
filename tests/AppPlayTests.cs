using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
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
	/// <summary>Jobs A1-A10: the splash, the game list, a new game and playing it, on the device stand-in.</summary>
	public class AppPlayTests
	{
		// On the screen of the saved 4x4 game the editable cells are numbered 3-14 (back is 1,
		// options 2), then undo 15, redo 16, clear 17, solve 18.
		static GameFragment Game => Main.currentGameFragment;
		/// <summary>
		/// A fresh data folder starts at 50 free games, as the A3 test checks.
		/// </summary>
		static int Free => Device.Run(() => Main.saveManager.getNBGameLeft());
		/// <summary>
		/// Tiles are the grid's children in list order; the last one is the new-game tile that also
		/// shows the free-games text.
		/// </summary>
		static string TileText(int tile, int id) => Device.Run(() => List.GetChildAt(tile).FindViewById<TextView>(id).Text);
		static void TapLastTile() => Device.Tap(Device.Run(() => List.GetChildAt(List.ChildCount - 1)));
		static bool Enabled(int id) => Device.Run(() => Device.Find<View>(id).Enabled);
		/// <summary>
		/// True when the fragment container holds the game list rather than a game, the store or
		/// options.
		/// </summary>
		static bool ListShown() => Main.FragmentManager.FindFragmentById<MainGridFragment>(Resource.Id.fragment_container) != null;
		/// <summary>
		/// A prefix match, so Sent("unlock") is true for any unlock line and Sent("score") for any
		/// score line.
		/// </summary>
		static bool Sent(string start) { lock (Device.Logged) return Device.Logged.Any(l => l.StartsWith("play games: " + start)); }
		/// <summary>
		/// Counts only lines that equal the text exactly, e.g. "sound: Down" for each set cell.
		/// </summary>
		static int Count(string line) { lock (Device.Logged) return Device.Logged.Count(l => l == line); }

		/// <summary>The image Device.Screen() shows for the numbered cell, "-" when it is empty.</summary>
		static string Cell(int number) => Regex.Match(Device.Screen(), @"\[" + number + @"\](\S+)").Groups[1].Value;

		/// <summary>
		/// The preview's last child is the layer of drawn cells: one ViewGroup per row holding one
		/// ImageView per column, so in a 4x4 game cell index 6 is row 1, column 2.
		/// </summary>
		static ImageView CellView(int row, int column) => Device.Run(() =>
		{
			var preview = Device.Find<ViewGroup>(Resource.Id.gamePreview);
			return (ImageView)((ViewGroup)((ViewGroup)preview.GetChildAt(preview.ChildCount - 1)).GetChildAt(row)).GetChildAt(column);
		});

		/// <summary>Adds the 4x4 game to the list, as the dialog does (one free game used), and opens it from its tile.</summary>
		static GameFragment OpenSaved(int time = 0)
		{
			// Adding, using one free game and refreshing in one call keeps the list, the count and
			// the tiles in step; without refreshGrid no tile for the new game would be shown.
			Device.Run(() =>
			{
				Main.ListGame.Add(new Game(new GeneratorResult { Level = Level.One, Puzzle = new Grid(Puzzle), Solution = new Grid(Solution) }) { Time = time });
				Main.saveManager.removeFromGameCount(1);
				Main.mainGridFragment.refreshGrid();
			});
			// The game's tile is at ListGame.Count - 1 because the new-game tile always comes
			// after the game tiles.
			Device.Tap(Device.Run(() => List.GetChildAt(Main.ListGame.Count - 1)));
			Assert.True(Device.WaitUntil(() => Main.FragmentManager.FindFragmentById<GameFragment>(Resource.Id.fragment_container) != null));
			return Game;
		}

		/// <summary>Taps every editable cell of the open game to its solution digit: 1 tap is 0, 2 taps are 1.</summary>
		static void Solve()
		{
			var game = Game.currentGame;
			int size = game.CurentGame.Size;
			// Given cells are skipped since tapping them changes nothing. For example, index 1's
			// solution is O (Zero), so it gets one tap, while index 4's is I (One), so it gets
			// two.
			foreach (int i in Enumerable.Range(0, size * size).Where(i => !game.CurentGame[i].IsLocked))
				for (int t = game.GeneratedGame.Solution[i].Digit == Digit.Zero ? 1 : 2; t > 0; t--) Device.Tap(CellView(i / size, i % size));
		}

		/// <summary>Options screen: taps the given view there, then OK.</summary>
		static void InOptions(int id)
		{
			Tap(Resource.Id.optionButton);
			Assert.True(Device.WaitUntil(() => Device.Find<View>(id) != null));
			Tap(id);
			// OK is tapped only while it is still visible; the wait then requires it to be hidden
			// before the test goes on.
			if (Device.Find<View>(Resource.Id.okbutton)?.Visibility == ViewStates.Visible) Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(() => Device.Find<View>(Resource.Id.okbutton).Visibility != ViewStates.Visible));
		}

		// A1
		[Fact]
		public void Splash_OpensTheMainScreenAfterThreeSeconds_AndBackDoesNotReturnToIt()
		{
			var clock = Stopwatch.StartNew();
			Device.Start(typeof(MainActivity).Assembly, false, AppDevice.NewDataDir());
			Assert.IsType<SplashActivity>(Device.Top);
			// The splash must give way within 6 seconds, and the range below demands at least 2.9
			// of them, allowing for timer slack around the three seconds.
			Assert.True(Device.WaitUntil(() => Device.Top is MainActivity, 6));
			Assert.InRange(clock.Elapsed.TotalSeconds, 2.9, 6);
			Assert.True(Device.WaitUntil(ListShown));
			// With the splash gone from the stack, back from the list closes the app instead of
			// returning to the splash.
			Device.Back();
			Assert.True(Device.WaitUntil(() => Device.Finished));
			AppDevice.NoErrors();
		}

		// A2
		[Fact]
		public void GameList_ShowsATilePerGame_ThenTheFreeGamesLeft()
		{
			AppDevice.Start();
			AppDevice.NewGame(Resource.Id.level1Button, Resource.Id.sizeSmallButton);
			Device.Back();
			AppDevice.NewGame(Resource.Id.level3Button, Resource.Id.sizeLargeButton);
			// The first editable cell of the 8x8 game (64 cells), so one tap gives it a digit and
			// lifts its completion above 0%.
			int first = Device.Run(() => Enumerable.Range(0, 64).First(i => !Game.currentGame.CurentGame[i].IsLocked));
			Device.Tap(CellView(first / 8, first % 8));
			Device.Back();
			// Two game tiles plus the new-game tile.
			Assert.True(Device.WaitUntil(() => ListShown() && List.ChildCount == 3));

			Assert.Equal("Level 1 - 4x4", TileText(0, Resource.Id.GameInfo));
			Assert.Equal("0% complete", TileText(0, Resource.Id.GameProgress));
			Assert.Equal("Level 3 - 8x8", TileText(1, Resource.Id.GameInfo));
			int percent = Device.Run(() => Main.ListGame[1].CurentGame.GetCompletionPercentage());
			Assert.True(percent > 0);
			Assert.Equal(percent + "% complete", TileText(1, Resource.Id.GameProgress));
			Assert.Equal(percent, Device.Run(() => List.GetChildAt(1).FindViewById<ProgressBar>(Resource.Id.GameProgressBar).Progress));
			// Each preview is an empty grid with the game's cells drawn on top, size rows of size cells.
			Assert.True(Device.WaitUntil(() => Enumerable.Range(0, 2).All(t => List.GetChildAt(t).FindViewById<ViewGroup>(Resource.Id.GamePreviewContainer).ChildCount == 2)));
			Assert.Equal(8, Device.Run(() => ((ViewGroup)List.GetChildAt(1).FindViewById<ViewGroup>(Resource.Id.GamePreviewContainer).GetChildAt(1)).ChildCount));
			// The level 3 cell tapped once shows as a zero in that game's preview.
			Assert.Matches(@"Level3CellZero\s", Device.Screen());
			// 50 free games minus the two games made gives 48.
			Assert.Equal("48 free games left", TileText(2, Resource.Id.GameProgress));
			AppDevice.NoErrors();
		}

		// A2, A3 and A4 branch: an unlimited purchase shows the notice and opens the dialog with no free games left.
		[Fact]
		public void GameList_WithUnlimitedBought_ShowsTheNotice_AndTheLastTileOpensTheDialog()
		{
			AppDevice.Start();
			// Uses up every free game, so only the purchase can let a new game start.
			Device.Run(() => Main.saveManager.removeFromGameCount(Main.saveManager.getNBGameLeft()));
			var bought = new Purchase { ProductId = "unlimited_games" };
			// The purchase list is static and shared by every test, so it is removed in finally
			// even when the wait fails.
			lock (InAppBillingHandler.Purchases) InAppBillingHandler.Purchases.Add(bought);
			try
			{
				Tap(Resource.Id.buyButton);
				Assert.True(Device.WaitUntil(() => Main.saveManager.getUnlimited()));
			}
			finally { lock (InAppBillingHandler.Purchases) InAppBillingHandler.Purchases.Remove(bought); }
			Device.Back();
			Assert.True(Device.WaitUntil(ListShown));
			// With no games, tile 0 is the new-game tile, and its text becomes the unlimited
			// notice.
			Assert.Equal("Unlimited games", TileText(0, Resource.Id.GameProgress));
			TapLastTile();
			Assert.NotNull(Device.Find<Button>(Resource.Id.confirmbutton));
			AppDevice.NoErrors();
		}

		// A3
		[Fact]
		public void NewGame_CancelClosesTheDialog_ConfirmAddsOpensAndUsesAFreeGame()
		{
			AppDevice.Start();
			TapLastTile();
			// Cancel must leave no game behind: one tile and still 50 free games.
			Tap(Resource.Id.cancelbutton);
			Assert.Null(Device.Find<Button>(Resource.Id.confirmbutton));
			Assert.Equal(1, Device.Run(() => List.ChildCount));
			Assert.Equal(50, Free);

			var game = AppDevice.NewGame(Resource.Id.level1Button, Resource.Id.sizeSmallButton);
			Assert.Same(Device.Run(() => Main.ListGame.Single()), game.currentGame);
			Assert.Equal((4, Level.One), (game.currentGame.CurentGame.Size, game.currentGame.GeneratedGame.Level));
			// A new game starts as its puzzle, with none of its cells filled in.
			Assert.Equal(game.currentGame.GeneratedGame.Puzzle.ToString(), game.currentGame.CurentGame.ToString());
			Assert.True(game.currentGame.GeneratedGame.Solution.IsFull);
			Assert.Equal("Level 1 - 4x4", Device.Find<TextView>(Resource.Id.navBarTitle).Text);
			// Confirming used exactly one free game: 50 becomes 49.
			Assert.Equal(49, Free);
			AppDevice.NoErrors();
		}

		// A3 branch: phone sizes 4/6/8 with 4x4 at the easy level only, tablet sizes 6/8/12.
		[Theory]
		[InlineData(false, "4x4 6x6 8x8")]
		[InlineData(true, "6x6 8x8 12x12")]
		public void NewGame_SizesFollowTheDevice(bool tablet, string sizes)
		{
			AppDevice.Start(tablet);
			TapLastTile();
			int[] ids = { Resource.Id.sizeSmallButton, Resource.Id.sizeMediumButton, Resource.Id.sizeLargeButton };
			Assert.Equal(sizes, string.Join(" ", ids.Select(id => Device.Find<RadioButton>(id).Text)));
			Tap(Resource.Id.sizeSmallButton);
			Tap(Resource.Id.level3Button);
			// On a phone, choosing level 3 disables the 4x4 button, so the next tap on it is
			// refused and the check stays on 6x6; on a tablet that button is already 6x6. Both
			// runs therefore end in a 6x6 level three game.
			Assert.Equal(tablet, Enabled(Resource.Id.sizeSmallButton));
			// On a phone the small size is disabled and the check moved to 6x6; on a tablet small is 6x6.
			Tap(Resource.Id.sizeSmallButton);
			Tap(Resource.Id.confirmbutton);
			Assert.True(Device.WaitUntil(() => Game?.currentGame != null));
			Assert.Equal((6, Level.Three), (Game.currentGame.CurentGame.Size, Game.currentGame.GeneratedGame.Level));
			AppDevice.NoErrors();
		}

		// A4
		[Fact]
		public void NewGame_WithNoFreeGamesLeft_OpensTheStore()
		{
			AppDevice.Start();
			Device.Run(() => Main.saveManager.removeFromGameCount(Main.saveManager.getNBGameLeft()));
			// The count alone does not redraw the tiles, so the grid is refreshed before its text
			// is read.
			Device.Run(() => Main.mainGridFragment.refreshGrid());
			Assert.Equal("0 free games left", TileText(0, Resource.Id.GameProgress));
			TapLastTile();
			Assert.True(Device.WaitUntil(() => Main.FragmentManager.FindFragmentById<BuyFragment>(Resource.Id.fragment_container) != null));
			Assert.Null(Device.Find<Button>(Resource.Id.confirmbutton));
			Assert.True(Device.WaitUntil(() => Main.titleNavBar.Text == "0 games left"));
			Device.Back();
			Assert.True(Device.WaitUntil(ListShown));
			// Going to the store made no game.
			Assert.Empty(Main.ListGame);
			AppDevice.NoErrors();
		}

		// A5, with its branch: sound on or off.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Play_EditableCellsCycle_GivenCellsStay_ClearFollows(bool sound)
		{
			AppDevice.Start();
			// Sound is turned off before the game opens, so no sound lines are logged.
			if (!sound) InOptions(Resource.Id.RadioNoSon);
			var game = OpenSaved();
			Assert.False(Enabled(Resource.Id.clearButton));
			// Cell (0,0) is the given I: the tap leaves it One and locked, and clear stays
			// disabled since nothing editable changed.
			Device.Tap(CellView(0, 0));
			Assert.Equal(Digit.One, game.currentGame.CurentGame[0].Digit);
			Assert.Contains("Level1CellOneLocked [3]-", Device.Screen());
			Assert.False(Enabled(Resource.Id.clearButton));

			// The array only sets three taps on number 3 (cell index 1), which cycles it Zero,
			// One, then empty; with sound on, the two sets log Down and the emptying logs Erase.
			var seen = new[] { Digit.Zero, Digit.One, Digit.None }.Select(_ => { Device.Tap(3); return (game.currentGame.CurentGame[1].Digit, Cell(3)); }).ToList();
			Assert.Equal(new[] { (Digit.Zero, "Level1CellZero"), (Digit.One, "Level1CellOne"), (Digit.None, "-") }, seen);
			Assert.True(Enabled(Resource.Id.clearButton));
			Assert.Equal(sound ? 2 : 0, Count("sound: Down"));
			Assert.Equal(sound ? 1 : 0, Count("sound: Erase"));
			AppDevice.NoErrors();
		}

		// A6, with its branch: error hints on or off.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ErrorHints_MarkBrokenRulesOneSecondAfterTheLastChange(bool hints)
		{
			AppDevice.Start();
			if (!hints) InOptions(Resource.Id.RadioNoError);
			OpenSaved();
			// Rows 0 and 1 become 1100 and 1100 (identical); column 2 becomes 0000 (a run, and too many zeros).
			foreach (int number in new[] { 3, 3, 4, 5, 6, 6, 7, 7, 10 }) Device.Tap(number);
			var clock = Stopwatch.StartNew();
			// Right after the last tap no cell is marked yet.
			Assert.DoesNotContain("bord", Device.Screen());
			// The marks come with three Error sounds at least 0.9 seconds later; without hints the
			// test just waits 1.5 seconds and expects none.
			if (hints) Assert.True(Device.WaitUntil(() => Count("sound: Error") == 3, 3));
			else Device.Wait(1.5);
			Assert.InRange(clock.Elapsed.TotalSeconds, hints ? 0.9 : 1.4, 3);
			string screen = Device.Screen();
			Assert.Equal(hints ? 4 : 0, Regex.Matches(screen, "bordGreen").Count);
			Assert.Equal(hints ? 3 : 0, Regex.Matches(screen, "bordRed").Count);
			Assert.Equal(hints ? 3 : 0, Count("sound: Error"));
			if (hints)
			{
				// The next change takes the marks away; its own check marks what is still broken.
				Device.Tap(10);
				Device.Tap(10);
				Assert.DoesNotContain("bord", Device.Screen());
				Assert.True(Device.WaitUntil(() => Regex.Matches(Device.Screen(), "bordRed").Count == 2, 3));
				Assert.DoesNotContain("bordGreen", Device.Screen());
			}
			AppDevice.NoErrors();
		}

		// A7
		[Fact]
		public void Finish_AValidGridEndsTheGame_PlaysTheWinSound_SendsAchievements_AndShowsTheList()
		{
			AppDevice.Start();
			// The saved game stays in the list while the new one is solved, so the list must end
			// with only that game.
			var other = OpenSaved().currentGame;
			Device.Back();
			var game = AppDevice.NewGame(Resource.Id.level1Button, Resource.Id.sizeSmallButton);
			Solve();
			Assert.True(Device.WaitUntil(() => game.gameFinished, 3));
			Assert.Equal(new[] { other }, Device.Run(() => Main.ListGame.ToArray()));
			Assert.Equal(1, Count("sound: Special"));
			Assert.True(Sent("unlock achievement_easy_mode") && Sent("increment achievement_TakuzuFanatic 1"));
			// A 4x4 game at the easy level sends no score.
			Assert.False(Sent("score"));
			// After the win at least one of the 16 cells is animating.
			Assert.Contains(Enumerable.Range(0, 16), i => CellView(i / 4, i % 4).Animation != null);
			Assert.True(Device.WaitUntil(ListShown, 5));
			Assert.Equal("Level 1 - 4x4", TileText(0, Resource.Id.GameInfo));
			// The remaining game's tile plus the new-game tile.
			Assert.Equal(2, Device.Run(() => List.ChildCount));
			AppDevice.NoErrors();
		}

		// A7 branches: signed in or not, revealed or solved, 8x8 and 12x12 scores.
		[Theory]
		[InlineData(false, Resource.Id.level2Button, true, false, "unlock achievement_medium_mode", "score score_medium_16 ")]
		[InlineData(true, Resource.Id.level3Button, true, false, "unlock achievement_hard_mode", "score score_hard_12 ")]
		[InlineData(false, Resource.Id.level1Button, false, false, null, null)]
		[InlineData(false, Resource.Id.level1Button, true, true, null, null)]
		public void Finish_SendsAchievementsAndScoresOnlyWhenSignedInAndNotRevealed(bool tablet, int level, bool signedIn, bool reveal, string achievement, string score)
		{
			AppDevice.Start(tablet);
			// Tapping this option is how the not-signed-in runs are made; the other runs keep the
			// default, under which achievements are sent.
			if (!signedIn) InOptions(Resource.Id.GooglePlayGamesButton);
			var other = OpenSaved().currentGame;
			Device.Back();
			// The two runs with an achievement use the large size (8x8 on a phone, 12x12 on a
			// tablet), and the others use the small one.
			var game = AppDevice.NewGame(level, achievement == null ? Resource.Id.sizeSmallButton : Resource.Id.sizeLargeButton);
			if (reveal)
			{
				// The solution is revealed while a tap still waits for its check.
				int first = Device.Run(() => Enumerable.Range(0, 16).First(i => !game.currentGame.CurentGame[i].IsLocked));
				Device.Tap(CellView(first / 4, first % 4));
				Tap(Resource.Id.resolveButton);
				Tap(Resource.Id.solveDialogButton);
			}
			else Solve();
			Assert.True(Device.WaitUntil(() => game.gameFinished, 3));
			Assert.True(Device.WaitUntil(ListShown, 10));
			Assert.Equal(new[] { other }, Device.Run(() => Main.ListGame.ToArray()));
			Assert.Equal(1, Count("sound: Special"));
			// Achievements go out only when signed in and the grid was filled by hand.
			Assert.Equal(signedIn && !reveal, Sent("unlock") && Sent("increment"));
			Assert.Equal(score != null, Sent("score"));
			if (achievement != null) Assert.True(Sent(achievement) && Sent(score));
			// Revealing the solution plays Release once; solving by hand never plays it.
			Assert.Equal(reveal ? 1 : 0, Count("sound: Release"));
			AppDevice.NoErrors();
		}

		// A8
		[Fact]
		public void Clock_CountsMinutesAndSeconds_PausesWhileAway_AndKeepsItsTime()
		{
			string data = AppDevice.NewDataDir();
			AppDevice.Start(dataDir: data);
			// Time 65 seconds is 1 minute 5 seconds, which the four clock digits show as 0105.
			var game = OpenSaved(65).currentGame;
			int[] digits = { Resource.Id.timerTenMin, Resource.Id.timerUnityMin, Resource.Id.timerTenSec, Resource.Id.timerUnitySec };
			string Clock() => Device.Run(() => string.Concat(digits.Select(id => Device.Find<TextView>(id).Text)));
			Assert.Equal("0105", Clock());
			Assert.True(Device.WaitUntil(() => Clock() == "0106", 2));

			Tap(Resource.Id.optionButton);
			// The options screen takes the clock off the screen, and the game's time must not move
			// while it is shown.
			Assert.True(Device.WaitUntil(() => Device.Find<View>(Resource.Id.timerUnitySec) == null));
			int kept = game.Time;
			Device.Wait(1.2);
			Assert.Equal(kept, game.Time);
			Tap(Resource.Id.okbutton);
			Assert.True(Device.WaitUntil(() => Device.Find<View>(Resource.Id.timerUnitySec) != null));
			// One tick may happen between OK and the read: kept 66 allows 0106 or 0107.
			Assert.Contains(Clock(), new[] { kept, kept + 1 }.Select(t => TimeSpan.FromSeconds(t).ToString("mmss")));

			// After Quit the clock must stop, and a new start on the same data folder must load
			// the saved time.
			Device.Quit();
			kept = game.Time;
			Device.Wait(1.2);
			Assert.Equal(kept, game.Time);
			AppDevice.Start(dataDir: data);
			Assert.Equal(kept, Device.Run(() => Main.ListGame.Single().Time));
			AppDevice.NoErrors();
		}

		// A9
		[Fact]
		public void UndoRedo_StepThroughTheMoves_ButtonsEnabledOnlyWhenThereIsAStep()
		{
			AppDevice.Start();
			var grid = OpenSaved().currentGame.CurentGame;
			Tap(Resource.Id.undoButton);
			// A tap on a disabled view is only logged, so nothing is undone.
			Assert.True(AppDevice.Logged("tap: Button #undoButton (disabled) \"Undo\" is disabled"));
			Device.Tap(3);
			Device.Tap(4);
			string State() => Cell(3) + " " + Cell(4) + " " + (Enabled(Resource.Id.undoButton) ? "U" : "-") + (Enabled(Resource.Id.redoButton) ? "R" : "-");
			// Numbers 3 and 4 (indexes 1 and 2) were each tapped once, so both are zero, undo is
			// enabled and redo is not.
			Assert.Equal("Level1CellZero Level1CellZero U-", State());
			Tap(Resource.Id.undoButton);
			Assert.Equal("Level1CellZero - UR", State());
			Tap(Resource.Id.undoButton);
			Assert.Equal("- - -R", State());
			Assert.Equal(Digit.None, grid[1].Digit);
			Tap(Resource.Id.redoButton);
			Assert.Equal("Level1CellZero - UR", State());
			Assert.Equal(Digit.Zero, grid[1].Digit);
			// A new move after an undo drops what could be redone.
			Device.Tap(5);
			Assert.Equal("Level1CellZero - U-", State());
			Tap(Resource.Id.undoButton);
			Tap(Resource.Id.redoButton);
			Assert.Equal(Digit.Zero, grid[3].Digit);
			AppDevice.NoErrors();
		}

		// A10
		[Fact]
		public void Clear_AsksFirst_CancelKeepsAll_AcceptEmptiesTheEditableCellsAndTheHistory()
		{
			AppDevice.Start();
			var grid = OpenSaved().currentGame.CurentGame;
			Device.Tap(3);
			Device.Tap(4);
			Tap(Resource.Id.clearButton);
			Assert.Equal("Clear grid", Device.Find<TextView>(Resource.Id.dialogTitle).Text);
			Tap(Resource.Id.cancelDialogButton);
			Assert.Null(Device.Find<View>(Resource.Id.dialogTitle));
			// Cancel kept the two zeros at indexes 1 and 2.
			Assert.Equal("I00...OO......O.", grid.ToString());
			Assert.True(Enabled(Resource.Id.undoButton));

			Tap(Resource.Id.clearButton);
			// The same dialog button accepts the clear as it accepts revealing the solution in the
			// A7 test.
			Tap(Resource.Id.solveDialogButton);
			Assert.Null(Device.Find<View>(Resource.Id.dialogTitle));
			Assert.Equal(Puzzle, grid.ToString());
			Assert.Equal("- -", Cell(3) + " " + Cell(4));
			Assert.Contains("Level1CellOneLocked [3]-", Device.Screen());
			// Clearing empties the history, so undo, redo and clear are all disabled.
			Assert.False(Enabled(Resource.Id.undoButton) || Enabled(Resource.Id.redoButton) || Enabled(Resource.Id.clearButton));
			AppDevice.NoErrors();
		}
	}
}
