/*
 * Intercepts navigation inside a fragment's WebView, turns special URLs into app actions, and
 * reports finished page loads to the owning displayer.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;

namespace SelleDor
{
    public class WebFragmentWebViewClient : WebViewClient
    {
		protected WebFragment fragment;
        protected WebDisplayer displayer;
		protected AppAndroidUI app_ui;

        public WebFragmentWebViewClient(WebFragment nfrag, WebDisplayer nDisplayer, AppAndroidUI ui)
            : base()
        {
            fragment = nfrag;
            displayer = nDisplayer;
            app_ui = ui;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, String url)
        {
            Console.WriteLine ("Detecting Movement");
            if (url.Equals("cirrus:addPhoto"))
            {
                Console.WriteLine ("Add Photo command detected");
                return true;
            }

            if (url.Equals("cirrus:back"))
            {
                Console.WriteLine("Back Command");
                app_ui.ShowFormsAndDocumentsView();
                return true;
            }

            if (app_ui.activity.getAttachFiles().Count > 0 || app_ui.isFormDocuments)
            {
                //Cancels the reload! - if an attachment needs to be added, we don't wanna reload the page!
                Console.WriteLine("stopped reload");
                return true;
            }

            const string callProtocolPrefix = "archonapp://";
            if (String.Compare(url, 0, callProtocolPrefix, 0, callProtocolPrefix.Length) == 0)
            {
                Console.WriteLine("Got Call: '" + url.Substring(callProtocolPrefix.Length) + "'");
                fragment.onJSONCallback(url.Substring(callProtocolPrefix.Length));
                return true;
            }

            return false;
        }

		public override void OnPageStarted(WebView view, String url, Bitmap favicon) 
        {
			base.OnPageStarted(view, url, favicon);
		}

		public override void OnPageFinished(WebView view, System.String url)
		{
			base.OnPageFinished(view, url);

            // displayer may be null. pageLoaded is what fires any completion that was given to
            // WebDisplayer.loadURL.
            if (displayer != null)
            {
                displayer.pageLoaded(url);
            }
		}
    }
}
