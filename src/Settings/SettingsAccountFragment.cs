/*
 * Shows the account settings pane. It loads the license, user name and password fields from the
 * shared AppState singleton and writes each change back to it. The parent SettingsFragment creates
 * this pane and swaps it into its settings pane. OnCreateView inflates the layout, and
 * OnViewCreated then finds the controls and wires their handlers. Pressing the login button ends
 * text input and asks AppState to log in; on success the activity's options menu is rebuilt.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Text;

using SelleDor;

namespace SelleDor.Settings
{
	class SettingsAccountFragment : Fragment {

		SettingsFragment settingsFragment;
		protected AppAndroidUI android_ui;

		Button loginButton;

		EditText licenseEdit;
		EditText userNameEdit;
		EditText passwordEdit;

		public SettingsAccountFragment(SettingsFragment parent, AppAndroidUI ui)
		{ 
			settingsFragment = parent;
			android_ui = ui;

			loginButton = null;
			licenseEdit = null;
			userNameEdit = null;
			passwordEdit = null;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, 
			Android.Views.ViewGroup container,
			Android.OS.Bundle savedInstanceState)
		{

			// attachToRoot is false because the fragment manager adds the returned view to
			// container itself.
			View nView = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.SettingsAccountFragment),
				container, false);

			return nView;
		}

		public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
		{
			loginButton = view.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.settingsLogInBtn));

			licenseEdit = view.FindViewById<EditText>(android_ui.AndroidResourceID(AndroidResourceName.settingsLicense));
			userNameEdit = view.FindViewById<EditText>(android_ui.AndroidResourceID(AndroidResourceName.settingsUserName));
			passwordEdit = view.FindViewById<EditText>(android_ui.AndroidResourceID(AndroidResourceName.settingsPassword));

			AppState state = AppState.Instance;

			if (loginButton != null) 
			{
				loginButton.Click += (sender, e) =>
					{
						onLogin();
					};	
			}

			if (licenseEdit != null) 
			{
				// SetText runs before the TextChanged handler is attached, so filling the field
				// from AppState does not write the same value straight back.
				licenseEdit.SetText(state.UserLicense, TextView.BufferType.Normal);
				licenseEdit.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) => 
				{
					AppState.Instance.UserLicense = e.Text.ToString();
				};
			}

			if (userNameEdit != null) 
			{
				userNameEdit.SetText(state.SubUser, TextView.BufferType.Normal);
				userNameEdit.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) => 
				{
					AppState.Instance.SubUser = e.Text.ToString();
				};
			}

			if (passwordEdit != null) 
			{
				passwordEdit.SetText(state.UserAuthcode, TextView.BufferType.Normal);
				passwordEdit.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) => 
				{
					AppState.Instance.UserAuthcode = e.Text.ToString();
				};
			}

		}

		public void onLogin()
		{
			android_ui.stopTextInput ();
			// loginSuccess is handed to login as the callback for a successful login. Text input
			// is ended first so no edit is left open during the request.
			AppState.Instance.login (loginSuccess, null);
		}

		public void loginSuccess()
		{
			try 
			{
				// Activity is null once the fragment has been detached, which can happen before
				// the callback runs. Any exception is only logged, and the login result is not
				// affected.
				Activity.InvalidateOptionsMenu ();
			}
			catch (Exception) 
			{
				System.Console.WriteLine ("InvalidateOptionsMenu somehow Failed");
			}
		}
	}
}
