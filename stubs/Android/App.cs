// Stand-in of the Android host (Android.App, Android.Content, Android.OS, Android.Preferences,
// Android.Support.V4.App, Android.Runtime, Java.Lang), not the real thing: activities, fragments,
// dialogs, intents, bundles and shared preferences with the plain behaviour the app relies on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Java.Lang
{
	public class Object { }
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		/// <summary>
		/// Does nothing in this stub, whereas in Xamarin.Android it refreshes the resource id
		/// values of referenced libraries.
		/// </summary>
		public static void UpdateIdValues() { }
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
		SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, Locked = 14
	}
}

namespace Android.OS
{
	public class Bundle
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void PutInt(string key, int value) { values[key] = value; }
		public void PutBoolean(string key, bool value) { values[key] = value; }
		/// <summary>
		/// A stored value of another type throws InvalidCastException here and in GetBoolean below,
		/// whereas Android's Bundle logs a warning and gives the default value, or false for
		/// getBoolean.
		/// </summary>
		public int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) ? (int)v : defaultValue; }
		public bool GetBoolean(string key) { return values.TryGetValue(key, out var v) && (bool)v; }
	}
}

namespace Android.Content
{
	public class Context
	{
		public virtual Resources Resources => Resources.Instance;
		public AssetManager Assets => AssetManager.Instance;
		public Context ApplicationContext => Android.App.Application.Context;
		public string GetString(int resId) { return Resources.GetString(resId); }

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs)
		{
			var element = ((XmlAttributeSet)set).Element;
			return new TypedArray(attrs.Select(id => (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == ResourceFiles.Name("Attribute", id))).ToArray());
		}

		public virtual void StartActivity(Intent intent) { StartActivity(intent, null); }

		/// <summary>
		/// The options bundle is ignored. An intent without a component always opens an outside
		/// screen here, where Android resolves it by action and throws ActivityNotFoundException if
		/// nothing handles it. An intent with a component is launched only if Device.Start has not
		/// been called again since.
		/// </summary>
		public virtual void StartActivity(Intent intent, Bundle options)
		{
			int session = Device.Session;
			if (intent.Component == null) Device.Post(() => Device.OpenOutside(intent, null, Device.Top));
			else Device.Post(() => { if (session == Device.Session) Device.Launch(intent.Component, intent, null); });
		}
	}

	public class Intent
	{
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
		public string Action { get; private set; }
		public string Type { get; private set; }
		public System.Type Component { get; }

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(Context packageContext, System.Type type) { Component = type; }

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Extras[ExtraIntent] = target;
			chooser.Extras[ExtraTitle] = title;
			return chooser;
		}

		internal string Describe()
		{
			string extras = string.Join(", ", Extras.Select(e => e.Key + "=" + (e.Value is Intent i ? "(" + i.Describe() + ")" : "\"" + e.Value + "\"")));
			return (Action ?? Component?.Name) + (Type != null ? " type " + Type : "") + (extras.Length > 0 ? " [" + extras + "]" : "");
		}
	}

	public class IntentSender
	{
		public class SendIntentException : Exception { }
	}

	public interface ISharedPreferences
	{
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
		string GetString(string key, string defValue);
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
	}
}

namespace Android.Preferences
{
	/// <summary>Preferences kept in a file in the device's data folder, so they outlive the process.</summary>
	public static class PreferenceManager
	{
		static Preferences preferences;

		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			string file = Path.Combine(Device.DataDir, "shared_prefs.json");
			if (preferences == null || preferences.File != file) preferences = new Preferences(file);
			return preferences;
		}

		class Preferences : ISharedPreferences
		{
			public readonly string File;
			readonly Dictionary<string, JsonElement> values;

			public Preferences(string file)
			{
				File = file;
				values = System.IO.File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
			}

