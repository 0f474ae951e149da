/*
 * Runs the app's portrait-only launcher screen: a toolbar with a navigation drawer, plus a lookup
 * that turns the shared SelleDor resource names into this app's generated layout and view IDs.
 * OnCreate builds the toolbar and drawer, hooks drawer taps to app_ui screens, and then opens the
 * forms and documents view. The shared layer calls AndroidResourceID to find views and layouts,
 * and gets 0 for any name it does not map. Each resume starts a form update check, and each menu
 * preparation shows or hides the third drawer item based on the login mode.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using SelleDor;
using Android.Content;
using Android.Support.V7.Widget;

namespace CalmeVel
{

	/// <summary>
	/// Listing keyboard-hidden and orientation changes under ConfigurationChanges keeps Android
	/// from recreating the activity for them, so fields and drawer state survive such a change.
	/// </summary>
	[Activity (Label = "ZenveRex", 
		Theme = "@style/Theme.DesignDemo" , MainLauncher=true,
		Icon = "@mipmap/icon",
		ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : AppAndroidActivity
	{
		/// <summary>
		/// Set in OnCreate, and used by the drawer tap handler and the home button. It is null if
		/// the layout has no drawer_layout view.
		/// </summary>
		Android.Support.V4.Widget.DrawerLayout drawerLayout;
		Android.Support.Design.Widget.NavigationView navigationView;

		/// <summary>
		/// Insights and StrictMode are set up before base.OnCreate, so both are in place before any
		/// layout or view work starts.
		/// </summary>
		protected override void OnCreate (Bundle savedInstanceState)
		{
			Xamarin.Insights.Initialize ("YOUR_INSIGHTS_API_KEY", this, false);

			// Building a VmPolicy with no options replaces the process VM policy with one that
			// turns on no detections or penalties.
			StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

			base.OnCreate (savedInstanceState);

			// Set our view from the "main" layout resource
			SetContentView (Resource.Layout.Main);

			var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
			// SupportActionBar stays null until the toolbar is set here, so this call must come
			// before the action bar setup below.
			SetSupportActionBar(toolbar);

			// Let's get a reference to our ActionBar
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowTitleEnabled(false);
			SupportActionBar.SetHomeButtonEnabled (true);
			// The up arrow is replaced with a menu icon. Tapping it arrives in
			// OnOptionsItemSelected as the home item, which opens the drawer.
			SupportActionBar.SetHomeAsUpIndicator (Resource.Drawable.ic_menu);
			drawerLayout = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drawer_layout);
			navigationView = FindViewById<Android.Support.Design.Widget.NavigationView>(Resource.Id.nav_view);

			// Set up the drawer content
			if (navigationView != null)
			{
				// The drawer tap handler is attached only when the layout has a navigation view,
				// so a layout without one still loads.
				setupDrawerContent(navigationView);
			}

			// Explicitly show the forms list by default (there is no form tool selected by default so we need to make this call)
			app_ui.ShowFormsAndDocumentsView ();
		}

		/// <summary>
		/// OnResume also runs right after OnCreate on first launch, so the form update check runs
		/// at startup as well as on each return from the background.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			// Update the list of custom forms when this class is reloaded from the background
			FormCustodian.Instance.formUpdateCheck();
		}

		/// <summary>
		/// Maps each abstract name to a layout ID for fragments and cells, or to a view ID for
		/// controls. For example, FormsList gives Resource.Id.formslist. Names with no case fall to
		/// default and give 0, which is not a valid Android resource ID, so callers must treat 0 as
		/// "not found".
		/// </summary>
		public override int AndroidResourceID (SelleDor.AndroidResourceName name)
		{
			switch (name) {
			case SelleDor.AndroidResourceName.PresentedViewFrame:
				return Resource.Id.forms_preview_frame;

			case SelleDor.AndroidResourceName.HomeFragment:
				return Resource.Layout.frm_home;

			case SelleDor.AndroidResourceName.FormFragment:
				return Resource.Layout.frm_form;

			case SelleDor.AndroidResourceName.Prompt:
				return Resource.Id.prompt;

			case SelleDor.AndroidResourceName.DocumentButton:
				return Resource.Id.nav_bottom;

			case SelleDor.AndroidResourceName.WebDisp:
				return Resource.Id.webview;

			case SelleDor.AndroidResourceName.DownloadFormFragment:
				return Resource.Layout.frm_downloadform;

			case SelleDor.AndroidResourceName.BinderFormFragment:
				return Resource.Layout.frm_binder;

			case SelleDor.AndroidResourceName.ClockInFormFragment:
				return Resource.Layout.frm_clockin;

			case SelleDor.AndroidResourceName.GuardTourFragment:
				return Resource.Layout.frm_guardtour;

			case SelleDor.AndroidResourceName.SelectFormButton:
				return Resource.Id.show_select_forms_list;

			case SelleDor.AndroidResourceName.FormsAndDocsFragment:
				return Resource.Layout.frm_forms_docs;

			case SelleDor.AndroidResourceName.FormsList:
				return Resource.Id.formslist;

			case SelleDor.AndroidResourceName.FormsListCell:
				return Resource.Layout.lst_forms_cell;

			case SelleDor.AndroidResourceName.CellText:
				return Resource.Id.text;

			case SelleDor.AndroidResourceName.CellDescription:
				return Resource.Id.desc;

			case SelleDor.AndroidResourceName.saveButton:
				return Resource.Id.save;

			case SelleDor.AndroidResourceName.tbSettingsbutton:
				return Resource.Id.nav_tb_settings;

			case SelleDor.AndroidResourceName.tbFormsbutton:
				return Resource.Id.nav_tb_forms;

			case SelleDor.AndroidResourceName.SettingsFragment:
				return Resource.Layout.frm_settings;

			case SelleDor.AndroidResourceName.copyrightText:
				return Resource.Id.btn_copyright;

			case SelleDor.AndroidResourceName.versionText:
				return Resource.Id.version;

			case SelleDor.AndroidResourceName.selectServerGroup:
				return Resource.Id.select_server_group_tb_server;

			case SelleDor.AndroidResourceName.productionServerRadio:
				return Resource.Id.production_server_radio;

			case SelleDor.AndroidResourceName.betaServerRadio:
				return Resource.Id.beta_server_radio;

			case SelleDor.AndroidResourceName.alphaServerRadio:
				return Resource.Id.alpha_server_radio;

			case SelleDor.AndroidResourceName.fcsServerRadio:
				return Resource.Id.fcs_server_radio;

			case SelleDor.AndroidResourceName.fcsBetaServerRadio:
				return Resource.Id.fcs_beta_server_radio;

			case SelleDor.AndroidResourceName.localServerRadio:
				return Resource.Id.local_server_radio;

			case SelleDor.AndroidResourceName.SettingsAccountFragment:
				return Resource.Layout.frm_settings_account;

			case SelleDor.AndroidResourceName.SettingsServerFragment:
				return Resource.Layout.frm_settings_server;

			case SelleDor.AndroidResourceName.settingsAccountBtn:
				return Resource.Id.debug_edit_account_settings;

			case SelleDor.AndroidResourceName.settingsServerBtn:
				return Resource.Id.debug_edit_server_settings;

			case SelleDor.AndroidResourceName.settingsDebuggingBtn:
				return Resource.Id.debug_edit_server_settings;

			case SelleDor.AndroidResourceName.settingsPane:
				return Resource.Id.settings_pane;

			case SelleDor.AndroidResourceName.settingsLicense:
				return Resource.Id.debug_license;

			case SelleDor.AndroidResourceName.settingsUserName:
				return Resource.Id.debug_username;

			case SelleDor.AndroidResourceName.settingsPassword:
				return Resource.Id.debug_password;

			case SelleDor.AndroidResourceName.settingsLogInBtn:
				return Resource.Id.debug_login;

			case SelleDor.AndroidResourceName.formExitButton:
				return Resource.Id.nav_form_exit;

			case SelleDor.AndroidResourceName.filterButton:
				return Resource.Id.filtered_form_list;

			case SelleDor.AndroidResourceName.formsProgressBar:
				return Resource.Id.forms_progress_bar;

			case SelleDor.AndroidResourceName.hrCommanderBtn:
				return Resource.Id.nav_hr_commander;

			default:
				return 0;
			}
		}
		/// <summary>
		/// Chooses the screen by comparing the tapped item's title text without regard to case, not
		/// by its menu ID, so "binder" matches "Binder". A title that matches no branch, such as a
		/// renamed item, opens the assignments view.
		/// </summary>
		void setupDrawerContent(Android.Support.Design.Widget.NavigationView navigationView)
		{
			navigationView.NavigationItemSelected += (sender, e) =>
			{
				System.Console.WriteLine("clicked menu id - {0} {1}", e.MenuItem.ItemId, e.MenuItem.TitleCondensedFormatted);
				// The item is checked and the drawer closed before the new view is shown, so the
				// drawer does not stay open over the new screen.
				e.MenuItem.SetChecked(true);
				drawerLayout.CloseDrawers();

				// Allow external launch of other apps in addition to regular navigation to 'Assignments View', 'HR Commander', etc.
				if (String.Equals(e.MenuItem.TitleFormatted.ToString(),"Binder", StringComparison.OrdinalIgnoreCase))
				{
					app_ui.ShowBinderView ();
				}
				else if (String.Equals(e.MenuItem.TitleFormatted.ToString(),"Visitor Sign-in", StringComparison.OrdinalIgnoreCase))
				{
					app_ui.ShowVisitorSignin ();
				}
				else if (String.Equals(e.MenuItem.TitleFormatted.ToString(),"HR Commander", StringComparison.OrdinalIgnoreCase))
				{
					app_ui.ShowClockIn ();
				}
				else if (String.Equals(e.MenuItem.TitleFormatted.ToString(),"Guard Tour", StringComparison.OrdinalIgnoreCase))
				{
					app_ui.ShowGuardTour ();
				}
				else //Default to assignments view.
				{
					app_ui.ShowAssignmentsView ();
				}
				System.Console.WriteLine(e.MenuItem.ItemId);
			};
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// Here is were we calculate if we need to show or hide the navigation bar links which are context dependent.
			if (navigationView != null)
			{
				// The == and != operators on strings compare ordinally and with case, so a
				// LoginMode of "employee" still hides the item.
				if (AppState.Instance.LoginMode != "Employee")
				{
					// The item is chosen by its position, index 2, not by ID, so reordering the
					// drawer menu changes which item this toggles. GetItem throws if the menu has
					// fewer than three items.
					navigationView.Menu.GetItem (2).SetVisible (false);
				}
				else
				{
					navigationView.Menu.GetItem (2).SetVisible (true);
				}
			}

			return base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Android.Resource.Id.Home is the ID the action bar reports when its home button
				// is tapped. Returning true marks the tap as handled, so the base class does not
				// process it.
				case Android.Resource.Id.Home:
					drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

	} 


} 
