/*
 * Shows the server's form download page in a WebView. The displayer builds the fragment and links
 * the two. Once the fragment starts, onViewLoaded stores cookies and loads download_forms.php.
 */
using System;

using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;

namespace SelleDor
{
    public class DownloadFormFragment : WebFragment
    {
        protected DownloadFormDisplayer download_displayer;

        /// <summary>
        /// Sets the same object into both the typed field and the base displayer field.
        /// postInflation passes the base field to the web view client, so this must be set before
        /// the view is created.
        /// </summary>
        public DownloadFormDisplayer DownloadDisplayer
        {
            set
            {
                download_displayer = value;
                displayer = value;
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
                                             Android.OS.Bundle savedInstanceState)
        {
            // The layout is looked up through android_ui, so AndroidUI must be set before
            // inflation; OnAttach sets it.
            Android.Views.View view = inflater.Inflate(android_ui.AndroidResourceID(AndroidResourceName.DownloadFormFragment), container, false);
            postInflation(view);
            return view;
        }
    }

    public class DownloadFormDisplayer : WebDisplayer
    {
        protected DownloadFormFragment download_view_fragment;

        public DownloadFormDisplayer(AppUI ui) : base(ui)
        {  
            if (ui is AppAndroidUI)
            {
                AppAndroidUI android_ui = (AppAndroidUI)ui;
                download_view_fragment = new DownloadFormFragment();
                download_view_fragment.AndroidUI = android_ui;
                download_view_fragment.DownloadDisplayer = this;
                web_view_fragment = download_view_fragment;
                view_fragment = download_view_fragment;
            }
        }

        public override void onViewLoaded()
        {
            base.onViewLoaded();

            AppState appState = AppState.Instance;
            String address = appState.serverPath( "download_forms.php" );
            Console.WriteLine("PAGE ADDRESS: {0}", address);
            // Cookies are stored before the load starts. loadURL is given no completion, so
            // nothing extra runs when the page finishes.
            appState.storeCookies();
            loadURL(address);
        }
    }
}
