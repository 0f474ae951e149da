// Stand-in for the Android Support libraries (v4, v7 AppCompat), and for the namespaces that the app names in
// using lines without calling anything in them.
using Android.Content;

namespace Android.Support.V7.App
{
	public class ActionBar
	{
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }

		public void SetDisplayShowTitleEnabled(bool showTitle) { }

		public void SetHomeButtonEnabled(bool enabled) { }

		public void SetHomeAsUpIndicator(int resId) { }
	}

	public class AppCompatActivity : Android.App.Activity
	{
		public ActionBar SupportActionBar { get; private set; }

		/// <summary>
		/// The toolbar is ignored, and a new ActionBar whose setters do nothing takes its place.
		/// </summary>
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { SupportActionBar = new ActionBar(); }
	}

	public class AlertDialog : Android.App.AlertDialog
	{
		public new class Builder : Android.App.AlertDialog.Builder
		{
			public Builder(Context context) : base(context) { }
		}
	}
}

namespace Android.Support.V4.App
{
	public static class ActivityCompat
	{
		public interface IOnRequestPermissionsResultCallback
		{
			void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults);
		}
	}

	public class Fragment : Java.Lang.Object { }
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		/// <summary>Runtime permissions are not granted until requested.</summary>
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
		{
			return Context.Granted.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
		}
	}
}

namespace Android.Content.Res { public class Resources { } }

namespace Android.Telephony { public class TelephonyManager { } }

namespace Android.Util { public static class Log { } }

namespace Android.Graphics.Drawables { public class Drawable { } }

namespace Android.Support.V4.Text { public static class TextUtilsCompat { } }
