/*
 * Web fragment for the clock-in page. It inflates its own layout and lets the WebFragment base set
 * up the inflated view. It also adds an exit button that returns to the forms and documents view.
 * The displayer setter stores the displayer both in its own typed field and in the base class's
 * displayer field.
 */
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
	public class ClockInFormFragment : WebFragment
	{
		protected ClockInFormDisplayer clock_in_displayer;

		public ClockInFormDisplayer ClockInFormDisplayer
		{
			set
			{
				clock_in_displayer = value;
				displayer = value;
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			View nView = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.ClockInFormFragment),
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

	}
}
