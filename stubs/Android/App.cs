// Stand-in for Android.App: the application context, activities with their lifecycle, fragments and their
// transactions, the camera and gallery activities, and alert dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Application : Context
	{
		internal static string DataFolder;
		internal static Type Resources;

		public static Context Context { get; } = new Application();
	}

	public enum Result { Canceled = 0, Ok = -1 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Window
	{
		public View DecorView { get; internal set; }
	}

	public class Activity : Context
	{
		readonly IMenu optionsMenu = new Menu();
		bool menuShown;

		public Activity()
		{
			Window = new Window();
			Window.DecorView = new DecorView(this);
			FragmentManager = new FragmentManager(this);
			LayoutInflater = new LayoutInflater(this);
		}

		sealed class DecorView : Android.Widget.FrameLayout
		{
			public DecorView(Context context) : base(context) { }
		}

		public Window Window { get; }

		public FragmentManager FragmentManager { get; }

		public LayoutInflater LayoutInflater { get; }

		public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }

		internal AlertDialog OpenDialog { get; set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }

		protected virtual void OnStart() { }

		protected virtual void OnResume() { }

		protected virtual void OnPause() { }

		internal void PerformCreate() { OnCreate(null); }

		internal void PerformStart()
		{
			OnStart();
			FragmentManager.Start();
		}

		internal void PerformResume()
		{
			OnResume();
			// The options menu here is an empty Menu that no OnCreateOptionsMenu fills, and it is
			// prepared only on the first resume; Android first builds the menu through
			// OnCreateOptionsMenu and then prepares it.
			if (!menuShown) {
				menuShown = true;
				InvalidateOptionsMenu();
			}
		}

		internal void PerformPause() { OnPause(); }

		public void SetContentView(int layoutResID) { LayoutInflater.Inflate(layoutResID, (ViewGroup)Window.DecorView, true); }

		public T FindViewById<T>(int id) where T : View { return Window.DecorView.FindViewById<T>(id); }

		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }

		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

		/// <summary>Android prepares the options menu again after this call.</summary>
		public void InvalidateOptionsMenu() { Looper.Post(() => OnPrepareOptionsMenu(optionsMenu)); }

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		internal void DeliverResult(int requestCode, Result resultCode, Intent data) { Looper.Post(() => OnActivityResult(requestCode, resultCode, data)); }

		/// <summary>
		/// The camera writes a blank placeholder JPEG to ExtraOutput; the gallery chooser answers with the first
		/// picture in the device's Pictures folder, or is cancelled when there is none.
		/// </summary>
		public void StartActivityForResult(Intent intent, int requestCode)
		{
			// Any other action gets no answer at all here, whereas Android starts the matching
			// activity or throws ActivityNotFoundException when none matches.
			if (intent.Action == Android.Provider.MediaStore.ActionImageCapture) {
				string path = ((Android.Net.Uri)intent.Extras[Android.Provider.MediaStore.ExtraOutput]).Path;
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, Convert.FromBase64String(BlankJpeg));
				DeliverResult(requestCode, Result.Ok, null);
			} else if (intent.Action == Intent.ActionChooser) {
				string pictures = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).Path;
				string picture = Directory.Exists(pictures) ? Directory.GetFiles(pictures).OrderBy(f => f).FirstOrDefault() : null;
				if (picture == null) {
					DeliverResult(requestCode, Result.Canceled, null);
				} else {
					DeliverResult(requestCode, Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(picture)) });
				}
			}
		}

		const string BlankJpeg = "/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=";

		/// <summary>A permission that the manifest declares is granted; the answer comes through the main queue.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			var results = permissions.Select(p => Declares(p) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied).ToArray();
			Granted.UnionWith(permissions.Where(Declares));
			Looper.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
	}

	public class Fragment : Java.Lang.Object
	{
		public Activity Activity { get; internal set; }

		public FragmentManager FragmentManager { get { return Activity?.FragmentManager; } }

		public View View { get; internal set; }

		internal int ContainerId;
		internal string Tag;

		public virtual void OnAttach(Context context) { }

		public virtual void OnCreate(Bundle savedInstanceState) { }

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }

		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

		public virtual void OnStart() { }
	}

	public class FragmentManager
	{
		readonly Activity activity;
		readonly List<Fragment> added = new List<Fragment>();
		bool started;

		internal FragmentManager(Activity activity) { this.activity = activity; }

		public Fragment FindFragmentByTag(string tag) { return added.FirstOrDefault(f => f.Tag == tag); }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

		internal void Start()
		{
			started = true;
			foreach (Fragment fragment in added.ToList()) {
				fragment.OnStart();
			}
		}

		internal void Remove(int containerId)
		{
			// A removed fragment gets no pause, stop, destroy or detach callback here, and it
			// keeps its Activity, unlike Android, which takes it through those steps.
			foreach (Fragment fragment in added.Where(f => f.ContainerId == containerId).ToList()) {
				added.Remove(fragment);
				(fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View);
				fragment.View = null;
			}
		}

		/// <summary>Runs a fragment up to the activity's state: OnAttach, OnCreate, OnCreateView, OnViewCreated, OnStart.</summary>
		internal void Add(int containerId, Fragment fragment, string tag)
		{
			var container = activity.FindViewById<ViewGroup>(containerId);
			fragment.ContainerId = containerId;
			fragment.Tag = tag;
			fragment.Activity = activity;
			added.Add(fragment);
			fragment.OnAttach(activity);
			fragment.OnCreate(null);
			fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null);
			if (fragment.View != null) {
				container.AddView(fragment.View);
				fragment.OnViewCreated(fragment.View, null);
			}
			if (started) {
				fragment.OnStart();
			}
		}
	}

	public class FragmentTransaction
	{
		readonly FragmentManager manager;
		readonly List<Action> operations = new List<Action>();

		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			operations.Add(() => manager.Add(containerViewId, fragment, tag));
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null)
		{
			operations.Add(() => {
				manager.Remove(containerViewId);
				manager.Add(containerViewId, fragment, tag);
			});
			return this;
		}

		/// <summary>
		/// Runs every queued operation at once and returns 0, unlike Android, which schedules the
		/// commit to run later on the main thread and returns a negative number when the
		/// transaction was not added to the back stack.
		/// </summary>
		public int Commit()
		{
			foreach (Action operation in operations) {
				operation();
			}
			return 0;
		}
	}

	public class AlertDialog : Java.Lang.Object
	{
		internal Activity Owner;
		internal string Title, Message, Button;
		internal string[] Items;
		internal EventHandler<DialogClickEventArgs> OnButton, OnItem;

		public void Show() { Owner.OpenDialog = this; }

		internal void Click(int which)
		{
			Owner.OpenDialog = null;
			(which < 0 ? OnButton : OnItem)?.Invoke(this, new DialogClickEventArgs(which));
		}

		public class Builder : Java.Lang.Object, IDisposable
		{
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context) { dialog.Owner = (Activity)context; }

			public Builder SetTitle(string title) { dialog.Title = title; return this; }

			public Builder SetMessage(string message) { dialog.Message = message; return this; }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Button = text;
				dialog.OnButton = handler;
				return this;
			}

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Items = items;
				dialog.OnItem = handler;
				return this;
			}

			/// <summary>
			/// The flag is ignored, and only Click closes a dialog here; on Android it decides
			/// whether back or an outside touch may dismiss the dialog.
			/// </summary>
			public Builder SetCancelable(bool cancelable) { return this; }

			public AlertDialog Create() { return dialog; }

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}

			public void Dispose() { }
		}
	}
}