			public ISharedPreferencesEditor Edit() { return new Editor(this); }
			public bool GetBoolean(string key, bool defValue) { lock (values) return values.TryGetValue(key, out var v) ? v.GetBoolean() : defValue; }
			public int GetInt(string key, int defValue) { lock (values) return values.TryGetValue(key, out var v) ? v.GetInt32() : defValue; }
			public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out var v) ? v.GetString() : defValue; }

			class Editor : ISharedPreferencesEditor
			{
				readonly Preferences owner;
				readonly List<(string key, object value, bool remove)> changes = new List<(string, object, bool)>();
				public Editor(Preferences owner) { this.owner = owner; }
				public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes.Add((key, value, false)); return this; }
				public ISharedPreferencesEditor PutInt(string key, int value) { changes.Add((key, value, false)); return this; }
				public ISharedPreferencesEditor PutString(string key, string value) { changes.Add((key, value, false)); return this; }
				public ISharedPreferencesEditor Remove(string key) { changes.Add((key, null, true)); return this; }

				/// <summary>Removals first, then the values, as Android applies an editor.</summary>
				public bool Commit()
				{
					lock (owner.values)
					{
						foreach (var (key, _, _) in changes.Where(c => c.remove)) owner.values.Remove(key);
						foreach (var (key, value, _) in changes.Where(c => !c.remove)) owner.values[key] = JsonSerializer.SerializeToElement(value);
						System.IO.File.WriteAllText(owner.File, JsonSerializer.Serialize(owner.values));
					}
					changes.Clear();
					// Always true, because a failed write throws from WriteAllText instead,
					// whereas Android's commit returns false when it cannot write.
					return true;
				}
			}
		}
	}
}

namespace Android.Support.V4.App
{
	public class ActivityOptionsCompat
	{
		public static ActivityOptionsCompat MakeCustomAnimation(Context context, int enterResId, int exitResId)
		{
			AnimationUtils.LoadAnimation(context, enterResId);
			AnimationUtils.LoadAnimation(context, exitResId);
			return new ActivityOptionsCompat();
		}

		/// <summary>
		/// An empty bundle, unlike Android's, whose options carry the two animations, so nothing
		/// here plays them; they are only loaded above.
		/// </summary>
		public Bundle ToBundle() { return new Bundle(); }
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
	}

	public enum Result { Canceled = 0, Ok = -1 }

	public class Application : Context
	{
		public static Context Context { get; } = new Application();
	}

	public class Activity : Context
	{
		internal View Content;
		readonly List<Fragment> resumed = new List<Fragment>();
		public Intent Intent { get; internal set; }
		public FragmentManager FragmentManager { get; }
		public ActionBar ActionBar { get; }
		public IWindowManager WindowManager { get; } = new WindowManagerImpl();
		public LayoutInflater LayoutInflater { get; }
		public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

		public Activity()
		{
			FragmentManager = new FragmentManager(this);
			ActionBar = new ActionBar(this);
			LayoutInflater = new LayoutInflater(this);
			var orientation = GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault()?.ScreenOrientation;
			// Only Portrait and Landscape are taken from the attribute, whereas Android applies
			// any screenOrientation the manifest gives, such as SensorLandscape.
			if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.Landscape) RequestedOrientation = orientation.Value;
		}

		public void SetContentView(int layoutResId) { Content = ResourceFiles.Inflate(this, layoutResId); }
		public T FindViewById<T>(int id) where T : View { return Content?.FindViewById<T>(id); }
		/// <summary>
		/// Always queued, even when called on the UI thread, where Android's runOnUiThread runs the
		/// action at once.
		/// </summary>
		public void RunOnUiThread(Action action) { Device.Post(action); }
		public void Finish() { Device.Post(() => Device.Finish(this)); }

