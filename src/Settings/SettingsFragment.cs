/*
 * Hosts the settings screen. It shows the app's version and two buttons that swap an account pane
 * or a server pane into a shared container. Child panes are made on first use and reused while the
 * view lives. They are dropped whenever the view is recreated, such as after rotation.
 * OnViewCreated opens the account pane by default, so it is the first pane shown each time the
 * view is built.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SelleDor;
using SelleDor.UI;

using SelleDor.Documents;


namespace SelleDor.Settings
{
	class SettingsFragment : WorkingViewFragment {

		SettingsAccountFragment accountFragment;
		SettingsServerFragment serverFragment;

		public SettingsFragment()
		{
			accountFragment = null;
			serverFragment = null;
		}

		public override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, 
			Android.Views.ViewGroup container,
			Android.OS.Bundle savedInstanceState)
		{

			View nView = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.SettingsFragment),
				container, false);

			TextView versionText = nView.FindViewById<TextView>(android_ui.AndroidResourceID(AndroidResourceName.versionText));
			if (versionText != null) 
			{
				Context base_context = Activity.ApplicationContext;
				// Flag 0 asks the package manager for basic package info only. VersionName is the
				// version name of the installed package.
				string version = base_context.PackageManager.GetPackageInfo(base_context.PackageName, 0).VersionName;
				versionText.SetText(string.Format("Version: {0}", version), TextView.BufferType.Normal);
			}

			// set these to null here because they would store 
			// the old values from before rotation
			accountFragment = null;
			serverFragment = null;

			return nView;
		}

		public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			Button accountButton = view.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.settingsAccountBtn));

			if (accountButton != null) 
			{
				accountButton.Click += (sender, e) =>
				{
					onAccount();	
				};
			}

			Button serverButton = view.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.settingsServerBtn));

			if (serverButton != null) 
			{
				serverButton.Click += (sender, e) =>
				{
					onServer();	
				};
			}

			// This runs after both handlers are wired, so the account pane fills the settings pane
			// each time the view is created.
			onAccount();
		}

		public void onAccount()
		{
			android_ui.stopTextInput ();

			// The same child instance is reused across button presses; a new one is made only
			// after OnCreateView has cleared the field.
			if (accountFragment == null) 
			{
				accountFragment = new SettingsAccountFragment (this, android_ui);
			}

			FragmentTransaction ft = base.FragmentManager.BeginTransaction ();
			// Replace removes whatever pane is in settingsPane, so only one child shows at a time.
			// Commit schedules the change rather than running it at once.
			ft.Replace (android_ui.AndroidResourceID(AndroidResourceName.settingsPane), accountFragment);
			ft.Commit ();
		}

		public void onServer()
		{
			android_ui.stopTextInput ();

			if (serverFragment == null) 
			{
				serverFragment =
					new SettingsServerFragment (this, android_ui);				
			}

			FragmentTransaction ft = base.FragmentManager.BeginTransaction ();
			ft.Replace (android_ui.AndroidResourceID(AndroidResourceName.settingsPane), serverFragment);
			ft.Commit ();
		}
	}
}
