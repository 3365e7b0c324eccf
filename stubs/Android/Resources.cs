// Stand-in of the Android host, not the real thing: resources are found by the name that the
// app's R class (Resource.Designer.cs) gives an id, and read from the app's Resources/ and
// Assets/ folders copied beside its build output. A missing file throws, as on a device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
	internal static class ResourceFiles
	{
		public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static Dictionary<string, Dictionary<int, string>> names;
		static Dictionary<string, string> strings, colors;

		public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string Assets => Path.Combine(AppContext.BaseDirectory, "Assets");

		/// <summary>The R class's kinds (Layout, Id, String, ...) and their ids by reflection.</summary>
		static Dictionary<string, Dictionary<int, string>> Names
		{
			get
			{
				if (names == null)
				{
					var resource = Device.App.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
					names = resource.GetNestedTypes().ToDictionary(kind => kind.Name, kind => kind.GetFields(BindingFlags.Public | BindingFlags.Static)
						.Where(f => f.IsLiteral && f.FieldType == typeof(int)).GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name));
				}
				return names;
			}
		}

		public static string Name(string kind, int id)
		{
			if (Names.TryGetValue(kind, out var ids) && ids.TryGetValue(id, out var name)) return name;
			throw new Android.Content.Res.Resources.NotFoundException("no " + kind + " resource 0x" + id.ToString("x"));
		}

		public static int Id(string kind, string name)
		{
			var pair = Names.TryGetValue(kind, out var ids) ? ids.FirstOrDefault(p => p.Value == name) : default;
			if (pair.Value == null) throw new Android.Content.Res.Resources.NotFoundException("no " + kind + " resource named " + name);
			return pair.Key;
		}

		/// <summary>The file for a resource, e.g. Layout "Main" is Resources/layout/Main.xml.</summary>
		public static string File(string folder, string name)
		{
			string dir = Path.Combine(Root, folder);
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
			if (file == null) throw new Android.Content.Res.Resources.NotFoundException("missing resource file " + folder + "/" + name);
			return file;
		}

		public static string File(string kind, string folder, int id) { return File(folder, Name(kind, id)); }

		static void ReadValues()
		{
			if (strings != null) return;
			strings = new Dictionary<string, string>();
			colors = new Dictionary<string, string>();
			foreach (var file in Directory.GetFiles(Path.Combine(Root, "values"), "*.xml"))
				foreach (var element in XDocument.Load(file).Root.Elements())
					(element.Name.LocalName == "color" ? colors : strings)[(string)element.Attribute("name")] = Unescape(element.Value);
		}

		static string Unescape(string text) { return text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n"); }

		public static string String(int id) { return String(Name("String", id)); }

		public static string String(string name)
		{
			ReadValues();
			if (!strings.TryGetValue(name, out var text)) throw new Android.Content.Res.Resources.NotFoundException("no string " + name);
			return text;
		}

		public static Color Color(int id)
		{
			ReadValues();
			string name = Name("Color", id);
			if (!colors.TryGetValue(name, out var value)) throw new Android.Content.Res.Resources.NotFoundException("no colour " + name);
			return Android.Graphics.Color.ParseColor(value);
		}

		/// <summary>A layout attribute's text: a literal or @string/name.</summary>
		public static string Text(string value)
		{
			return value.StartsWith("@string/") ? String(value.Substring(8)) : value;
		}

		/// <summary>Builds the view tree of a layout, as LayoutInflater does.</summary>
		public static View Inflate(Context context, int layoutId)
		{
			var root = XDocument.Load(File("Layout", "layout", layoutId)).Root;
			return Create(context, root);
		}

		/// <summary>
		/// Only the id, text, visibility, enabled, src, background, orientation and checked
		/// attributes reach the view in this stub, while Android's LayoutInflater also applies
		/// sizes, margins, gravity and every other attribute the view class reads.
		/// </summary>
		static View Create(Context context, XElement element)
		{
			string name = element.Name.LocalName;
			// A name without a dot is looked up only in Android.Widget here (View is handled on
			// its own), while Android's inflater also tries android.view and other framework
			// packages.
			Type type = name == "View" ? typeof(View)
				: name.Contains('.') ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
				: typeof(View).Assembly.GetType("Android.Widget." + name);
			if (type == null || !typeof(View).IsAssignableFrom(type)) throw new InvalidOperationException("Binary XML: error inflating class " + name);
			var attrs = new XmlAttributeSet(element);
			var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			var view = (View)(withAttrs != null ? withAttrs.Invoke(new object[] { context, attrs }) : Activator.CreateInstance(type, context));
			string Attr(string local) => (string)element.Attribute(AndroidNs + local);
			if (Attr("id") is string id && id.StartsWith("@+id/")) view.Id = Id("Id", id.Substring(5));
			if (Attr("text") is string text && view is TextView textView) textView.Text = Text(text);
			if (Attr("visibility") is string visibility) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (Attr("enabled") == "false") view.Enabled = false;
			if (Attr("src") is string src && view is ImageView image) image.SetImageResource(Id("Drawable", src.Substring(src.IndexOf('/') + 1)));
			if (Attr("background") is string background && background.StartsWith("@drawable/")) view.SetBackgroundResource(Id("Drawable", background.Substring(10)));
			if (Attr("orientation") is string orientation && view is LinearLayout linear) linear.Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
			if (view is ViewGroup group) foreach (var child in element.Elements()) group.AddView(Create(context, child));
			if (Attr("checked") == "true" && view is RadioButton radio) radio.Checked = true;
			return view;
		}
	}

	/// <summary>The attributes of one layout element.</summary>
	internal class XmlAttributeSet : IAttributeSet
	{
		public readonly XElement Element;
		public XmlAttributeSet(XElement element) { Element = element; }
		public int AttributeCount => Element.Attributes().Count();
	}
}
