/*
 * Shows the server's upload_form_binder.php page in a web view fragment with an exit button.
 * BinderFormDisplayer creates its fragment in the constructor and links the fragment back to
 * itself through BinderFragmentDisplayer; loading the page waits for onViewLoaded.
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
    public class BinderFormDisplayer : WebDisplayer
    {
        protected BinderFormFragment binder_view_fragment;

        /// <summary>
        /// The fragment exists only for an Android UI; otherwise the view fields stay unset.
        /// </summary>
        public BinderFormDisplayer(AppUI ui) : base(ui)
        {
            if (ui is AppAndroidUI)
            {
                var aui = (AppAndroidUI)ui;
                binder_view_fragment = new BinderFormFragment();
                binder_view_fragment.AndroidUI = aui;
                binder_view_fragment.BinderFragmentDisplayer = this;
                web_view_fragment = binder_view_fragment;
                view_fragment = binder_view_fragment;
            }
        }

        public override void onViewLoaded()
        {
            base.onViewLoaded();

            var app_state = AppState.Instance;
            // The binder page address comes from serverPath with no extra parameters.
            var page_url = app_state.serverPath("upload_form_binder.php");
            Console.WriteLine("PAGE ADDRESS: {0}", page_url);
            app_state.storeCookies();

            loadURL(page_url);
        }
    }

    public class BinderFormFragment : WebFragment
    {
        protected BinderFormDisplayer binder_displayer;

        public BinderFormDisplayer BinderFragmentDisplayer
        {
            set
            {
                this.binder_displayer = value;
                // Also sets the base displayer field that WebFragment uses.
                this.displayer = value;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(this.android_ui.AndroidResourceID(AndroidResourceName.BinderFormFragment), container, false);
            postInflation(rootView);
            return rootView;
        }
        public override void postInflation(View nview)
        {
            base.postInflation(nview);

            // The exit button is optional; if the layout lacks it, no handler is attached.
            var exitButton = nview.FindViewById<Button>(this.android_ui.AndroidResourceID(AndroidResourceName.formExitButton));
            if (exitButton != null)
            {
                exitButton.Click += (sender, e) =>
                {
                    if (this.android_ui != null)
                    {
                        this.android_ui.ShowFormsAndDocumentsView();
                    }
                };
            }
        }
    }
}
