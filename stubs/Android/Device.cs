// Stand-in of the Android host, not the real thing: the device and its operating system. It runs
// one UI queue, starts activities, keeps dialogs and outside screens on top, and turns the screen
// into text for a person at a terminal or for a test.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	public static class Device
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static Thread uiThread;
		internal static readonly List<Activity> Activities = new List<Activity>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly List<(Intent intent, int? requestCode, Activity caller)> Outside = new List<(Intent, int?, Activity)>();
		static List<View> tappable = new List<View>();

		public static readonly List<string> Logged = new List<string>();
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool Echo;
		public static string DataDir { get; private set; }
		public static Assembly App { get; private set; }
		public static DisplayMetrics Metrics { get; private set; }
		public static SurfaceOrientation Rotation { get; private set; }
		public static bool Finished => Activities.Count == 0;
		public static Activity Top => Activities.LastOrDefault();

		/// <summary>Counts the starts, so that what an earlier start left running launches nothing.</summary>
		internal static int Session;

		/// <summary>Starts the app's MainLauncher activity, or the activity given, on a phone or a tablet.</summary>
		public static void Start(Assembly app, bool tablet, string dataDir, Type activity = null)
		{
			if (uiThread != null) Quit();
			Session++;
			Activities.Clear(); Dialogs.Clear(); Outside.Clear();
			lock (Logged) Logged.Clear();
			lock (Errors) Errors.Clear();
			App = app;
			DataDir = Directory.CreateDirectory(dataDir).FullName;
			Metrics = tablet ? new DisplayMetrics { WidthPixels = 1600, HeightPixels = 2560, Xdpi = 320, Ydpi = 320, Density = 2 }
				: new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Xdpi = 480, Ydpi = 480, Density = 3 };
			Rotation = SurfaceOrientation.Rotation0;
			if (uiThread == null)
			{
				uiThread = new Thread(Loop) { IsBackground = true, Name = "ui" };
				uiThread.Start();
			}
			var launcher = activity ?? app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Run(() => Launch(launcher, new Intent(Application.Context, launcher), null));
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new UiContext());
			foreach (var action in queue.GetConsumingEnumerable())
			{
				// An exception from a queued action is recorded in Errors and logged, and the loop
				// goes on, whereas on Android an uncaught exception on the main thread ends the
				// app.
				try { action(); }
				catch (Exception e) { lock (Errors) Errors.Add(e); Log("error: " + e); }
			}
		}

		class UiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { Device.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state) { Run(() => d(state)); }
		}

		public static bool IsUiThread => Thread.CurrentThread == uiThread;

		public static void Post(Action action) { queue.Add(action); }

		/// <summary>Runs on the UI thread and waits; an exception there is thrown here.</summary>
		public static T Run<T>(Func<T> func)
		{
			if (IsUiThread) return func();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
				done.Wait();
			}
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		public static void Run(Action action) { Run(() => { action(); return 0; }); }

		public static void Log(string line)
		{
			lock (Logged) Logged.Add(line);
			if (Echo) Console.WriteLine("  > " + line);
		}

		/// <summary>Lets the UI queue, timers and animations run for that long.</summary>
		public static void Wait(double seconds)
		{
			Thread.Sleep(TimeSpan.FromSeconds(seconds));
			Run(() => { });
		}

		/// <summary>Waits until the condition, read on the UI thread, holds; false after the timeout.</summary>
		public static bool WaitUntil(Func<bool> condition, double timeoutSeconds = 10)
		{
			var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
			while (!Run(condition))
			{
				if (DateTime.UtcNow > end) return false;
				Thread.Sleep(20);
			}
			return true;
		}

		internal static void Launch(Type type, Intent intent, Bundle saved)
		{
			var previous = Top;
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			previous?.PerformPause();
			Activities.Add(activity);
			activity.PerformCreate(saved);
			activity.PerformStart();
			activity.PerformResume();
			if (previous == null) return;
			previous.PerformStop();
			if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Destroy(previous);
		}

		internal static void Finish(Activity activity)
		{
			if (!Activities.Contains(activity)) return;
			bool top = activity == Top;
			if (top) activity.PerformPause();
			Activities.Remove(activity);
			if (top && Top != null) { Top.PerformStart(); Top.PerformResume(); }
			if (top) activity.PerformStop();
			Destroy(activity);
		}

		static void Destroy(Activity activity)
		{
			Activities.Remove(activity);
			Dialogs.RemoveAll(d => d.Owner == activity);
			activity.PerformDestroy();
		}

		/// <summary>Another app's screen: it shows what was asked, and back returns.</summary>
		internal static void OpenOutside(Intent intent, int? requestCode, Activity caller)
		{
			Log("outside screen: " + intent.Describe() + (requestCode != null ? " request " + requestCode : ""));
			Outside.Add((intent, requestCode, caller));
			// Only paused, whereas Android also stops an activity that another app's screen
			// covers, and on return it calls onRestart and onStart before onResume, where Back
			// here calls PerformResume alone.
			caller.PerformPause();
		}

		public static void Back()
		{
			Run(() =>
			{
				if (Outside.Count > 0)
				{
					var (_, code, caller) = Outside[Outside.Count - 1];
					Outside.RemoveAt(Outside.Count - 1);
					if (code != null) caller.PerformActivityResult(code.Value, Result.Canceled, null);
					caller.PerformResume();
				}
				else if (Dialogs.Count > 0) Dialogs[Dialogs.Count - 1].Dismiss();
				else Top?.OnBackPressed();
			});
		}

		/// <summary>Turns the device; the activity is made again unless its orientation is fixed.</summary>
		public static void Rotate()
		{
			Run(() =>
			{
				var activity = Top;
				var fixedOrientation = activity?.RequestedOrientation;
				if (fixedOrientation != null && fixedOrientation != ScreenOrientation.Unspecified && fixedOrientation != ScreenOrientation.User
					&& fixedOrientation != ScreenOrientation.Sensor && fixedOrientation != ScreenOrientation.FullSensor)
				{
					Log("rotation: the activity keeps its orientation (" + fixedOrientation + ")");
					return;
				}
				Metrics = new DisplayMetrics { WidthPixels = Metrics.HeightPixels, HeightPixels = Metrics.WidthPixels, Xdpi = Metrics.Ydpi, Ydpi = Metrics.Xdpi, Density = Metrics.Density };
				Rotation = Rotation == SurfaceOrientation.Rotation0 ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0;
				Log("rotation: " + Rotation);
				if (activity == null) return;
				var state = new Bundle();
				activity.PerformSaveInstanceState(state);
				activity.PerformPause();
				activity.PerformStop();
				// Only the top activity is made again, whereas Android also recreates the
				// activities below when they come back to the front.
				int index = Activities.IndexOf(activity);
				Destroy(activity);
				var again = (Activity)Activator.CreateInstance(activity.GetType());
				again.Intent = activity.Intent;
				Activities.Insert(index, again);
				// Only the activity's own saved state is passed on and its fragments are not kept,
				// whereas Android recreates the fragments the activity had.
				again.PerformCreate(state);
				again.PerformStart();
				again.PerformResume();
			});
		}

		/// <summary>Stops the app as Android does when it goes away: OnPause, then OnStop.</summary>
		public static void Quit()
		{
			Run(() =>
			{
				var activity = Top;
				if (activity == null) return;
				activity.PerformPause();
				activity.PerformStop();
			});
		}

		/// <summary>Leaves the app for the home screen and comes back to it: OnPause, OnStop, then OnStart, OnResume.</summary>
		public static void Home()
		{
			Quit();
			// Android calls onRestart before onStart here, and Activity has no such hook in this
			// stub.
			Run(() => { Top?.PerformStart(); Top?.PerformResume(); });
		}

		/// <summary>The views a tap reaches, in the order Screen numbers them.</summary>
		static List<View> Tappable()
		{
			var list = new List<View>();
			if (Outside.Count > 0) return list;
			if (Dialogs.Count > 0) { Collect(Dialogs[Dialogs.Count - 1].Content, list); return list; }
			var activity = Top;
			if (activity == null) return list;
			Collect(activity.ActionBar.CustomView, list);
			Collect(activity.Content, list);
			return list;
		}

		static void Collect(View view, List<View> list)
		{
			if (view == null || view.Visibility != ViewStates.Visible) return;
			if (view.IsTappable) list.Add(view);
			if (view is ViewGroup group && !(view is AdapterView)) foreach (var child in group.Children) Collect(child, list);
			if (view is AdapterView adapterView) list.AddRange(adapterView.Children.Where(c => c.Visibility == ViewStates.Visible));
		}

		/// <summary>A person's tap on the numbered view; a disabled view does nothing.</summary>
		public static void Tap(int number)
		{
			Run(() =>
			{
				var list = Tappable();
				if (number < 1 || number > list.Count) { Log("tap: no view numbered " + number); return; }
				Tap(list[number - 1]);
			});
		}

		public static void Tap(View view)
		{
			Run(() =>
			{
				if (!view.Enabled) { Log("tap: " + view.Describe() + " is disabled"); return; }
				if (view.Parent is AdapterView adapterView) adapterView.ItemTapped(view);
				else view.Tapped();
			});
		}

		/// <summary>Finds a visible view by id on what is shown on top.</summary>
		public static T Find<T>(int id) where T : View
		{
			return Run(() =>
			{
				if (Dialogs.Count > 0) return Dialogs[Dialogs.Count - 1].FindViewById<T>(id);
				return Top?.ActionBar.CustomView?.FindViewById<T>(id) ?? Top?.FindViewById<T>(id);
			});
		}

		public static string Screen()
		{
			return Run(() =>
			{
				tappable = Tappable();
				var text = new StringBuilder();
				var activity = Top;
				if (activity == null) return "(the app is not running)\n";
				text.AppendLine("== " + activity.GetType().Name + (Metrics.WidthPixels > Metrics.HeightPixels ? " (landscape)" : ""));
				if (activity.ActionBar.CustomView != null) { text.AppendLine("-- action bar"); Print(activity.ActionBar.CustomView, text, 1); }
				text.AppendLine("-- content");
				Print(activity.Content, text, 1);
				foreach (var dialog in Dialogs) { text.AppendLine("-- dialog"); Print(dialog.Content, text, 1); }
				foreach (var (intent, code, _) in Outside) text.AppendLine("-- outside screen: " + intent.Describe() + (code != null ? " (request " + code + ")" : "") + "; back returns");
				return text.ToString();
			});
		}

		static string Number(View view)
		{
			int index = tappable.IndexOf(view);
			return index < 0 ? "" : "[" + (index + 1) + "] ";
		}

		static void Print(View view, StringBuilder text, int depth)
		{
			if (view == null || view.Visibility != ViewStates.Visible) return;
			if (view is ViewGroup group && group.Children.Count > 0 && group.Children.All(c => c is ImageView && !(c is ViewGroup)) && (view as LinearLayout)?.Orientation != Orientation.Vertical)
			{
				var cells = group.Children.Where(c => c.Visibility == ViewStates.Visible).Select(c => (Number(c).TrimEnd(), ((ImageView)c).ImageName ?? c.BackgroundName, c.Enabled)).ToList();
				if (cells.Any(c => c.Item1 != "" || c.Item2 != null))
					text.Append(' ', depth * 2).AppendLine(string.Join(" ", cells.Select(c => c.Item1 + (c.Item2 ?? "-") + (c.Enabled ? "" : "(disabled)"))));
				return;
			}
			string line = view.Describe();
			bool shown = tappable.Contains(view) || view.Id != View.NoId || view is TextView || view is ProgressBar || (view as ImageView)?.ImageName != null || (!(view is ViewGroup) && view.BackgroundName != null);
			if (shown) text.Append(' ', depth * 2).Append(Number(view)).AppendLine(line);
			if (view is ViewGroup viewGroup) foreach (var child in viewGroup.Children) Print(child, text, shown ? depth + 1 : depth);
		}
	}
}
