/*
 * Lets the user choose which server the app talks to by mapping radio buttons in a RadioGroup to
 * server names stored in AppState.serverName. On view creation the group is checked to match the
 * stored name. Each button's click runs onServerNameChanged, which reads the group's checked id,
 * stores the matching name and asks FormCustodian to refresh forms. A user with one particular
 * license value is held to the two fcs buttons. The two methods hold inverse mappings between ids
 * and names, so they must change together.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SelleDor;

namespace SelleDor.Settings
{
	class SettingsServerFragment : Fragment {

		SettingsFragment settingsFragment;

		protected AppAndroidUI android_ui;

		/// <summary>
		/// The group, not the individual buttons, is where onServerNameChanged reads the selection
		/// from.
		/// </summary>
		RadioGroup serverGroup;

		RadioButton productionServerButton;
		RadioButton betaServerButton;
		RadioButton alphaServerButton;
		RadioButton fcsServerButton;
		RadioButton fcsBetaServerButton;
		RadioButton localServerButton;

		public SettingsServerFragment(SettingsFragment parent, AppAndroidUI ui)
		{
			settingsFragment = parent;
			android_ui = ui;

			serverGroup = null;

			productionServerButton = null;
			betaServerButton = null;
			fcsServerButton = null;
			fcsBetaServerButton = null;
			localServerButton = null;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, 
			Android.Views.ViewGroup container,
			Android.OS.Bundle savedInstanceState)
		{

			View nView = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.SettingsServerFragment),
				container, false);

			return nView;
		}

		public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
		{
			AppState state = AppState.Instance;
			System.Console.WriteLine ("OnViewCreated. serverName: " + state.serverName);

			serverGroup = view.FindViewById<RadioGroup>(android_ui.AndroidResourceID(AndroidResourceName.selectServerGroup));
			productionServerButton = view.FindViewById<RadioButton> (android_ui.AndroidResourceID(AndroidResourceName.productionServerRadio));
			betaServerButton       = view.FindViewById<RadioButton> (android_ui.AndroidResourceID(AndroidResourceName.betaServerRadio));
			alphaServerButton      = view.FindViewById<RadioButton> (android_ui.AndroidResourceID(AndroidResourceName.alphaServerRadio));
			fcsServerButton        = view.FindViewById<RadioButton> (android_ui.AndroidResourceID(AndroidResourceName.fcsServerRadio));
			fcsBetaServerButton    = view.FindViewById<RadioButton> (android_ui.AndroidResourceID(AndroidResourceName.fcsBetaServerRadio));
			localServerButton      = view.FindViewById<RadioButton> (android_ui.AndroidResourceID(AndroidResourceName.localServerRadio));

			// checkCurrentServer uses serverGroup without a null check, so it is only called when
			// the group was found.
			if (serverGroup != null) 
			{
				checkCurrentServer ();
			}

			// Click, not a checked-change event, drives the update. The programmatic Check calls
			// in checkCurrentServer therefore do not trigger onServerNameChanged.
			if (productionServerButton != null) 
			{
				productionServerButton.Click += (object sender, EventArgs e) => 
				{
					onServerNameChanged ();
				};
			}
			if (betaServerButton != null) 
			{
				betaServerButton.Click += (object sender, EventArgs e) => 
				{
					onServerNameChanged ();
				};
			}
			if (alphaServerButton != null) 
			{
				alphaServerButton.Click += (object sender, EventArgs e) => 
				{
					onServerNameChanged ();
				};
			}
			if (fcsServerButton != null) 
			{
				fcsServerButton.Click += (object sender, EventArgs e) => 
				{
					onServerNameChanged ();
				};
			}
			if (fcsBetaServerButton != null) 
			{
				fcsBetaServerButton.Click += (object sender, EventArgs e) => 
				{
					onServerNameChanged ();
				};
			}
			if (localServerButton != null) 
			{
				localServerButton.Click += (object sender, EventArgs e) => 
				{
					onServerNameChanged ();
				};
			}

		}

		public void onServerNameChanged()
		{
			AppState state = AppState.Instance;
			if (serverGroup != null) 
			{
				// CheckedRadioButtonId is -1 when no button is checked; that falls through to the
				// final else and selects "production".
				int checkedId = serverGroup.CheckedRadioButtonId;

				System.Console.WriteLine ("serverGroup.CheckedRadioButtonId: " + serverGroup.CheckedRadioButtonId);
				
				// For this license value, any id other than the two fcs buttons is rejected. The
				// stored serverName is left as it was and the group is re-checked to match it.
				// Example: such a user tapping beta keeps the previous server and sees beta
				// unchecked again.
				if (state.UserLicense == "LICENSE_CODE_PLACEHOLDER" && checkedId != android_ui.AndroidResourceID(AndroidResourceName.fcsServerRadio)
					&& checkedId != android_ui.AndroidResourceID(AndroidResourceName.fcsBetaServerRadio))
				{
					AppUI.Instance.showSimpleAlert ("Server", 
						"FCS users must select FCS or FCS Beta servers.", null);

					checkCurrentServer ();
				}
				else 
				{
					System.Console.WriteLine ("onServerNAmeChanged did not force select FCS");

					if (checkedId == android_ui.AndroidResourceID(AndroidResourceName.productionServerRadio)) 
					{
						state.serverName = "production";
					}
					else if (checkedId == android_ui.AndroidResourceID(AndroidResourceName.betaServerRadio)) 
					{
						state.serverName = "beta";
					}
					else if (checkedId == android_ui.AndroidResourceID(AndroidResourceName.alphaServerRadio)) 
					{
						state.serverName = "alpha";
					}
					else if (checkedId == android_ui.AndroidResourceID(AndroidResourceName.fcsServerRadio)) 
					{
						state.serverName = "drarira";
					}
					else if (checkedId == android_ui.AndroidResourceID(AndroidResourceName.fcsBetaServerRadio)) 
					{
						state.serverName = "fcsbeta";
					}
					else if (checkedId == android_ui.AndroidResourceID(AndroidResourceName.localServerRadio)) 
					{
						state.serverName = "local";
					}
					else 
					{
						// Unknown ids fall back to production, matching the default case in
						// checkCurrentServer.
						state.serverName = "production";
					}

				}

				// This runs on both branches, including a rejected choice, so forms are refreshed
				// after every button click.
				FormCustodian.Instance.refreshForms();
			}
		}

		public void checkCurrentServer()
		{	
			AppState state = AppState.Instance;
			System.Console.WriteLine("state.server:" + state.serverName);
			// Maps a stored name back to its button. An unknown or null name checks production but
			// leaves serverName itself unchanged.
			switch (state.serverName) 
			{
			case "production":
				serverGroup.Check (android_ui.AndroidResourceID(AndroidResourceName.productionServerRadio));
				break;
			case "beta":
				serverGroup.Check (android_ui.AndroidResourceID(AndroidResourceName.betaServerRadio));
				break;
			case "alpha":
				serverGroup.Check (android_ui.AndroidResourceID(AndroidResourceName.alphaServerRadio));
				break;
			case "drarira":
				System.Console.WriteLine ("checkCurrentServer forced fcs");
				serverGroup.Check(android_ui.AndroidResourceID(AndroidResourceName.fcsServerRadio));
				break;
			case "fcsbeta":
				serverGroup.Check(android_ui.AndroidResourceID(AndroidResourceName.fcsBetaServerRadio));
				break;
			case "local":
				serverGroup.Check(android_ui.AndroidResourceID(AndroidResourceName.localServerRadio));
				break;
			default:
				serverGroup.Check (android_ui.AndroidResourceID(AndroidResourceName.productionServerRadio));
				break;
			}
		}
	}
}
