/*
 * Shows the assignments page for guard tours in a web view. On an Android UI it builds a
 * GuardTourFragment and uses it as both the web and the view fragment. onViewLoaded stores cookies
 * and loads the page from the current server. When the page reports it is loaded, pageLoaded asks
 * the fragment to run its side drawer script.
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
	public class GuardTourDisplayer : WebDisplayer
	{
		protected GuardTourFragment guard_tour_fragment;

		public GuardTourDisplayer(AppUI ui) : base(ui)
		{
			if (ui is AppAndroidUI) 
			{
				AppAndroidUI android_ui = (AppAndroidUI)ui;
				guard_tour_fragment = new GuardTourFragment();
				guard_tour_fragment.AndroidUI = android_ui;
				guard_tour_fragment.GuardTourDisplayer = this;

				web_view_fragment = guard_tour_fragment;
				view_fragment = guard_tour_fragment;
			}
		}

		public override void onViewLoaded() 
		{
			base.onViewLoaded();

			//doing here since old login process still do not set cookies
			AppState state = AppState.Instance;
			string page_url = state.serverPath("assignments.php");
			System.Console.WriteLine("PAGE ADDRESS: {0}", page_url);

			state.storeCookies();

			loadURL (page_url);
		}

		//this is going to override the super because it has the ability
		//to execute javascript!
		public override void pageLoaded(string url) 
		{
			// This replaces the base pageLoaded without calling it, so only the fragment's script
			// runs once a page finishes.
			System.Console.WriteLine("assignments page!");
			guard_tour_fragment.renderItemsMenu();
		}


	}
}
