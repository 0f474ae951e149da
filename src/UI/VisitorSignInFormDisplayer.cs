/*
 * Shows the visitor sign-in form in a web view. On an Android UI, the constructor creates a
 * VisitorSignInFormFragment, links it back to this displayer and uses it as both the web and the
 * view fragment. When the view is loaded, cookies are stored and the form page on the current
 * server is loaded, with the mode passed in the query string.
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
	/// Shows the visitor sign-in form.
	/// </summary>
	public class VisitorSignInFormDisplayer : WebDisplayer
	{
		protected VisitorSignInFormFragment visitor_view_fragment;

		public VisitorSignInFormDisplayer(AppUI ui) : base(ui)
		{
			if (ui is AppAndroidUI) 
			{
				AppAndroidUI android_ui = (AppAndroidUI)ui;
				visitor_view_fragment = new VisitorSignInFormFragment();
				visitor_view_fragment.AndroidUI = android_ui;
				visitor_view_fragment.VisitorFragmentDisplayer = this;

				web_view_fragment = visitor_view_fragment;
				view_fragment = visitor_view_fragment;
			}
		}

		public override void onViewLoaded() 
		{
			base.onViewLoaded();

			//doing here since old login process still do not set cookies
			AppState state = AppState.Instance;
			string page_url = state.serverPath("form.php?mode=visitor_signin_form");
			System.Console.WriteLine("PAGE ADDRESS: {0}", page_url);

			state.storeCookies();

			loadURL (page_url);
		}

	}
}
