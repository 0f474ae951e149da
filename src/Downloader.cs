/*
 * Downloads server responses for the app, either saving the body to a file or returning it as a
 * string or parsed JSON object. Every request is a POST sent through one static HttpClient whose
 * native handler shares a cookie store, and the app state's cookies are loaded into that store
 * before each call. downloadJObjectAsync builds on downloadStringAsync. Failures are logged and
 * reported as false or null rather than thrown. downloadForm builds a form-download address from a
 * CSV file name and hands it to downloadFileAsync.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using System.Threading.Tasks;

using System.Collections.Generic;

using System.IO;
using System.Text;

using Newtonsoft.Json.Linq;

using ModernHttpClient;
using System.Net.Http.Headers;
namespace SelleDor
{
    public class Downloader
    {
        // Only certificates that validate without errors are accepted.
        public static bool CertificateValidationCallBack(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Shared by every Downloader instance, so cookies set for one request stay in the handler
        /// for later requests.
        /// </summary>
        static NativeCookieHandler cookieHandler = new NativeCookieHandler();
        /// <summary>
        /// The two false arguments are passed to the native handler's constructor together with the
        /// shared cookie handler.
        /// </summary>
        static HttpClient client = new HttpClient(new NativeMessageHandler(false, false, cookieHandler));

        /// <summary>
        /// Sends a POST to uri and streams the response body into dest, creating dest's directory
        /// first; returns true only if the copy finishes and dest exists, and false on any logged
        /// failure.
        /// </summary>
        public async Task<bool> downloadFileAsync(Uri uri, string dest)
        {
            var app_state = AppState.Instance;

            try {

                // ServicePointManager settings are process-wide, so each call sets them again to
                // TLS 1.2 and the callback before its request.
                ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallBack;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


                try
                {
                    // Cookies go into the shared handler's store and are also sent as an explicit
                    // Cookie header built from the app state.
                    var newCookies = app_state.makeCookieObjects();
                    cookieHandler.SetCookies(newCookies);
                    var message = new HttpRequestMessage(HttpMethod.Post, uri);
                    message.Headers.Add("Cookie", app_state.getCookiesHeader());

                    // EnsureSuccessStatusCode throws on non-2xx and ends up in the inner catch,
                    // which returns false.
                    var stream = await (await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead))
                        .EnsureSuccessStatusCode()
                        .Content.ReadAsStreamAsync();
                    // Save errors are reported separately from request errors, but both return
                    // false.
                    try {
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        using (var fileStream = File.Create(dest))
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                await stream.CopyToAsync(fileStream);
                                fileStream.Dispose();
                            }
                        }
                    }
                    catch ( Exception e ) {
                        Console.WriteLine("Error saving file {0}: '{1}'", dest, e);
                        return false;
                    }
                }
                catch ( Exception e ) {
                    Console.WriteLine("Error in async download: '{0}'", e);
                    return false;
                }

            }
            catch (WebException e)
            {
                // Everything inside the inner try is already caught there, so this handler only
                // covers the two ServicePointManager lines.
                Console.WriteLine("Error downloading file {0}: '{1}'", uri, e);
                return false;
            }

            if (File.Exists(dest))
            {
                return true;
            }
            return false;
        }

        // Attempt to download a file and return the resulting string
        // If unsuccessful this will return null
        public async Task<string> downloadStringAsync(Uri uri) {

            var app_state = AppState.Instance;
            // Stays null on every failure path, so callers test for null rather than catching.
            string result = null;

            try {

                ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallBack;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


                try
                {
                    var newCookies = app_state.makeCookieObjects();
                    cookieHandler.SetCookies(newCookies);
                    var message = new HttpRequestMessage(HttpMethod.Post, uri);
                    message.Headers.Add("Cookie", app_state.getCookiesHeader());

                    // ResponseHeadersRead makes SendAsync return once the headers arrive, so the
                    // body is read from the stream instead of being buffered first.
                    var stream = await (await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead))
                        .EnsureSuccessStatusCode()
                        .Content.ReadAsStreamAsync();
                    try {
                        // The body is always decoded as UTF-8.
                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            result = await reader.ReadToEndAsync();
                        }
                    }
                    catch ( Exception e ) {
                        Console.WriteLine("Error retrieving downloaded data: '{0}'", e);
                        return result;
                    }
                }
                catch ( Exception e ) {
                    Console.WriteLine("Error in async string download: '{0}'", e);
                    return result;
                }

            }
            catch (WebException e)
            {
                Console.WriteLine("Error downloading {0}: '{1}'", uri, e);
                return result;
            }

            return result;
        }
        // Attempt to download a file and parse into JSON into a JObject
        // If unsuccessful this will return null
        public async Task<JObject> downloadJObjectAsync(Uri uri) {
            // Null comes back from a failed download or from text that is not a JSON object; parse
            // errors are shown in the UI rather than only logged.
            string data = await downloadStringAsync(uri);
            if (data != null)
            {
                try {
                    return JObject.Parse(data);
                }
                catch ( Exception e ) {
                    AppUI.Instance.showError("Error parsing downloaded JSON: " + e);
                }
            }
            return null;
        }

        //! static download methods that operate on the form and document lists..
        public static void downloadForm ( string csvFileName, TaskDetails task )
        {
            var app_state = AppState.Instance;
            // Saved as the requested form's HTML file in the forms folder.
            string dest = FormCustodian.Instance.pathToForm(Path.GetFileNameWithoutExtension(csvFileName));
            // The server script called with the csv_filename and do_log2 query parameters below.
            string path = "download_forms.php";

            var parms = new Dictionary<string, string>();
            parms.Add("csv_filename", csvFileName);
            parms.Add("do_log2", "true");

            // serverPath joins the script name and parameters into the full address.
            Uri uri = new Uri(app_state.serverPath(path, parms));

            Downloader dl = new Downloader();

            // The task from downloadFileAsync is not awaited here.
            dl.downloadFileAsync(uri, dest);
        }
    }
}
