using System;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;


namespace SelleDor
{
    public partial class WebFragment : WorkingViewFragment
    {
        protected WebView webDisp;

        protected WebDisplayer displayer;

        protected MyWebChromeClient myWebChromeClient;

        public AppAndroidUI app_ui { get { return android_ui; } set { android_ui = value; } }

        public virtual void postInflation(Android.Views.View nview)
        {

            myWebChromeClient = new MyWebChromeClient();
            myWebChromeClient.app_ui = app_ui;


            webDisp = nview.FindViewById<WebView>(android_ui.AndroidResourceID(AndroidResourceName.WebDisp));
            webDisp.Settings.JavaScriptEnabled = true;
            webDisp.Settings.DomStorageEnabled = true; // needed for offline resources to work (appCache flag not yet working...)
            webDisp.Settings.MixedContentMode = MixedContentHandling.NeverAllow;
            webDisp.SetWebViewClient(new WebFragmentWebViewClient(this, displayer, app_ui));
            webDisp.SetWebChromeClient(myWebChromeClient);

            Console.WriteLine("Added Cookies for webView");
            CookieManager.Instance.AcceptThirdPartyCookies(webDisp);

        }

        public override void OnStart()
        {
#if DEBUG
            WebView.SetWebContentsDebuggingEnabled(true);
#endif
            base.OnStart();
            displayer.onViewLoaded();
        }

        public void onHome()
        {
            if (android_ui != null)
            {
                android_ui.ShowHomeView();
            }
        }

        public void onBinder()
        {
            if (android_ui != null)
            {
                android_ui.ShowBinderView();
            }
        }

        public void onDocument()
        {
            if (android_ui != null)
            {
                android_ui.onShowDocument();
            }
        }

        public void loadURL(string url)
        {
            if (app_ui == null || app_ui.activity.getAttachFiles().Count <= 0 || !app_ui.isFormDocuments)
            {
                Console.WriteLine("Fragment Loading URL: '" + url + "'");
                webDisp.LoadUrl(url);
            }
            else
            {
                if (app_ui != null)
                {
                    app_ui.activity.clearFormData();
                }
            }
        }

        public void onJSONCallback(string sjson)
        {
            displayer.handleJSONCallback(sjson);
        }

        public void retrieveJSONString(string command, retrievedJSONDelegate completion)
        {
            webDisp.EvaluateJavascript(command, new retrieveJSONCallback(this, completion));
        }

        public void getJavascriptResult(string command, getJavascriptResultDelegate completion)
        {
            webDisp.EvaluateJavascript(command, new getJavascriptResultCallback(this, completion));
        }

        public void uploadImage(Android.Net.Uri uri)
        {
            Console.WriteLine ("webFragment uploadImage uri: " + uri.ToString());
        }

        public void addAttachmentsToForm()
        {
            if (app_ui.activity.getAttachFiles().Count > 0)
            {
                string uri = app_ui.activity.getAttachFiles()[0];
                Console.WriteLine("webFragment addAttachmentToForm uri: " + uri);
                webDisp.EvaluateJavascript(string.Format("addAttachmentToForm({0})", Newtonsoft.Json.JsonConvert.ToString(uri)), new JavascriptResult());
            }
        }

        private void onAddAttachmentComplete()
        {
        }

        public WebFragment() : base()
        {
        }

        partial class retrieveJSONCallback : Java.Lang.Object, IValueCallback
        {
            private WebFragment parent;
            private retrievedJSONDelegate completion;

            public retrieveJSONCallback(WebFragment inParent, retrievedJSONDelegate inCompletion)
            {
                parent = inParent;
                completion = inCompletion;
            }
        }

        partial class getJavascriptResultCallback : Java.Lang.Object, IValueCallback
        {
            private WebFragment parent;
            private getJavascriptResultDelegate completion;

            public getJavascriptResultCallback(WebFragment inParent, getJavascriptResultDelegate inCompletion)
            {
                parent = inParent;
                completion = inCompletion;
            }
        }
    }

    public partial class JavascriptResult : Java.Lang.Object, IValueCallback
    {
        public String Result;
    }
}
