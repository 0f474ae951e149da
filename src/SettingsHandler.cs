/*
 * Wraps the app's default shared preferences as a string store, reports fixed platform flags that
 * mark the build as Android, and reads the installed package's version name. Every call looks up
 * the application context and preferences afresh, so the flags are the only state held.
 */
using System;
using System.Text;
using Android.Preferences;
using Android.Content;

namespace SelleDor
{
    public class SettingsHandler
    {
        protected bool runningOnIOS;
        protected bool runningOnAndroid;
        protected bool runningOnIPhone;
        protected bool runningOnIPad;

        public bool RunningOnIOS
        {
            get { return runningOnIOS; }
        }

        public bool RunningOnAndroid
        {
            get { return runningOnAndroid; }
        }

        public bool RunningOnIPhone
        {
            get { return runningOnIPhone; }
        }

        public bool RunningOnIPad
        {
            get { return runningOnIPad; }
        }

        /// <summary>
        /// The flags are fixed here and never change afterwards. Only RunningOnAndroid is true.
        /// </summary>
        public SettingsHandler()
        {
            runningOnIOS = false;
            runningOnAndroid = true;
            runningOnIPhone = false;
            runningOnIPad = false;
        }

        public void setString(String key, String val)
        {
			var context = Android.App.Application.Context;
			var prefs = PreferenceManager.GetDefaultSharedPreferences(context);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString(key, val);
            // Commit writes synchronously on the calling thread rather than in the background.
            editor.Commit();
        }

        public String getString(string key)
        {
			var context = Android.App.Application.Context;
			var prefs = PreferenceManager.GetDefaultSharedPreferences(context);
            // A missing key yields the empty string, so callers cannot tell an unset key from one
            // stored as "".
            string val = prefs.GetString(key, "");
            return val;
        }

        public String getString(String key, String defVal)
        {
			var context = Android.App.Application.Context;
			var prefs = PreferenceManager.GetDefaultSharedPreferences(context);
            string val = prefs.GetString(key, defVal);
            return val;
        }

        public string getAppVersion()
        {
			var context = Android.App.Application.Context;
			var pm = context.PackageManager;
			// Flag 0 requests no extra package details. Only the version name is read.
			var appInfo = pm.GetPackageInfo(context.PackageName, 0);

			return appInfo.VersionName;
        }

        public String getOSVersion()
        {
            String deviceSpecs = "";

            return deviceSpecs;
        }
    }
}
