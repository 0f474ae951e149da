// The phone's part: starts the app's MainLauncher activity through the Android stand-in, runs the user's
// commands, waits until the app is idle and reads the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
	public sealed class Phone
	{
		public Activity Activity { get; private set; }

		/// <summary>Finds the app's launcher activity, then runs OnCreate, OnStart and OnResume.</summary>
		public static Phone Start(string dataFolder)
		{
			Application.DataFolder = Path.GetFullPath(dataFolder);
			Type launcher = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
				.Select(file => AssemblyName.GetAssemblyName(file))
				.Select(Assembly.Load)
				.Where(assembly => assembly.GetReferencedAssemblies().Any(r => r.Name == "Android"))
				.SelectMany(assembly => assembly.GetTypes())
				.First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Application.Resources = launcher.Assembly.GetType(launcher.Namespace + ".Resource");
			var phone = new Phone();
			phone.Do(() => {
				phone.Activity = (Activity)Activator.CreateInstance(launcher);
				phone.Activity.PerformCreate();
				phone.Activity.PerformStart();
				phone.Activity.PerformResume();
			});
			return phone;
		}

		/// <summary>Runs on the main thread, then waits until the app is idle.</summary>
		public void Do(Action action)
		{
			System.Threading.SynchronizationContext.SetSynchronizationContext(new Looper());
			action();
			Looper.RunUntilIdle();
		}

		T Find<T>(string idName) where T : View
		{
			T view = Activity.FindViewById<T>(LayoutInflater.ResourceId("@id/" + idName));
			return view ?? throw new CommandError("no such view on the screen: " + idName);
		}

		WebView Page { get { return All(Activity.Window.DecorView).OfType<WebView>().FirstOrDefault() ?? throw new CommandError("no web page on the screen"); } }

		static System.Collections.Generic.IEnumerable<View> All(View view)
		{
			return new[] { view }.Concat(view.Children.SelectMany(All));
		}

		static int Number(string arg) { return int.TryParse(arg, out int number) ? number : throw new CommandError("not a number: " + arg); }

		AlertDialog Dialog { get { return Activity.OpenDialog ?? throw new CommandError("no dialog is open"); } }

		/// <summary>Runs one command line and answers what it printed, if anything, before the screen.</summary>
		public string Run(string line)
		{
			string[] words = line.Trim().Split(' ', 2);
			string arg = words.Length > 1 ? words[1] : "";
			string answer = null;
			switch (words[0]) {
			case "screen":
				break;
			case "tap":
				View view = Find<View>(arg);
				Do(() => {
					if (view is RadioButton radio) {
						((RadioGroup)radio.Parent).Check(radio.Id);
					}
					view.PerformClick();
				});
				break;
			case "type":
				string[] parts = arg.Split(' ', 2);
				TextView field = Find<TextView>(parts[0]);
				Do(() => field.Text = parts.Length > 1 ? parts[1] : "");
				break;
			case "row":
				ListView list = All(Activity.Window.DecorView).OfType<ListView>().FirstOrDefault() ?? throw new CommandError("no list on the screen");
				int position = Number(arg);
				if (position < 0 || position >= list.Children.Count()) {
					throw new CommandError("no such row: " + arg);
				}
				Do(() => list.PerformItemClick(position));
				break;
			case "home":
				Do(() => Activity.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "Home")));
				break;
			case "drawer":
				DrawerLayout drawer = All(Activity.Window.DecorView).OfType<DrawerLayout>().First();
				NavigationView navigation = All(drawer).OfType<NavigationView>().First();
				MenuItem item = ((Menu)navigation.Menu).Items.FirstOrDefault(i => i.Visible && i.Title == arg);
				if (!drawer.Open || item == null) {
					throw new CommandError("no such item in an open drawer: " + arg);
				}
				Do(() => navigation.Select(item));
				break;
			case "ok":
				AlertDialog alert = Dialog;
				Do(() => alert.Click(-1));
				break;
			case "item":
				AlertDialog dialog = Dialog;
				int which = dialog.Items == null ? -1 : Number(arg);
				if (which >= (dialog.Items?.Length ?? 0)) {
					throw new CommandError("no such item: " + arg);
				}
				Do(() => dialog.Click(which));
				break;
			case "js":
				WebView page = Page;
				Do(() => answer = page.Evaluate(arg));
				break;
			case "link":
				WebView linked = Page;
				Do(() => linked.FollowLink(arg));
				break;
			case "file":
				WebView form = Page;
				Do(() => form.ChooseFile());
				break;
			case "resume":
				Do(() => {
					Activity.PerformPause();
					Activity.PerformResume();
				});
				break;
			default:
				throw new CommandError("unknown command: " + words[0]);
			}
			return answer;
		}

		/// <summary>The view tree, the web page and the open dialog, as the user sees them.</summary>
		public string Screen()
		{
			var screen = new StringBuilder();
			Write(screen, Activity.Window.DecorView, 0);
			AlertDialog dialog = Activity.OpenDialog;
			if (dialog != null) {
				screen.AppendLine("Dialog \"" + dialog.Title + "\": " + dialog.Message);
				if (dialog.Button != null) {
					screen.AppendLine("  [" + dialog.Button + "]");
				}
				for (int i = 0; dialog.Items != null && i < dialog.Items.Length; i++) {
					screen.AppendLine("  item " + i + ": " + dialog.Items[i]);
				}
			}
			return screen.ToString();
		}

		static void Write(StringBuilder screen, View view, int depth)
		{
			if (view.Visibility == ViewStates.Gone) {
				return;
			}
			var line = new StringBuilder(new string(' ', depth * 2) + view.GetType().Name);
			string id = LayoutInflater.ResourceName("Id", view.Id);
			if (id != null) {
				line.Append(" " + id);
			}
			if (view.Visibility == ViewStates.Invisible) {
				line.Append(" (invisible)");
			}
			if (view is TextView text && text.Text != "") {
				line.Append(" \"" + text.Text + "\"");
			}
			if (view is RadioButton radio) {
				line.Append(radio.Checked ? " (checked)" : "");
			}
			if (view.Description != null) {
				line.Append(" [" + view.Description + "]");
			}
			if (view is DrawerLayout drawer) {
				line.Append(drawer.Open ? " (drawer open)" : " (drawer closed)");
			}
			screen.AppendLine(line.ToString());
			if (view is WebView web) {
				screen.AppendLine(new string(' ', depth * 2 + 2) + "url: " + web.Url);
				screen.AppendLine(new string(' ', depth * 2 + 2) + "page: " + web.PageText);
			} else if (view is ListView list) {
				int row = 0;
				foreach (View cell in view.Children) {
					string texts = string.Join(" | ", All(cell).OfType<TextView>().Select(t => t.Text));
					screen.AppendLine(new string(' ', depth * 2 + 2) + "row " + row++ + (cell.Background?.Name is string color ? " (" + color + ")" : "") + ": " + texts);
				}
			} else if (view is NavigationView navigation) {
				if (((DrawerLayout)navigation.Parent).Open) {
					foreach (MenuItem item in ((Menu)navigation.Menu).Items.Where(i => i.Visible)) {
						screen.AppendLine(new string(' ', depth * 2 + 2) + "item \"" + item.Title + "\"" + (item.Checked ? " (checked)" : ""));
					}
				}
			} else {
				foreach (View child in view.Children) {
					Write(screen, child, depth + 1);
				}
			}
		}
	}
}

namespace Device
{
	/// <summary>A command that does not fit the screen: the user is told, and the app goes on.</summary>
	public sealed class CommandError : Exception
	{
		public CommandError(string message) : base(message) { }
	}
}
