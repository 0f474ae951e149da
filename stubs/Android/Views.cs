// Stand-in for Android.Views, Android.Widget, Android.Text and Android.Graphics: views built from the app's
// layout XML, with clicks, text changes, radio groups, list rows from an adapter, and menus from menu XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public class View : Java.Lang.Object
	{
		public View(Context context) { Context = context; }

		public Context Context { get; }

		public int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public ViewGroup Parent { get; internal set; }

		/// <summary>
		/// Always null here, while Android gives the token of the window the view is attached to.
		/// </summary>
		public Android.OS.IBinder WindowToken { get { return null; } }

		internal Android.Graphics.Color? Background;

		internal string Description;

		public event EventHandler Click;

		internal void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }

		public void SetBackgroundColor(Android.Graphics.Color color) { Background = color; }

		/// <summary>
		/// Does nothing here, and FocusedChild below is always null, since no view ever takes
		/// focus.
		/// </summary>
		public void ClearFocus() { }

		internal virtual IEnumerable<View> Children { get { return Enumerable.Empty<View>(); } }

		public T FindViewById<T>(int id) where T : View
		{
			if (Id == id && this is T found) {
				return found;
			}
			return Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		internal override IEnumerable<View> Children { get { return children; } }

		public View FocusedChild { get { return null; } }

		/// <summary>
		/// A child that already has a parent is taken on silently and stays in its old parent's
		/// list, whereas Android throws IllegalStateException for it.
		/// </summary>
		public void AddView(View child)
		{
			children.Add(child);
			child.Parent = this;
		}

		public void RemoveView(View child)
		{
			children.Remove(child);
			child.Parent = null;
		}
	}

	/// <summary>Builds views from the app's layout XML (Resources/layout), with ids through the app's Resource class.</summary>
	public class LayoutInflater
	{
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<string, Type> viewTypes = typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
		readonly Context context;

		internal LayoutInflater(Context context) { this.context = context; }

		internal static string ResourceName(string kind, int id)
		{
			var field = Android.App.Application.Resources?.GetNestedType(kind)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id);
			return field?.Name;
		}

		internal static int ResourceId(string reference)
		{
			string[] parts = reference.TrimStart('@', '+').Split('/');
			string kind = char.ToUpper(parts[0][0]) + parts[0].Substring(1);
			// A name that the app does not have answers View.NO_ID (-1), which no view holds.
			return (int?)Android.App.Application.Resources.GetNestedType(kind).GetField(parts[1])?.GetValue(null) ?? -1;
		}

		internal static XElement Load(string folder, string kind, int id)
		{
			string name = ResourceName(kind, id);
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", folder, name + ".xml");
			if (name == null || !File.Exists(path)) {
				throw new InvalidOperationException(string.Format("Resources$NotFoundException: Resource ID #0x{0:x}", id));
			}
			return XElement.Load(path);
		}

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			View view = Build(Load("layout", "Layout", resource));
			if (attachToRoot && root != null) {
				root.AddView(view);
				return root;
			}
			return view;
		}

		View Build(XElement element)
		{
			var view = (View)Activator.CreateInstance(viewTypes[element.Name.LocalName.Split('.').Last()], context);
			string id = (string)element.Attribute(android + "id");
			if (id != null) {
				view.Id = ResourceId(id);
			}
			// Only "gone" is read here, so a view marked "invisible" comes out Visible, while
			// Android honors both values.
			view.Visibility = (string)element.Attribute(android + "visibility") == "gone" ? ViewStates.Gone : ViewStates.Visible;
			view.Description = (string)element.Attribute(android + "contentDescription");
			if (view is Android.Widget.TextView text) {
				text.Text = (string)element.Attribute(android + "text") ?? "";
			}
			if (view is Android.Support.Design.Widget.NavigationView navigation) {
				navigation.Menu = new Menu(Load("menu", "Menu", ResourceId(element.Attributes().First(a => a.Name.LocalName == "menu").Value)));
			}
			foreach (XElement child in element.Elements()) {
				((ViewGroup)view).AddView(Build(child));
			}
			return view;
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		Java.Lang.ICharSequence TitleCondensedFormatted { get; }
		IMenuItem SetChecked(bool check);
		IMenuItem SetVisible(bool visible);
	}

	public interface IMenu
	{
		IMenuItem GetItem(int index);
	}

	public class MenuItem : Java.Lang.Object, IMenuItem
	{
		internal MenuItem(int id, string title, Menu singleChoice = null)
		{
			ItemId = id;
			Title = title;
			this.singleChoice = singleChoice;
		}

		readonly Menu singleChoice;
		internal readonly string Title;
		internal bool Checked, Visible = true;

		public int ItemId { get; }

		public Java.Lang.ICharSequence TitleFormatted { get { return new Java.Lang.String(Title); } }

		public Java.Lang.ICharSequence TitleCondensedFormatted { get { return TitleFormatted; } }

		/// <summary>In a group whose checkableBehavior is single, checking an item unchecks the others.</summary>
		public IMenuItem SetChecked(bool check)
		{
			foreach (MenuItem item in singleChoice?.Items ?? new List<MenuItem>()) {
				item.Checked = false;
			}
			Checked = check;
			return this;
		}

		public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
	}

	public class Menu : Java.Lang.Object, IMenu
	{
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		internal Menu() { }

		internal Menu(XElement menu)
		{
			foreach (XElement item in menu.Descendants("item")) {
				bool single = (string)item.Parent.Attribute(android + "checkableBehavior") == "single";
				Items.Add(new MenuItem(LayoutInflater.ResourceId((string)item.Attribute(android + "id")), (string)item.Attribute(android + "title"), single ? this : null));
			}
		}

		public IMenuItem GetItem(int index) { return Items[index]; }
	}
}

namespace Android.Views.InputMethods
{
	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// There is no soft keyboard here, so nothing is ever hidden and the answer is always
		/// false.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, int flags) { return false; }
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text) { Text = text; }

		public string Text { get; }
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		internal readonly string Name;

		Color(string name) { Name = name; }

		public static Color White { get { return new Color("White"); } }

		public static Color LightPink { get { return new Color("LightPink"); } }
	}

	public class Bitmap : Java.Lang.Object
	{
		/// <summary>There are no pixels here to scale.</summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) { return new Bitmap(); }
	}
}
