// Stand-in for Android.Content, Android.Content.PM and Android.Provider: the context with its data folder,
// package info read from the app's AndroidManifest.xml, intents and runtime permissions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
	}

	public class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		internal static readonly HashSet<string> Granted = new HashSet<string>();

		static readonly Lazy<XElement> manifest = new Lazy<XElement>(() => XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")));

		static XElement Manifest { get { return manifest.Value; } }

		internal static bool Declares(string permission)
		{
			return Manifest.Elements("uses-permission").Any(p => (string)p.Attribute(android + "name") == permission);
		}

		public Java.IO.File FilesDir { get { return new Java.IO.File(Path.Combine(Android.App.Application.DataFolder, "files")); } }

		public string PackageName { get { return (string)Manifest.Attribute("package"); } }

		public PM.PackageManager PackageManager { get { return new PM.PackageManager((string)Manifest.Attribute(android + "versionName")); } }

		public Context ApplicationContext { get { return Android.App.Application.Context; } }

		public ContentResolver ContentResolver { get { return new ContentResolver(); } }

		public Java.Lang.Object GetSystemService(string name)
		{
			switch (name) {
			case ConnectivityService:
				return new Android.Net.ConnectivityManager();
			case InputMethodService:
				return new Android.Views.InputMethods.InputMethodManager();
			default:
				return null;
			}
		}
	}

	/// <summary>No content provider answers here, so a query gives no cursor.</summary>
	public class ContentResolver
	{
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) { return null; }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		internal readonly Dictionary<string, Java.Lang.Object> Extras = new Dictionary<string, Java.Lang.Object>();

		public Intent() { }

		public Intent(string action) { Action = action; }

		public string Action { get; private set; }

		public string Type { get; private set; }

		public Android.Net.Uri Data { get; set; }

		public Intent SetAction(string action) { Action = action; return this; }

		public Intent SetType(string type) { Type = type; return this; }

		public Intent PutExtra(string name, Java.Lang.Object value) { Extras[name] = value; return this; }

		/// <summary>
		/// The title is dropped here, while Android keeps it as the chooser's title extra.
		/// </summary>
		public static Intent CreateChooser(Intent target, string title) { return new Intent(ActionChooser).PutExtra("android.intent.extra.INTENT", target); }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }

		public int Which { get; }
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }

	[Flags]
	public enum ConfigChanges { Orientation = 0x80, KeyboardHidden = 0x20 }

	public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }

	public class PackageInfo
	{
		public string VersionName { get; internal set; }
	}

	public class PackageManager
	{
		readonly string versionName;

		internal PackageManager(string versionName) { this.versionName = versionName; }

		/// <summary>
		/// Both arguments are ignored, so any package name gives this app's version, whereas
		/// Android throws NameNotFoundException for a package that is not installed.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags) { return new PackageInfo { VersionName = versionName }; }
	}
}

namespace Android.Database
{
	public interface ICursor
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
		void Close();
	}
}

namespace Android.Provider
{
	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public static class Images
		{
			public static class Media
			{
				/// <summary>There is no gallery provider here to store an image in.</summary>
				public static string InsertImage(Android.Content.ContentResolver cr, Android.Graphics.Bitmap source, string title, string description)
				{
					throw new NotSupportedException("no media provider on this device");
				}
			}
		}
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	public static class Resource
	{
		public static class Id
		{
			public const int Home = 16908332;
		}
	}
}
