/*
 * Web fragment for the visitor sign-in page. It inflates the binder form layout rather than one of
 * its own and lets the WebFragment base set up the view. It also wires an exit button back to the
 * forms and documents view. The displayer setter fills both its typed field and the base class's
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
	public class VisitorSignInFormFragment : WebFragment
	{
		protected VisitorSignInFormDisplayer visitor_view_displayer;

		public VisitorSignInFormDisplayer VisitorFragmentDisplayer
		{
			set
			{
				visitor_view_displayer = value;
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
			View nView = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.BinderFormFragment),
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
