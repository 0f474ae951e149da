// Stand-in for Android.Widget and the Support library's widgets (Toolbar, DrawerLayout, NavigationView).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
	}

	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context) { }

		public enum BufferType { Normal }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		public string Text
		{
			get { return text; }
			set {
				text = value ?? "";
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text));
			}
		}

		public void SetText(string text, BufferType type) { Text = text; }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public class ImageButton : View
	{
		public ImageButton(Context context) : base(context) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
	}

	public class RadioButton : Button
	{
		public RadioButton(Context context) : base(context) { }

		/// <summary>
		/// Setting this does not uncheck the group's other buttons as Android's RadioGroup does;
		/// here Check sets every button's state.
		/// </summary>
		public bool Checked { get; set; }
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { }

		IEnumerable<RadioButton> Buttons { get { return Children.OfType<RadioButton>(); } }

		public int CheckedRadioButtonId { get { return Buttons.FirstOrDefault(b => b.Checked)?.Id ?? -1; } }

		public void Check(int id)
		{
			foreach (RadioButton button in Buttons) {
				button.Checked = button.Id == id;
			}
		}
	}

	public abstract class BaseAdapter : Java.Lang.Object
	{
		internal event Action Changed;

		public abstract int Count { get; }

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public void NotifyDataSetChanged() { Changed?.Invoke(); }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView(Context context) : base(context) { }

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }

			public int Position { get; }
		}
	}

	/// <summary>Builds a row for each of its adapter's entries, handing back the old row to be reused.</summary>
	public class ListView : AdapterView
	{
		BaseAdapter adapter;
		List<View> rows = new List<View>();

		public ListView(Context context) : base(context) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal override IEnumerable<View> Children { get { return rows; } }

		public BaseAdapter Adapter
		{
			get { return adapter; }
			// A null adapter throws here, where Android accepts one, and every row is built at
			// once rather than only the visible ones.
			set {
				adapter = value;
				adapter.Changed += BuildRows;
				BuildRows();
			}
		}

		void BuildRows()
		{
			rows = Enumerable.Range(0, adapter.Count).Select(i => adapter.GetView(i, i < rows.Count ? rows[i] : null, this)).ToList();
		}

		internal void PerformItemClick(int position) { ItemClick?.Invoke(this, new ItemClickEventArgs(position)); }
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : Android.Widget.FrameLayout
	{
		public Toolbar(Context context) : base(context) { }
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		public DrawerLayout(Context context) : base(context) { }

		internal bool Open;

		/// <summary>
		/// The gravity is ignored and one flag stands for the whole layout, where Android opens the
		/// drawer at that edge.
		/// </summary>
		public void OpenDrawer(int gravity) { Open = true; }

		public void CloseDrawers() { Open = false; }
	}
}

namespace Android.Support.V4.View
{
	public static class GravityCompat
	{
		public const int Start = 8388611;
	}
}

namespace Android.Support.Design.Widget
{
	public class NavigationView : Android.Widget.FrameLayout
	{
		public NavigationView(Context context) : base(context) { }

		public IMenu Menu { get; internal set; }

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

		internal void Select(IMenuItem item) { NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item)); }

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(IMenuItem item) { MenuItem = item; }

			public IMenuItem MenuItem { get; }
		}
	}
}
