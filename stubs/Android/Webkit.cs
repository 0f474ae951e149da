// Stand-in for Android.Webkit: a WebView that loads file:// pages from disk and http(s) pages through the device
// network with the CookieManager's cookies, runs the page's inline scripts in Jint, then calls OnPageFinished;
// EvaluateJavascript answers JSON-encoded, as Android does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Jint;

namespace Android.Webkit
{
	public interface IValueCallback
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public enum MixedContentHandling { NeverAllow = 1 }

	public class WebSettings
	{
		/// <summary>
		/// Scripts run whether or not this is set, unlike Android, where JavaScript is off by
		/// default and a page runs none until it is turned on.
		/// </summary>
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
		public MixedContentHandling MixedContentMode { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }

		public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }

		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) { return false; }

		public class FileChooserParams : Java.Lang.Object
		{
			public static Android.Net.Uri[] ParseResult(int resultCode, Intent data)
			{
				return resultCode == (int)Android.App.Result.Ok && data?.Data != null ? new[] { data.Data } : null;
			}
		}
	}

	public class CookieManager
	{
		readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>>();

		public static CookieManager Instance { get; } = new CookieManager();

		static string Host(string url) { return url.Contains("://") ? new Uri(url).Host : url.Split('/')[0]; }

		/// <summary>
		/// The setting is dropped here and AcceptCookie always answers true, unlike Android, where
		/// AcceptCookie reports what was last set.
		/// </summary>
		public void SetAcceptCookie(bool accept) { }

		public bool AcceptCookie() { return true; }

		/// <summary>
		/// Fixed true here, where Android answers the per-view setting made through
		/// SetAcceptThirdPartyCookies.
		/// </summary>
		public bool AcceptThirdPartyCookies(WebView webView) { return true; }

		public void SetCookie(string url, string value)
		{
			string host = Host(url);
			if (!cookies.ContainsKey(host)) {
				cookies[host] = new Dictionary<string, string>();
			}
			// Only name=value is kept, so attributes such as Path, Domain and Expires are ignored
			// here, where Android applies them.
			string[] pair = value.Split(';')[0].Split('=', 2);
			cookies[host][pair[0].Trim()] = pair.Length > 1 ? pair[1] : "";
		}

		public string GetCookie(string url)
		{
			string host = Host(url);
			var matching = cookies.Where(c => host == c.Key || host.EndsWith("." + c.Key)).SelectMany(c => c.Value);
			// With no matching cookie this gives an empty string, where Android's GetCookie gives
			// null.
			return string.Join("; ", matching.Select(c => c.Key + "=" + c.Value));
		}
	}

	public class WebView : Android.Views.View
	{
		WebViewClient client;
		WebChromeClient chromeClient;
		Engine engine;
		string html = "";
		int loads;
		bool choosingFile;

		public WebView(Context context) : base(context) { }

		public WebSettings Settings { get; } = new WebSettings();

		public string Url { get; private set; }

		/// <summary>
		/// Does nothing here, where Android turns on remote debugging of the app's web views.
		/// </summary>
		public static void SetWebContentsDebuggingEnabled(bool enabled) { }

		public void SetWebViewClient(WebViewClient client) { this.client = client; }

		public void SetWebChromeClient(WebChromeClient client) { chromeClient = client; }

		internal string PageText
		{
			get {
				string text = Regex.Replace(html, "<(script|style|title)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, "<[^>]*>", " "), "\\s+", " ")).Trim();
			}
		}

		public void LoadUrl(string url)
		{
			Url = url;
			int load = ++loads;
			Interlocked.Increment(ref Looper.Busy);
			Task.Run(() => Fetch(url)).ContinueWith(page => Looper.Post(() => {
				Interlocked.Decrement(ref Looper.Busy);
				if (load == loads) {
					Show(url, page.Result);
				}
			}));
		}

		static string Fetch(string url)
		{
			try {
				var uri = new Uri(url);
				if (uri.IsFile) {
					return File.ReadAllText(uri.LocalPath);
				}
				var request = new HttpRequestMessage(HttpMethod.Get, uri);
				request.Headers.TryAddWithoutValidation("Cookie", CookieManager.Instance.GetCookie(url));
				return Android.Net.DeviceNetwork.SendAsync(request, CancellationToken.None).Result.Content.ReadAsStringAsync().Result;
			} catch (Exception e) {
				return "<p>Webpage not available: " + WebUtility.HtmlEncode(e.GetBaseException().Message) + "</p>";
			}
		}

		void Show(string url, string page)
		{
			html = page;
			engine = new Engine();
			engine.SetValue("__log", new Action<string>(message => Console.WriteLine("console: " + message)));
			engine.Execute("var console = { log: function () { __log(Array.prototype.map.call(arguments, String).join(' ')); } };");
			// Of the DOM, only document.getElementById: the loaded page's element with that id, or null.
			engine.SetValue("__tagOf", new Func<string, string>(id => Regex.Match(page, "<(\\w+)[^>]*\\sid=[\"']" + Regex.Escape(id) + "[\"']", RegexOptions.IgnoreCase).Groups[1].Value));
			engine.Execute("var document = { getElementById: function (id) { var tag = __tagOf(id); return tag ? { id: id, tagName: tag.toUpperCase() } : null; } };");
			foreach (Match script in Regex.Matches(page, "<script[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
				Run(script.Groups[1].Value);
			}
			client?.OnPageFinished(this, url);
		}

		void Run(string script)
		{
			try {
				engine.Execute(script);
			} catch (Exception e) {
				Console.WriteLine("console: Uncaught " + e.Message);
			}
		}

		/// <summary>Answers with the result JSON-encoded, "null" when it is undefined or the script throws.</summary>
		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			Looper.Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String(Evaluate(script))));
		}

		internal string Evaluate(string script)
		{
			try {
				var result = new Jint.Native.Json.JsonSerializer(engine).Serialize(engine.Evaluate(script));
				return result.IsUndefined() ? "null" : result.ToString();
			} catch (Exception e) {
				Console.WriteLine("console: Uncaught " + e.Message);
				return "null";
			}
		}

		/// <summary>The user follows a link: the client may take it, else the view loads it.</summary>
		internal void FollowLink(string url)
		{
			if (client == null || !client.ShouldOverrideUrlLoading(this, url)) {
				LoadUrl(url);
			}
		}

		/// <summary>The user taps the page's file input; a chooser that was never answered keeps further taps from opening another.</summary>
		internal void ChooseFile()
		{
			if (!choosingFile && Regex.IsMatch(html, "<input[^>]*type=[\"']file[\"']", RegexOptions.IgnoreCase)) {
				choosingFile = chromeClient != null && chromeClient.OnShowFileChooser(this, new FileCallback(this), new WebChromeClient.FileChooserParams());
			}
		}

		sealed class FileCallback : Java.Lang.Object, IValueCallback
		{
			readonly WebView view;

			public FileCallback(WebView view) { this.view = view; }

			public void OnReceiveValue(Java.Lang.Object value)
			{
				view.choosingFile = false;
				if (value?.Value is Java.Lang.Object[] files && files.Length > 0) {
					string onchange = Regex.Match(view.html, "<input[^>]*type=[\"']file[\"'][^>]*onchange=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
					view.engine.SetValue("__files", files.Select(f => f.ToString()).ToArray());
					view.Run("(function () { " + WebUtility.HtmlDecode(onchange) + " }).call({ files: __files });");
				}
			}
		}
	}
}
