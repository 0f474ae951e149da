// Stand-in for Android.Net, ModernHttpClient and Xamarin.Insights, over the device network: every request goes
// to the portal replacement at the setting PORTAL_ADDRESS, so no request leaves this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string uri;

		Uri(string uri) { this.uri = uri; }

		public static Uri FromFile(Java.IO.File file) { return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri); }

		public static Uri Parse(string uri) { return new Uri(uri); }

		public string Path { get { return new System.Uri(uri).LocalPath; } }

		public override string ToString() { return uri; }
	}

	public class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// Always true here, while Android reports the network's actual state.
		/// </summary>
		public bool IsConnected { get { return true; } }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		/// <summary>
		/// Never null here, while Android gives null when no network is active.
		/// </summary>
		public NetworkInfo ActiveNetworkInfo { get { return new NetworkInfo(); } }
	}

	/// <summary>The device's network: sends each request to the portal replacement, keeping its path and query.</summary>
	static class DeviceNetwork
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });

		public static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancel)
		{
			string portal = Environment.GetEnvironmentVariable("PORTAL_ADDRESS") ?? "http://127.0.0.1:8808";
			var forwarded = new HttpRequestMessage(request.Method, portal.TrimEnd('/') + request.RequestUri.PathAndQuery) { Content = request.Content };
			foreach (var header in request.Headers) {
				forwarded.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			forwarded.Headers.TryAddWithoutValidation("X-Forwarded-Host", request.RequestUri.Host);
			Interlocked.Increment(ref Android.OS.Looper.Busy);
			try {
				HttpResponseMessage response = await client.SendAsync(forwarded, cancel).ConfigureAwait(false);
				await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
				response.RequestMessage = request;
				return response;
			} finally {
				Interlocked.Decrement(ref Android.OS.Looper.Busy);
			}
		}
	}
}

namespace ModernHttpClient
{
	public class NativeCookieHandler
	{
		internal readonly CookieContainer Cookies = new CookieContainer();

		public void SetCookies(IEnumerable<Cookie> cookies)
		{
			foreach (Cookie cookie in cookies) {
				Cookies.Add(cookie);
			}
		}
	}

	/// <summary>Sends through the device network, with the cookie handler's cookies for the request's host.</summary>
	public class NativeMessageHandler : HttpMessageHandler
	{
		readonly NativeCookieHandler cookieHandler;

		public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification, NativeCookieHandler cookieHandler = null)
		{
			this.cookieHandler = cookieHandler;
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			string cookies = cookieHandler?.Cookies.GetCookieHeader(request.RequestUri);
			if (!string.IsNullOrEmpty(cookies)) {
				request.Headers.TryAddWithoutValidation("Cookie", cookies);
			}
			return Android.Net.DeviceNetwork.SendAsync(request, cancellationToken);
		}
	}
}

namespace Xamarin
{
	/// <summary>Stand-in for the analytics service: nothing is sent.</summary>
	public static class Insights
	{
		public static void Initialize(string apiKey, Android.Content.Context context, bool startNewSession) { }
	}
}
