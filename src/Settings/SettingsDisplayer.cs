/*
 * Builds the settings screen for an Android UI. When given an AppAndroidUI, it creates a
 * SettingsFragment, hands it that UI and publishes it as the displayer's view fragment. With any
 * other AppUI no fragment is made, so GiveSettingsFragment logs that and returns null.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

using SelleDor;
using SelleDor.UI;

using SelleDor.Documents;

namespace SelleDor.Settings
{
	class SettingsDisplayer : WorkingViewDisplayer
	{
		protected SettingsFragment settingsFragment;

		public SettingsDisplayer(AppUI ui) 
		{
			if (ui is AppAndroidUI) 
			{
				AppAndroidUI android_ui = (AppAndroidUI)ui;
				settingsFragment = new SettingsFragment ();
				settingsFragment.AndroidUI = android_ui;
				view_fragment = settingsFragment;
			}
		}

		public SettingsFragment GiveSettingsFragment()
		{
			if (settingsFragment == null) 
			{
				System.Console.WriteLine ("GiveSettingsFragment settingsFragment is null");
			} 
			else 
			{
				System.Console.WriteLine ("GiveSettingsFragment settingsFragment is not null");
			}

			return settingsFragment;

		}
	}
}
