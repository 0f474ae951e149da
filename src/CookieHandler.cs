/*
 * Keeps a set of cookie name/value pairs and pushes each one into the WebView's shared
 * CookieManager for AppConstants.domain. It can also rebuild the last dictionary passed to
 * storeCookies as a single Cookie header string.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Webkit;

namespace SelleDor
{
    public class CookieHandler
    {
        /// <summary>
        /// Null until storeCookies runs. makeHeaderString treats a null dictionary and an empty one
        /// alike and returns "".
        /// </summary>
        private Dictionary<string, string> cookieVals;

        public CookieHandler()
        {
            cookieVals = null;
            CookieManager cm = CookieManager.Instance;
            cm.SetAcceptCookie(true);
            cm.AcceptCookie();
        }

        public void storeCookies(Dictionary<string, string> cookies)
        {
            // The caller's dictionary is held by reference. Later changes to it show up in
            // makeHeaderString but are not pushed to CookieManager.
            cookieVals = cookies;
            CookieManager cm = CookieManager.Instance;
            foreach (string cookieName in cookies.Keys)
            {
                string cookieVal = cookies[cookieName];
                cm.SetCookie(AppConstants.domain, cookieName + "=" + cookieVal);
            }
        }

        public String makeHeaderString()
        {
            string cookieHeader = null;
            if (cookieVals != null)
            {
                int numCount = cookieVals.Count;
                if (numCount > 0)
                {
                    string[] cList = new string[numCount];
                    Dictionary<string, string>.KeyCollection keys = cookieVals.Keys;
                    // Starts at -1 and is incremented before use, so the first entry gets index 0
                    // and no separator. For {a:1, b:2} the pieces are "a=1" and "; b=2", which
                    // join to "a=1; b=2".
                    int keyIndex = -1;
                    foreach (string cookieName in keys)
                    {
                        keyIndex++;
                        string cookieVal = cookieVals[cookieName];
                        string cookieEntry = String.Format("{0}{1}={2}", keyIndex > 0 ? "; " : "", cookieName, cookieVal);
                        cList[keyIndex] = cookieEntry;
                    }
                    cookieHeader = String.Concat(cList);
                }
            }
            if (cookieHeader == null)
            {
                cookieHeader = "";
            }
            return cookieHeader;
        }
    }
}
