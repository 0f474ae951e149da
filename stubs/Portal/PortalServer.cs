// Small working replacement for the portal server: answers the app's pages under any prefix (/PHP, /BETA) from
// its data folder and the request's cookies, and logs each request (method, host, path, license cookie).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Portal
{
	public static class PortalServer
	{
		public static readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();

		public static HttpListener Start(int port, string dataFolder)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(async () => {
				while (listener.IsListening) {
					HttpListenerContext context = await listener.GetContextAsync();
					_ = Task.Run(() => Answer(context, dataFolder));
				}
			});
			return listener;
		}

		static Dictionary<string, string> Cookies(HttpListenerRequest request)
		{
			var cookies = new Dictionary<string, string>();
			foreach (string cookie in (request.Headers["Cookie"] ?? "").Split(';', ',')) {
				string[] pair = cookie.Split('=', 2);
				cookies.TryAdd(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : "");
			}
			return cookies;
		}

		static void Answer(HttpListenerContext context, string data)
		{
			HttpListenerRequest request = context.Request;
			Dictionary<string, string> cookies = Cookies(request);
			cookies.TryGetValue("User_License", out string license);
			string line = string.Format("{0} {1} {2} license={3}", request.HttpMethod, request.Headers["X-Forwarded-Host"] ?? request.Url.Host, request.Url.PathAndQuery, license);
			Log.Enqueue(line);
			Console.WriteLine(line);
			string type = "text/html";
			string body;
			try {
				body = Page(request, cookies, data, ref type);
			} catch (FileNotFoundException) {
				body = null;
			}
			context.Response.StatusCode = body == null ? 404 : 200;
			context.Response.ContentType = type + "; charset=utf-8";
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "<p>Not found</p>");
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static string Page(HttpListenerRequest request, Dictionary<string, string> cookies, string data, ref string type)
		{
			string forms = Path.Combine(data, "forms");
			switch (request.Url.Segments.Last()) {
			case "check_login.php":
				type = "application/json";
				var account = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(Path.Combine(data, "accounts.json")))
					.FirstOrDefault(a => a["license"] == cookies.GetValueOrDefault("User_License") && a["authcode"] == cookies.GetValueOrDefault("User_Authcode") && a["user"] == cookies.GetValueOrDefault("User_ID", ""));
				return account == null ? "{\"valid\":0}" : JsonSerializer.Serialize(new { valid = 1, type = account["type"] });
			case "enumerate_forms.php":
				type = "application/json";
				return JsonSerializer.Serialize(Directory.GetFiles(forms, "*.html").OrderBy(f => f).Select(Describe));
			case "form.php":
				if (request.QueryString["mode"] == "visitor_signin_form") {
					return Template(data, "visitor_signin_form", cookies, "");
				}
				return File.ReadAllText(FormFile(forms, request.QueryString["local_csv_filename"]));
			case "download_forms.php":
				if (request.QueryString["csv_filename"] != null) {
					return File.ReadAllText(FormFile(forms, request.QueryString["csv_filename"]));
				}
				var links = Directory.GetFiles(forms, "*.html").OrderBy(f => f).Select(Describe).Select(form => string.Format("<li><a href='archonapp://{0}'>{1}</a></li>",
					WebUtility.HtmlEncode(JsonSerializer.Serialize(new Dictionary<string, string> { { "function", "downloadForm" }, { "csv_filename", (string)form["filename"] } })), WebUtility.HtmlEncode((string)form["title"])));
				return Template(data, "download_forms", cookies, string.Concat(links));
			case "assignments.php":
			case "upload_form_binder.php":
			case "hr_commander_clock_in.php":
				return Template(data, Path.GetFileNameWithoutExtension(request.Url.Segments.Last()), cookies, "");
			default:
				return null;
			}
		}

		static string FormFile(string forms, string csvFileName)
		{
			return Path.Combine(forms, Path.GetFileNameWithoutExtension(Path.GetFileName(csvFileName ?? "")) + ".html");
		}

		static Dictionary<string, object> Describe(string file)
		{
			string html = File.ReadAllText(file);
			string name = Path.GetFileNameWithoutExtension(file);
			return new Dictionary<string, object> {
				{ "name", name },
				{ "title", Regex.Match(html, "<title>(.*?)</title>").Groups[1].Value },
				{ "description", Regex.Match(html, "<meta name=\"description\" content=\"(.*?)\"").Groups[1].Value },
				{ "filename", name + ".csv" },
				{ "html_timestamp", new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds() },
				{ "is_dashboard", Regex.IsMatch(html, "<meta name=\"is_dashboard\" content=\"1\"") ? 1 : 0 },
			};
		}

		/// <summary>A page from the data folder, saying whom it serves: {license} and {user} from the cookies.</summary>
		static string Template(string data, string page, Dictionary<string, string> cookies, string list)
		{
			return File.ReadAllText(Path.Combine(data, "pages", page + ".html"))
				.Replace("{license}", WebUtility.HtmlEncode(cookies.GetValueOrDefault("User_License", "")))
				.Replace("{user}", WebUtility.HtmlEncode(cookies.GetValueOrDefault("User_ID", "")))
				.Replace("{list}", list);
		}
	}
}
