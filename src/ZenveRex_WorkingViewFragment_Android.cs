using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Util;
using Android.Graphics;
using Newtonsoft.Json.Linq;

namespace SelleDor
{
    public class WorkingViewFragment : Android.App.Fragment
    {
        protected AppAndroidUI android_ui;

        public AppAndroidUI AndroidUI
        {
            get { return android_ui; }
            set { android_ui = value; }
        }

        public WorkingViewFragment()
            : base()
        {
            android_ui = null;
        }

        /// <summary>
        /// Layouts without a settings or forms button are allowed. FindViewById returns null and
        /// that button is skipped.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            ImageButton settingsbutton = view.FindViewById<ImageButton>(android_ui.AndroidResourceID(AndroidResourceName.tbSettingsbutton));
            if (settingsbutton != null)
                settingsbutton.Click += delegate
                {
                    if (android_ui != null)
                        android_ui.onSettings();
                };

            ImageButton formsbutton = view.FindViewById<ImageButton>(android_ui.AndroidResourceID(AndroidResourceName.tbFormsbutton));
            if (formsbutton != null)
                formsbutton.Click += delegate
                {
                    if (android_ui != null)
                        android_ui.ShowFormsAndDocumentsView();
                };
        }

        public override void OnAttach(Context context)
        {
            // Any UI assigned before attachment is replaced by the static AppUI.Instance. That
            // instance must be an AppAndroidUI or the cast throws.
            this.android_ui = (AppAndroidUI)AppUI.Instance;
            base.OnAttach(context);
        }
    }

    public class WebDisplayer : WorkingViewDisplayer
    {
        protected WebFragment web_view_fragment;
        public AppAndroidUI app_ui;
        /// <summary>
        /// Holds at most one pending completion. A new loadURL replaces it, and it stays pending
        /// until pageLoaded runs.
        /// </summary>
        private jobCompletion pageLoadCompletion;

        public WebDisplayer(AppUI ui) : base()
        {
            pageLoadCompletion = null;
        }


        public void loadURL(String url)
        {
            loadURL(url, null);
        }

        public void loadURL(String url, jobCompletion completion)
        {
            pageLoadCompletion = completion;
            web_view_fragment.loadURL(url);
        }

        public void handleJSONCallback(string sjson)
        {
            // The payload must be a JSON object, for example
            // {"function":"downloadForm","csv_filename":"f.csv"}. A missing or empty "function" is
            // ignored.
            JObject json = JObject.Parse(sjson);
            string function = (string)json["function"];
            if ((function != null) && function.Length > 0)
            {
                runJSONCallback(function, json);
            }
        }

        public virtual void runJSONCallback(string function, JObject parms)
        {
            // Only "downloadForm" is handled here; other names do nothing unless a subclass
            // overrides this method. The download is started with openWhenDone set to "1".
            if (function.CompareTo("downloadForm") == 0)
            {
                string csvFile = (string)parms["csv_filename"];
                Dictionary<string, string> details = new Dictionary<string, string>();
                details.Add("openWhenDone", "1");
                TaskDetails t = new TaskDetails("downloadForm", details);
                System.Console.WriteLine("In runJSONCallback (" + function + ")");
                Downloader.downloadForm(csvFile, t);
            }
        }

        public void retrieveJSONString(string command, retrievedJSONDelegate completion)
        {
            web_view_fragment.retrieveJSONString(command, completion);
        }

        public void getJavascriptResult(string command, getJavascriptResultDelegate completion)
        {
            web_view_fragment.getJavascriptResult(command, completion);
        }

        public virtual void pageLoaded(string url)
        {
            if (pageLoadCompletion != null)
            {
                // The field is cleared before the call, so a completion that starts another load
                // with its own completion is not wiped out.
                jobCompletion t = pageLoadCompletion;
                pageLoadCompletion = null;
                t();
            }
        }

        public void uploadImage(Android.Net.Uri uri)
        {
            web_view_fragment.uploadImage(uri);
        }
    }
}
