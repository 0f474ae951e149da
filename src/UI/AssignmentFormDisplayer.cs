/*
 * Shows the server's assignments page in a web view and, after each page load, asks the page for
 * its side-drawer control data. The fragment and displayer point at each other: the displayer
 * creates the fragment in its constructor and the setter links it back. pageLoaded starts a chain
 * of two scripts: the first reads arn_side_drawer's JSON, and if a result comes back a second
 * script looks up the drawer element and logs it in the page console.
 */
using System;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using WebViewFragment = Android.Support.V4.App.Fragment;

namespace SelleDor.UI
{
    public class AssignmentFormFragment: WebFragment {
        
    
        protected AssignmentFormDisplayer assignment_displayer;

        public AssignmentFormDisplayer AssignmentFragmentDisplayer {
            set {
                this.assignment_displayer = value;
                // Sets the base field too, so WebFragment's own code reaches the same displayer.
                this.displayer = value;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Uses the same BinderFormFragment layout resource as the binder screen.
            View rootView = inflater.Inflate(this.android_ui.AndroidResourceID(AndroidResourceName.BinderFormFragment), container, false);
            // Called here so the exit button is wired as soon as the view exists.
            postInflation(rootView);
            return rootView;
        }
        public override void postInflation(View nview)
        {
            base.postInflation(nview);

            var exitButton = nview.FindViewById<Button>(this.android_ui.AndroidResourceID(AndroidResourceName.formExitButton));
            if (exitButton != null)
            {
                // The exit button returns to the forms and documents view.
                exitButton.Click += (sender, e) =>
                {
                    if (this.android_ui != null)
                    {
                        this.android_ui.ShowFormsAndDocumentsView();
                    }
                };
            }
        }
        public void renderItemsMenu(){
            //rendering menu of files
            string toggleDrawerJS = "(function(){if(typeof(arn_side_drawer) !== 'undefined') {return arn_side_drawer.get_control_data_json();} return\"\"; }());";
            getJavascriptResultDelegate menuJsonDataRenderComplete = (data) =>
            {
                this.finishedRetrievingMenuJsonData(data);
            };
            this.getJavascriptResult(String.Format("javascript: {0}", toggleDrawerJS), menuJsonDataRenderComplete);
        }
        public void finishedRetrievingMenuJsonData(string data){
            Console.WriteLine("RECEIVED DATA IS {0}", data);
            // A null result ends the chain without running the second script.
            if ( data != null )
			{
				// Only finds the element and logs it to the browser console; its result is
				// ignored.
				string visibility_js = "var x = document.getElementById('side_drawer_widget_elt'); console.log(x);";
				getJavascriptResultDelegate toggleDrawerFinishedDelegate = (retVal) =>
				{
					this.toggleDrawerFinished();
				};
				this.getJavascriptResult(String.Format("javascript: {0}", visibility_js), toggleDrawerFinishedDelegate);
			}
            
        }

        public void toggleDrawerFinished() 
		{
			Console.WriteLine("Settings is now open.");
		}
		
    }
}


namespace SelleDor.UI
{
    public class AssignmentFormDisplayer : WebDisplayer {
    
        protected AssignmentFormFragment assignment_view_fragment;

        /// <summary>
        /// The fragment is only created for an Android UI, as in the other displayers.
        /// </summary>
        public AssignmentFormDisplayer(AppUI ui) : base(ui)
        {
            if (ui is AppAndroidUI)
            {
                var aui = (AppAndroidUI)ui;
                this.assignment_view_fragment = new AssignmentFormFragment();
                this.assignment_view_fragment.AndroidUI = aui;
                this.assignment_view_fragment.AssignmentFragmentDisplayer = this;
                this.web_view_fragment = this.assignment_view_fragment;
                this.view_fragment = this.assignment_view_fragment;
            }
        }

        public override void onViewLoaded()
        {
            base.onViewLoaded();

            var app_state = AppState.Instance;
            // serverPath is called with the script name only and no query parameters.
            var page_url = app_state.serverPath("assignments.php");
            Console.WriteLine("PAGE ADDRESS: {0}", page_url);
            // Cookies are stored before the page loads, as the other displayers do.
            app_state.storeCookies();

            this.loadURL(page_url);
        }
        /*
         * Override pageLoaded to render the side drawer menu once the page has loaded.
         */
        public override void pageLoaded(String url) {
            Console.WriteLine("assignments page!");
            // Runs after each page load, starting the drawer-data script chain.
            assignment_view_fragment.renderItemsMenu();
        }
        
    }
}
