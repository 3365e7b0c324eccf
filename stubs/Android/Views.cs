// Stand-in of the Android host (Android.Views, Android.Widget, Android.Graphics, Android.Util,
// Android.Content.Res, Android.Media), not the real thing: plain view trees with ids, texts,
// drawables by name, clicks, radio groups, a grid fed by an adapter, animations that end on the
// UI queue, and sounds that are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Util
{
	public interface IAttributeSet
	{
		int AttributeCount { get; }
	}

	public class DisplayMetrics
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }
		public float Density { get; set; }
	}
}

namespace Android.Graphics
{
	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }

	public struct Color
	{
		readonly int argb;
		public Color(int argb) { this.argb = argb; }
		public static Color Transparent => new Color(0);

		/// <summary>#RRGGBB or #AARRGGBB.</summary>
		public static Color ParseColor(string text)
		{
			// This stub reads only hex: a 7-character text gets full alpha and any other length is
			// taken as the raw value, while Android's parseColor also accepts colour names such as
			// red and throws for other forms.
			uint value = Convert.ToUInt32(text.TrimStart('#'), 16);
			return new Color((int)(text.Length == 7 ? value | 0xff000000 : value));
		}

		public override string ToString() { return "#" + argb.ToString("x8"); }
	}

	public class Typeface
	{
		public string Name { get; private set; }

		/// <summary>The font file must exist in the app's Assets/.</summary>
		public static Typeface CreateFromAsset(AssetManager mgr, string path)
		{
			if (!System.IO.File.Exists(System.IO.Path.Combine(ResourceFiles.Assets, path))) throw new InvalidOperationException("native typeface cannot be made: " + path);
			return new Typeface { Name = path };
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable
	{
		internal string Name;
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Name = color.ToString(); }
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		internal static readonly Resources Instance = new Resources();
		public DisplayMetrics DisplayMetrics => Device.Metrics;
		public string GetString(int id) { return ResourceFiles.String(id); }
		public Color GetColor(int id) { return ResourceFiles.Color(id); }
		public Drawable GetDrawable(int id) { return new Drawable { Name = Path.GetFileNameWithoutExtension(ResourceFiles.File("Drawable", "drawable", id)) }; }
		public AssetFileDescriptor OpenRawResourceFd(int id) { return new AssetFileDescriptor(ResourceFiles.File("Raw", "raw", id)); }

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	public class AssetManager
	{
		internal static readonly AssetManager Instance = new AssetManager();
	}

	public class AssetFileDescriptor : IDisposable
	{
		internal readonly string File;
		internal AssetFileDescriptor(string file) { using (System.IO.File.OpenRead(file)) { } File = file; }
		/// <summary>
		/// Does nothing in this stub, while on Android Dispose closes the file descriptor.
		/// </summary>
		public void Dispose() { }
	}

	public class TypedArray
	{
		readonly string[] values;
		internal TypedArray(string[] values) { this.values = values; }
		public string GetNonResourceString(int index) { return values[index]; }
		public void Recycle() { }
	}
}

namespace Android.Media
{
	public enum Stream { Music = 3 }

	public class SoundPool
	{
		readonly List<string> sounds = new List<string>();
		/// <summary>
		/// All three arguments are ignored in this stub, so there is no limit on streams as there
		/// is on Android.
		/// </summary>
		public SoundPool(int maxStreams, Stream streamType, int srcQuality) { }

		public int Load(AssetFileDescriptor afd, int priority)
		{
			sounds.Add(Path.GetFileNameWithoutExtension(afd.File));
			return sounds.Count;
		}

		/// <summary>
		/// Nothing is played in this stub: it only logs the sound's file name and returns the sound
		/// id, while Android returns a new stream id, or 0 on failure.
		/// </summary>
		public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
		{
			Device.Log("sound: " + sounds[soundID - 1]);
			return soundID;
		}
	}
}

namespace Android.Views.Animations
{
	public class Animation
	{
		internal Timer Timer;
		internal IAnimationListener Listener;
		public long Duration { get; set; }
		public long StartOffset { get; set; }
		public void SetAnimationListener(IAnimationListener listener) { Listener = listener; }

		public interface IAnimationListener
		{
			void OnAnimationEnd(Animation animation);
			void OnAnimationRepeat(Animation animation);
			void OnAnimationStart(Animation animation);
		}
	}

	public static class AnimationUtils
	{
		/// <summary>Reads the anim XML: its length is the longest offset plus duration in it.</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			var elements = XDocument.Load(ResourceFiles.File("Animation", "anim", id)).Root.DescendantsAndSelf();
			long Read(XElement e, string name) => long.TryParse((string)e.Attribute(ResourceFiles.AndroidNs + name), out var v) ? v : 0;
			// Only timing is read here: the whole effect becomes one Duration with no StartOffset,
			// and no transform is applied to the view.
			return new Animation { Duration = elements.Max(e => Read(e, "startOffset") + Read(e, "duration")) };
		}
	}
}

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	[Flags] public enum GravityFlags { Center = 17 }
	public enum WindowFeatures { NoTitle = 1 }
	public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

	public class Window
	{
		/// <summary>
		/// Does nothing in this stub, while Android sets the window's background.
		/// </summary>
		public void SetBackgroundDrawable(Drawable drawable) { }
		/// <summary>
		/// Always true in this stub, while Android reports whether the feature is supported and
		/// throws once content has been added.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId) { return true; }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	internal class WindowManagerImpl : IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	public class Display
	{
		public SurfaceOrientation Rotation => Device.Rotation;

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			var m = Device.Metrics;
			outMetrics.WidthPixels = m.WidthPixels; outMetrics.HeightPixels = m.HeightPixels;
			outMetrics.Xdpi = m.Xdpi; outMetrics.Ydpi = m.Ydpi; outMetrics.Density = m.Density;
		}
	}

	public class LayoutInflater
	{
		readonly Context context;
		internal LayoutInflater(Context context) { this.context = context; }
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = ResourceFiles.Inflate(context, resource);
			// Unlike Android, the inflated view is returned even when it is attached; Android's
			// inflate returns root in that case.
			if (attachToRoot) root.AddView(view);
			return view;
		}
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;
		Animation animation;
		public Context Context { get; }
		public int Id { get; set; } = NoId;
		public ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public object Tag { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		internal ViewGroup Parent;
		internal string BackgroundName;
		public Animation Animation => animation;
		public event EventHandler Click;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { }

		public Drawable Background
		{
			get { return BackgroundName == null ? null : new Drawable { Name = BackgroundName }; }
			set { BackgroundName = value?.Name; }
		}

		public void SetBackgroundResource(int resid) { Background = Context.Resources.GetDrawable(resid); }

		/// <summary>Raises Click whatever Enabled says, as Android does.</summary>
		public bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		internal virtual bool IsTappable => Click != null;
		internal virtual void Tapped() { PerformClick(); }

		public T FindViewById<T>(int id) where T : View
		{
			if (Id == id && this is T found) return found;
			if (this is ViewGroup group) foreach (var child in group.Children) if (child.FindViewById<T>(id) is T inChild) return inChild;
			return null;
		}

		/// <summary>Ends after its offset and duration, with the listener called on the UI queue.</summary>
		public void StartAnimation(Animation animation)
		{
			// Only OnAnimationEnd is raised here, after StartOffset plus Duration milliseconds,
			// while Android also calls OnAnimationStart and moves the view's drawing.
			ClearAnimation();
			this.animation = animation;
			animation.Timer = new Timer(_ => Device.Post(() =>
			{
				if (this.animation != animation) return;
				this.animation = null;
				animation.Listener?.OnAnimationEnd(animation);
			}), null, animation.StartOffset + animation.Duration, Timeout.Infinite);
		}

		public void ClearAnimation()
		{
			animation?.Timer?.Dispose();
			animation = null;
		}

		internal virtual string Describe()
		{
			string id = Id == NoId ? "" : " #" + ResourceFiles.Name("Id", Id);
			return GetType().Name + id + (BackgroundName != null ? " bg=" + BackgroundName : "") + (Enabled ? "" : " (disabled)");
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int ChildCount => Children.Count;
		public View GetChildAt(int index) { return Children[index]; }

		public void AddView(View child)
		{
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
			child.Parent = this;
			Children.Add(child);
		}

		public void RemoveView(View view)
		{
			if (view != null && Children.Remove(view)) view.Parent = null;
		}

		public void RemoveAllViews()
		{
			foreach (var child in Children) child.Parent = null;
			Children.Clear();
		}

		public class LayoutParams
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;
			public int Width { get; set; }
			public int Height { get; set; }
			public LayoutParams(int width, int height) { Width = width; Height = height; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
		}
	}
}

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }
	public enum LayoutRules { CenterInParent = 13 }

	public class TextView : View
	{
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public string Text { get; set; } = "";
		public float TextSize { get; set; } = 14f;
		public Typeface Typeface { get; private set; }
		public Color TextColor { get; private set; }
		/// <summary>
		/// The style argument is ignored in this stub, while Android applies bold or italic to the
		/// face.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; }
		public void SetTextColor(Color color) { TextColor = color; }
		internal override string Describe() { return base.Describe() + " \"" + Text + "\""; }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class CompoundButton : Button
	{
		bool isChecked;
		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>Checking a button in a radio group unchecks the others.</summary>
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				if (!value) return;
				for (var parent = Parent; parent != null; parent = parent.Parent)
					if (parent is RadioGroup group) { group.Checked(this); break; }
			}
		}

		internal override string Describe() { return base.Describe() + (Checked ? " (checked)" : ""); }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override bool IsTappable => true;
		internal override void Tapped() { Checked = true; PerformClick(); }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal string ImageName;
		public void SetImageResource(int resId) { ImageName = Context.Resources.GetDrawable(resId).Name; }
		public void SetImageDrawable(Drawable drawable) { ImageName = drawable?.Name; }
		internal override string Describe() { return base.Describe() + (ImageName != null ? " img=" + ImageName : ""); }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int Progress { get; set; }
		internal override string Describe() { return base.Describe() + " " + Progress + "%"; }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Orientation Orientation { get; set; }
		/// <summary>
		/// Empty in this stub, while Android sets how the children are placed.
		/// </summary>
		public void SetGravity(GravityFlags gravity) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public float Weight { get; set; }
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Empty in this stub, while Android sets how the children are placed.
		/// </summary>
		public void SetGravity(GravityFlags gravity) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			/// <summary>
			/// Empty in this stub, while Android records the rule for layout.
			/// </summary>
			public void AddRule(LayoutRules verb) { }
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public GravityFlags Gravity { get; set; }
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		IEnumerable<RadioButton> Buttons(ViewGroup group) { return group.Children.SelectMany(c => c is RadioButton b ? new[] { b } : c is ViewGroup g ? Buttons(g) : Enumerable.Empty<RadioButton>()); }
		internal void Checked(CompoundButton button) { foreach (var other in Buttons(this)) if (other != button && other.Checked) other.Checked = false; }
		public int CheckedRadioButtonId => Buttons(this).FirstOrDefault(b => b.Checked)?.Id ?? NoId;
		/// <summary>
		/// An id matching no button does nothing here, while on Android Check(-1) clears the
		/// selection.
		/// </summary>
		public void Check(int id) { var button = Buttons(this).FirstOrDefault(b => b.Id == id); if (button != null) button.Checked = true; }
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView(Context context) : base(context) { }
		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal void ItemTapped(View item)
		{
			int position = Children.IndexOf(item);
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, item, position, position));
		}

		public class ItemClickEventArgs : EventArgs
		{
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
		}
	}

	/// <summary>Builds one child per adapter position, and again when the data change.</summary>
	public class GridView : AdapterView
	{
		BaseAdapter adapter;
		public GridView(Context context) : base(context) { }
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public BaseAdapter Adapter
		{
			get { return adapter; }
			set { adapter = value; adapter.Changed += Build; Build(); }
		}

		void Build()
		{
			RemoveAllViews();
			// Every position is built at once with a null convertView, while Android's GridView
			// builds only the visible items and recycles old views.
			for (int i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
		}
	}

	public abstract class BaseAdapter : Java.Lang.Object
	{
		internal event Action Changed;
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public void NotifyDataSetChanged() { Changed?.Invoke(); }
	}
}
