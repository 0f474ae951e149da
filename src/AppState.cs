using System;
using System.Web;
using System.IO;
using Path = System.IO.Path;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Provider;

using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using Android.Net;

namespace SelleDor
{
    /**
	 * Provides user login capabilities and holds the login settings.
	 * 
	 * Also gives our application access to the root folder of the application,
	 * where files get downloaded.
	*/
    public sealed class AppState
    {
        /// <summary>
        /// Changing the licence, authcode or sub-user marks the login as unchecked until login()
        /// runs again.
        /// </summary>
        public string UserLicense {
            get {
                return settings.getString ("userLicense");
            }
            set {
                settings.setString ("userLicense", value);
                loginCheckNeeded = true;
            }
        }

        public string UserAuthcode {
            get {
                return settings.getString ("userAuthcode");
            }
            set {
                settings.setString ("userAuthcode", value);
                loginCheckNeeded = true;
            }
        }

        public string SubUser {
            get {
                return settings.getString ("subUser");
            }
            set {
                settings.setString ("subUser", value);
                loginCheckNeeded = true;
            }
        }

        /// <summary>
        /// Unlike the credential setters, this clears loginCheckNeeded. login() writes it from the
        /// server response after a successful check.
        /// </summary>
        public string LoginMode {
            get {
                return settings.getString ("loginMode", "Employee");
            }
            set {
                settings.setString ("loginMode", value);
                loginCheckNeeded = false;
            }
        }

        /// <summary>
        /// Defaults to "beta" when nothing is stored. Changing the server does not set
        /// loginCheckNeeded.
        /// </summary>
        public string serverName {
            get {
                return settings.getString ("serverName", "beta");
            }
            set {
                settings.setString ("serverName", value);
            }
        }

        /// <summary>
        /// Returns true if the login information has been changed since
        /// we last did a login check
        /// </summary>
        /// <value><c>true</c> if login check needed; otherwise, <c>false</c>.</value>
        public bool LoginCheckNeeded {
            get {
                return loginCheckNeeded;
            }
        }

        SettingsHandler settings;
        CookieHandler cookieHandler;
        Dictionary<string, string> portalValues;
        bool loginCheckNeeded;