		public void StartActivityForResult(Intent intent, int requestCode) { StartActivityForResult(intent, requestCode, null); }
		/// <summary>
		/// Always an outside screen, even for an intent that names one of the app's own activities,
		/// which Android would start; the options are ignored.
		/// </summary>
		public void StartActivityForResult(Intent intent, int requestCode, Bundle options) { Device.Post(() => Device.OpenOutside(intent, requestCode, this)); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		/// <summary>Back pops the fragment back stack, else finishes the activity.</summary>
		public virtual void OnBackPressed()
		{
			if (FragmentManager.BackStackEntryCount > 0) FragmentManager.PopBackStack();
			else Finish();
		}

		internal void PerformCreate(Bundle state) { OnCreate(state); }
		internal void PerformStart() { OnStart(); }
		internal void PerformResume()
		{
			OnResume();
			foreach (var fragment in FragmentManager.Shown.Where(f => !resumed.Contains(f))) { fragment.OnResume(); resumed.Add(fragment); }
		}
		internal void PerformPause() { foreach (var fragment in resumed) fragment.OnPause(); resumed.Clear(); OnPause(); }
		internal void PerformStop() { foreach (var fragment in FragmentManager.Shown) fragment.OnStop(); OnStop(); }
		internal void PerformDestroy() { OnDestroy(); }
		internal void PerformSaveInstanceState(Bundle state) { OnSaveInstanceState(state); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
		internal void Resumed(Fragment fragment, bool isResumed) { if (isResumed) resumed.Add(fragment); else resumed.Remove(fragment); }
	}

	public enum ActionBarDisplayOptions { UseLogo = 1, ShowHome = 2, HomeAsUp = 4, ShowTitle = 8, ShowCustom = 16 }

	public class ActionBar
	{
		readonly Activity activity;
		internal ActionBar(Activity activity) { this.activity = activity; }
		public View CustomView { get; private set; }
		public ActionBarDisplayOptions DisplayOptions { get; set; }
		public void SetCustomView(int resId) { CustomView = ResourceFiles.Inflate(activity, resId); }
	}

	public class Dialog
	{
		internal View Content;
		internal readonly Activity Owner;
		public Window Window { get; } = new Window();
		public Dialog(Context context) { Owner = context as Activity; }
		public void SetContentView(int layoutResId) { Content = ResourceFiles.Inflate(Owner, layoutResId); }
		public T FindViewById<T>(int id) where T : View { return Content?.FindViewById<T>(id); }
		public void Show() { Device.Run(() => { if (!Device.Dialogs.Contains(this)) Device.Dialogs.Add(this); }); }
		public void Dismiss() { Device.Run(() => Device.Dialogs.Remove(this)); }
	}

	public class Fragment
	{
		public Activity Activity { get; internal set; }
		public View View { get; internal set; }
		public Bundle Arguments { get; set; }
		public Resources Resources => Activity.Resources;
		internal bool Created;

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
	}

	public class FragmentManager
	{
		readonly Activity activity;
		readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();
		readonly Stack<(int container, Fragment old, Fragment added)> backStack = new Stack<(int, Fragment, Fragment)>();
		internal FragmentManager(Activity activity) { this.activity = activity; }
		internal IEnumerable<Fragment> Shown => shown.Values;
		public int BackStackEntryCount => backStack.Count;

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
		public T FindFragmentById<T>(int id) where T : Fragment { return Device.Run(() => shown.TryGetValue(id, out var f) ? f as T : null); }
		public void PopBackStack() { Device.Post(Pop); }

		/// <summary>The old fragment is paused, stopped and loses its view (and is destroyed unless kept on the back stack), then the new one is made and shown.</summary>
		internal void Replace(int containerId, Fragment fragment, bool keep)
		{
			shown.TryGetValue(containerId, out var old);
			if (old != null) Remove(containerId, old, !keep);
			// Pushes one entry for each replaced container, so a transaction with two Replace
			// calls and AddToBackStack gives two entries here, where Android gives one entry and a
			// single back pops both.
			if (keep) backStack.Push((containerId, old, fragment));
			Show(containerId, fragment);
		}

		void Pop()
		{
			if (backStack.Count == 0) return;
			var (container, old, added) = backStack.Pop();
			Remove(container, added, true);
			if (old != null) Show(container, old);
		}

		void Remove(int containerId, Fragment fragment, bool destroy)
		{
			fragment.OnPause();
			fragment.OnStop();
			fragment.OnDestroyView();
			activity.Resumed(fragment, false);
			if (destroy) fragment.OnDestroy();
			((ViewGroup)activity.FindViewById<View>(containerId)).RemoveView(fragment.View);
			shown.Remove(containerId);
		}

		void Show(int containerId, Fragment fragment)
		{
			var container = activity.FindViewById<ViewGroup>(containerId);
			fragment.Activity = activity;
			if (!fragment.Created) { fragment.Created = true; fragment.OnCreate(null); }
			fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null);
			if (fragment.View != null) container.AddView(fragment.View);
			shown[containerId] = fragment;
			fragment.OnActivityCreated(null);
			fragment.OnResume();
			activity.Resumed(fragment, true);
		}
	}

	public class FragmentTransaction
	{
		readonly FragmentManager manager;
		readonly List<(int container, Fragment fragment)> replaced = new List<(int, Fragment)>();
		bool addToBackStack;
		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
		{
			// Only loaded; no animation is played when fragments change.
			foreach (int id in new[] { enter, exit, popEnter, popExit }) AnimationUtils.LoadAnimation(Application.Context, id);
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { replaced.Add((containerViewId, fragment)); return this; }
		public FragmentTransaction AddToBackStack(string name) { addToBackStack = true; return this; }

		/// <summary>Carried out on the UI queue, in order.</summary>
		public int Commit()
		{
			Device.Post(() => { foreach (var (container, fragment) in replaced) manager.Replace(container, fragment, addToBackStack); });
			// Always 0, whereas Android returns the back stack entry's id when AddToBackStack was
			// called and a negative number otherwise.
			return 0;
		}
	}
}
