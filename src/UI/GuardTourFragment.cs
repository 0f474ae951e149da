/*
 * Web fragment for the guard tour page. It inflates its layout, adds an exit button back to the
 * forms and documents view, and runs JavaScript in the page. renderItemsMenu asks the page for the
 * side drawer's control data. If a result comes back, finishedRetrievingMenuJsonData runs a second
 * script that looks up the drawer element, and that script's callback only logs. The two scripts
 * are chained through getJavascriptResult callbacks, so they always run in that order.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Text;
using Android.Views;
using Android.Widget;



using SelleDor.UI;

namespace SelleDor.UI
{
	public class GuardTourFragment : WebFragment
	{
		protected GuardTourDisplayer guardTourDisplayer;

		public GuardTourDisplayer GuardTourDisplayer
		{
			set
			{
				guardTourDisplayer = value;
				displayer = value;
			}
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, 
			Bundle savedInstanceState)
		{
			View nView = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.GuardTourFragment), 
				container, false);

			postInflation(nView);

			return nView;
		}

		public override void postInflation(View nview)
		{
			base.postInflation (nview);
			Button exitButton = nview.FindViewById<Button>(android_ui.AndroidResourceID(AndroidResourceName.formExitButton));

			if (exitButton != null) 
			{
				exitButton.Click += (sender, e) =>
					{
						if (android_ui != null) 
						{
							android_ui.ShowFormsAndDocumentsView();
						}
					};
			}
		}

		public void renderItemsMenu()
		{
			// The script returns an empty string when arn_side_drawer is not defined, so a page
			// without the drawer still gives a result instead of a script error.
			string baseScript = "(function(){if(typeof(arn_side_drawer) !== 'undefined') {return arn_side_drawer.get_control_data_json();} return\"\"; }());";
			getJavascriptResultDelegate getJavascriptResultDel = new getJavascriptResultDelegate (delegate (string retVal) 
			{
				finishedRetrievingMenuJsonData (retVal);
			});

			getJavascriptResult(string.Format("javascript: {0}", baseScript), getJavascriptResultDel);
		}

		public void finishedRetrievingMenuJsonData(string data)
		{
			System.Console.WriteLine("RECEIVED DATA IS {0}", data);
			// Only a null result stops the second script; an empty string from a page without the
			// drawer still runs it.
			if (data != null) 
			{

				string toggleScript = "var x = document.getElementById('side_drawer_widget_elt'); console.log(x);";
				getJavascriptResultDelegate getJavascriptResultDel = new getJavascriptResultDelegate (delegate (string retVal) 
				{
					toggleDrawerFinished();
				});
				getJavascriptResult(string.Format("javascript: {0}", toggleScript), getJavascriptResultDel);
			}
		}

		public void toggleDrawerFinished()
		{
			System.Console.WriteLine("Settings is now open.");
		}

	}
}