        // Singleton object 
        private static readonly AppState instance = new AppState ();

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static AppState ()
        {
        
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelleDor.AppState"/> class.
        /// </summary>
        AppState ()
        {
            loginCheckNeeded = false;

            // settings must exist before the UserLicense getter is read on the next line.
            settings = new SettingsHandler ();

            // if we don't have a license set use the default one
            if (UserLicense == "") {
                // The private variant is used because the instance is still being built. It skips
                // the FormCustodian form refresh that useDefaultLicense does.
                _useDefaultLicense ();
            }

            // create an app installation id if the app hasn't been already been run on this device and save it to settings
            // used for uniquely identifying the device on which the app is running instance
            if (settings.getString ("installationID").Length == 0) {
                // Generated only when none is stored, then reused on every launch. It is sent as
                // AA_device_id, or as iPad_ID/iPad_uuid on iOS, to tell devices apart.
                Guid myuuid = Guid.NewGuid ();
                settings.setString ("installationID", myuuid.ToString ());
            }

            // portalValues must exist before makeCookieDictionary runs, because its entries are
            // appended to every cookie set.
            portalValues = new Dictionary<string, string> ();

            cookieHandler = new CookieHandler ();

            portalValues.Add ("bogus", "really");
        }

        /// <summary>
        /// Sets the login information to the default license and then refreshes the forms.
        /// </summary>
        public void useDefaultLicense ()
        {
            _useDefaultLicense ();
            FormCustodian.Instance.refreshForms ();
        }

        /// <summary>
        /// Sets the login information to the default license
        /// </summary>
        public void _useDefaultLicense ()
        {
            // set the user license to the default user license
            UserLicense = AppConstants.defaultUserLicense;
            // set the user auth code to the default type
            UserAuthcode = AppConstants.defaultUserAuthcode;
            // set the sub user to the default
            SubUser = AppConstants.defaultSubUser;

            // Each property setter above sets loginCheckNeeded to true, so it is cleared again
            // here after they run.
            loginCheckNeeded = false;
        }

        /// <summary>
        /// Gets the AppState instance.
        /// </summary>
        /// <value>The instance.</value>
        public static AppState Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// Gets the server address based on the selected server name.
        /// </summary>
        /// <returns>The server address.</returns>
        public string serverAddress ()
        {
            // Unknown names fall back to production, not to serverName's "beta" default.
            switch (serverName) {
            case "production":
                return AppConstants.productionServerAddress;
            case "beta":
                return AppConstants.betaServerAddress;
            case "alpha":
                return AppConstants.alphaServerAddress;
            case "drarira":
                return AppConstants.drariraServerAddress;
            case "fcsbeta":
                return AppConstants.drariraBetaServerAddress;
            case "local":
                return AppConstants.localServerAddress;
            default:
                return AppConstants.productionServerAddress;
            }
        }

        /// <summary>
        /// Creates a url based on the server address, the page, and a query string.
        /// </summary>
        /// <returns>The path.</returns>
        /// <param name="page">Page.</param>
        public string serverPath (string page)
        {
            return serverPath (page, null);
        }

        /// <summary>
        /// Creates a url based on the server address, the page, and a query string.
        /// </summary>
        /// <returns>The path.</returns>
        /// <param name="page">Page.</param>
        /// <param name="query">Query.</param>
        public string serverPath (string page, Dictionary<string, string> query)
        {
            // Empty query values are skipped, and count picks '?' for the first pair and '&'
            // after. For example, page "a.php" with {mode:"x", id:""} gives
            // "<server>/a.php?mode=x".
            String normalized_server_address = serverAddress ();
            String normalized_page = normalized_server_address + "/" + page;

            int count = 0;
            if (query != null) {
                foreach (string key in query.Keys) {
                    string value = query [key];
                    if (value.Length > 0) {
                        normalized_page += ((count == 0) ? '?' : '&') + key + '=' + HttpUtility.UrlEncode (value);
                        count++;
                    }
                }
            }

            return normalized_page;
        }

        /// <summary>
        /// async void, so callers cannot await it or catch from it; results arrive only through the
        /// completions. With no network it returns after clearing loginCheckNeeded and calls
        /// neither completion.
        /// </summary>
        public async void login (jobCompletion validCompletion, jobCompletion invalidCompletion)
        {
            loginCheckNeeded = false;

            if (!haveNetworkConnection ()) {
                return;
            }

            // Save Cookies
            storeCookies ();

            // The login address
            string normalized_portal_address = serverPath ("check_login.php?mode=" + LoginMode);
            // The URL carries only the mode. The credentials reach the server through the cookies
            // stored just above, so storeCookies must run first.
            Console.WriteLine ("login address: " + normalized_portal_address);
            System.Uri uri = new System.Uri (normalized_portal_address);

            // Login with the downloader
            Downloader downloader = new Downloader ();
            JObject jsonResponse = await downloader.downloadJObjectAsync (uri);

            // A null response ends the call with no alert and no completion.
            if (jsonResponse != null) {
                // Casting a missing or non-numeric "valid" throws and is reported as invalid data.
                try {
                    //set you user validity and navigate here once you get a valid response
                    if ((int)jsonResponse ["valid"] == 1) {

                        Console.WriteLine ("FIRST LOGIN SERVER {0}", serverName);

                        // This one licence is moved to the "drarira" server whenever it logs in
                        // elsewhere. "fcsbeta" counts as that server too, since it maps to
                        // drarira's beta address.
                        if (UserLicense == "CH20017P" && serverName != "drarira" && serverName != "fcsbeta") {
                            Console.WriteLine ("DRARIRA user here and not using the server...");

                            AppUI.Instance.showSimpleAlert ("Login", string.Format ("You are now logged in as {0} in server {1}. " +
                                "We have a new server for DRARIRA users and DRARIRA server will be selected.", UserLicense, serverName), validCompletion);

                            // The alert above names the old server, because serverName changes
                            // only after the login succeeded against it.
                            instance.serverName = "drarira";

                            AppUI.Instance.onServer();

                            Console.WriteLine ("redirect!");
                        } else {
                            AppUI.Instance.showSimpleAlert ("Login", string.Format ("You are now logged in as {0} in server {1}.", UserLicense, serverName), validCompletion);
                        }

                        // Grab the login type from the response.
                        LoginMode = (String)jsonResponse ["type"];

                        // When login is successful refresh all the forms
                        FormCustodian.Instance.refreshForms ();

                    } else {
                        // Flags the login as still unchecked; invalidCompletion runs from the
                        // alert.
                        loginCheckNeeded = true;
                        AppUI.Instance.showSimpleAlert ("Login", "The credentials you have entered are incorrect. Please try again or tap 'Use Default License'.", invalidCompletion);
                    }

                    Console.WriteLine ("serverName: " + serverName);
                    Console.WriteLine ("login response: " + jsonResponse);

                } catch (Exception) {
                    AppUI.Instance.showError ("Login check returned invalid data");
                }
            }
        }

        /// <summary>
        /// Makes the cookie dictionary that is sent to the server.
        /// </summary>
        /// <returns>The cookie dictionary.</returns>
        public Dictionary<string, string> makeCookieDictionary ()
        {
            // Dictionary.Add throws on a duplicate key, so a portalValues key equal to any fixed
            // name below would make this throw.
            Dictionary<string, string> cookieDictionary = new Dictionary<string, string> ();
            cookieDictionary.Add ("User_License", UserLicense);
            cookieDictionary.Add ("User_Authcode", UserAuthcode);
            cookieDictionary.Add ("User_ID", SubUser);
            cookieDictionary.Add ("AA_app", AppConstants.appName);
            cookieDictionary.Add ("AA_app_version", settings.getAppVersion ());
            cookieDictionary.Add ("AA_archonapp_scheme", "1");

            // The iOS and Android checks are independent, and both send the same installationID.
            if (settings.RunningOnIOS) {
                cookieDictionary.Add ("iPad_ID", settings.getString ("installationID"));
                cookieDictionary.Add ("iPad_uuid", settings.getString ("installationID"));
                cookieDictionary.Add ("AA_ios_version", settings.getOSVersion ());
                cookieDictionary.Add ("AA_is_ipad", settings.RunningOnIPad ? "1" : "0");
                cookieDictionary.Add ("AA_is_iphone", settings.RunningOnIPhone ? "1" : "0");
            }

            if (settings.RunningOnAndroid) {
                cookieDictionary.Add ("AA_device_id", settings.getString ("installationID"));
                cookieDictionary.Add ("is_android", "1");
            }

            foreach (string key in portalValues.Keys) {
                string valueForKey = portalValues [key];
                cookieDictionary.Add (key, valueForKey);
            }


            return cookieDictionary;
        }

        /// <summary>
        /// Each entry becomes a cookie with path "/" on AppConstants.domain.
        /// </summary>
        public List<Cookie> makeCookieObjects ()
        {
            Dictionary<string, string> dict = makeCookieDictionary ();
            List<Cookie> theCookies = new List<Cookie> ();
            foreach (string key in dict.Keys) {
                string value = dict [key];
                Cookie cookie = new Cookie (key, value, "/", AppConstants.domain);
                theCookies.Add (cookie);
            }
            return theCookies;
        }

        public void storeCookies ()
        {
            Dictionary<string, string> headers = makeCookieDictionary ();
            cookieHandler.storeCookies (headers);
        }

        /// <summary>
        /// Returns the cookies from the cookiehandler
        /// </summary>
        /// <returns>The cookies header.</returns>
        public string getCookiesHeader ()
        {
            return cookieHandler.makeHeaderString ();
        }

        // -----------------------------------------------------
        // Static class methods - helpers 
        // -----------------------------------------------------

        /// <summary>
        /// Androids path to hang on to documents.
        /// </summary>
        /// <returns>The document folder.</returns>
        public static string getDocFolder ()
        {
            // FilesDir is app-private internal storage and is removed when the app is uninstalled.
            return Path.Combine (Android.App.Application.Context.FilesDir.Path, "documents");
        }

        /// <summary>
        /// Returns the path from the operating system to access application files
        /// </summary>
        /// <returns>The app folder.</returns>
        public static string getAppFolder ()
        {
            return Path.Combine (Android.App.Application.Context.FilesDir.Path, "application");
        }

        public static string getTempFolder ()
        {
            return Path.Combine (Android.App.Application.Context.FilesDir.Path, "tmp");
        }

        /// <summary>
        /// Checks the android network system to see if the network is available.
        /// </summary>
        /// <returns><c>true</c>, if network connection was haved, <c>false</c> otherwise.</returns>
        public static bool haveNetworkConnection ()
        {
            // ActiveNetworkInfo is null when there is no active network, for example in airplane
            // mode.
            ConnectivityManager connectivityManager = (ConnectivityManager) 
                                                     Application.Context.GetSystemService (Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            return (activeConnection != null) && (activeConnection.IsConnected);
        }

    }
}
