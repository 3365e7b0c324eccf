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
			var main = (MainActivity)Device.Top;
			var grid = Device.Find<global::Android.Widget.GridView>(Resource.Id.MainGrid);
			Device.Tap(Device.Run(() => grid.GetChildAt(grid.ChildCount - 1)));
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
