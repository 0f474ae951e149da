/*
 * Shows the clock-in page in a web view. On an Android UI, the constructor creates a
 * ClockInFormFragment, links it back to this displayer and sets it as both the web and the view
 * fragment. When the view reports it is loaded, the page address is built from the current server,
 * AppState stores its cookies and the page is loaded.
 */
using System;



using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Support.V7.App;

using Android.Graphics.Drawables;

using SelleDor.Documents;


using ModernHttpClient;

using System.Net.Http;
using System.Net.Http.Headers;

namespace SelleDor.UI
{
	/// <summary>
	/// Shows the clock-in form.
	/// </summary>
	public class ClockInFormDisplayer : WebDisplayer
	{
		protected ClockInFormFragment clock_in_view_fragment;

		public ClockInFormDisplayer(AppUI ui) : base(ui)
		{
			if (ui is AppAndroidUI) 
			{
				AppAndroidUI android_ui = (AppAndroidUI)ui;
				clock_in_view_fragment = new ClockInFormFragment();
				clock_in_view_fragment.AndroidUI = android_ui;
				clock_in_view_fragment.ClockInFormDisplayer = this;

				web_view_fragment = clock_in_view_fragment;
				view_fragment = clock_in_view_fragment;
			}
		}

		public override void onViewLoaded() 
		{
			base.onViewLoaded();

			//doing here since old login process still do not set cookies
			AppState state = AppState.Instance;

			string page_url = state.serverPath("hr_commander_clock_in.php");
			System.Console.WriteLine("hr_commander_clock_in PAGE ADDRESS: {0}", page_url);

			// Cookies are stored before loadURL so they are in place when the page request is
			// made.
			state.storeCookies();

			loadURL (page_url);
		}

	}
}
