using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Takuzu.Android;
using Xunit;

// The device stand-in is one device with one UI thread, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Takuzu.Tests
{
	/// <summary>Starts the app on the device stand-in, as the device start does.</summary>
	internal static class AppDevice
	{
		// A saved easy 4x4 game: its given cells are upper case. Rows of the solution: 1010 1100 0011 0101.
		public const string Puzzle = "I.....OO......O.", Solution = "IOIOIIOOOOIIOIOI";

		public static MainActivity Main => (MainActivity)Device.Top;
		public static global::Android.Widget.GridView List => Device.Find<global::Android.Widget.GridView>(Resource.Id.MainGrid);
		public static void Tap(int id) => Device.Tap(Device.Find<global::Android.Views.View>(id));

		public static string NewDataDir()
		{
			return Path.Combine(Path.GetTempPath(), "takuzu-tests", Guid.NewGuid().ToString("N"));
		}

		/// <summary>Starts MainActivity (or the launcher) and waits until the game list is shown.</summary>
		public static MainActivity Start(bool tablet = false, string dataDir = null, bool launcher = false)
		{
			Device.Start(typeof(MainActivity).Assembly, tablet, dataDir ?? NewDataDir(), launcher ? null : typeof(MainActivity));
			Assert.True(Device.WaitUntil(() => Device.Top is MainActivity main && main.FragmentManager.FindFragmentById<MainGridFragment>(Resource.Id.fragment_container) != null, 10));
			return (MainActivity)Device.Top;
		}

		/// <summary>Taps the last tile, picks the level and size buttons and confirms; waits for the game screen.</summary>
		public static GameFragment NewGame(int levelButton, int sizeButton)
		{
			var main = Main;
			Device.Tap(Device.Run(() => List.GetChildAt(List.ChildCount - 1)));
			Device.Tap(Device.Find<global::Android.Widget.RadioButton>(levelButton));
			Device.Tap(Device.Find<global::Android.Widget.RadioButton>(sizeButton));
			Device.Tap(Device.Find<global::Android.Widget.Button>(Resource.Id.confirmbutton));
			Assert.True(Device.WaitUntil(() => main.FragmentManager.FindFragmentById<GameFragment>(Resource.Id.fragment_container) != null));
			return main.currentGameFragment;
		}

		public static bool Logged(string line)
		{
			lock (Device.Logged) return Device.Logged.Contains(line);
		}

		public static void NoErrors()
		{
			lock (Device.Errors) Assert.Empty(Device.Errors.Select(e => e.ToString()));
		}
	}
}
