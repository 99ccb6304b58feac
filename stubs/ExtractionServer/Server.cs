// Stand-in for the extraction server (see Program.cs): HTTP routing and Basic authentication on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ExtractionServer
{
	public class Server : IDisposable
	{
		public static string DefaultDataFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extractions");

		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Extraction> extractions;
		readonly string expectedAuthorization;
		static readonly Encoding Utf8 = new UTF8Encoding(false);

		public string Url { get; private set; }

		/// <summary>With a user, every request must carry that user's Basic credentials.</summary>
		public Server(string dataFolder, string user = null, string password = null)
		{
			extractions = Extraction.LoadAll(dataFolder);
			if (user != null) expectedAuthorization = "Basic " + Convert.ToBase64String(Utf8.GetBytes(user + ":" + password));
		}

		public void Start(int port)
		{
			Url = $"http://127.0.0.1:{port}/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		public void Dispose() => listener.Close();

		void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}

				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			var response = context.Response;
			int status;
			string body;
			try
			{
				(status, body) = Answer(context.Request, response);
			}
			catch (Exception e)
			{
				(status, body) = (500, e.ToString());
			}

			try
			{
				var bytes = Utf8.GetBytes(body);
				response.StatusCode = status;
				response.ContentType = body.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
			catch (Exception)
			{
				response.Abort(); // the client went away
			}
		}

		(int, string) Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			if (expectedAuthorization != null && request.Headers["Authorization"] != expectedAuthorization)
			{
				response.AddHeader("WWW-Authenticate", "Basic realm=\"ExtractionServer\"");
				return (401, "Unauthorized");
			}

			if (request.HttpMethod != "GET") return (405, "Only GET is served.");

			var path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
			var query = ParseQuery(request.Url.Query);
			query.TryGetValue("name", out var name);
			Extraction extraction = null;
			if (name != null) extractions.TryGetValue(name, out extraction);
			if (path.Length >= 3 && path[0] == "config" && path[1] == "extractions") extractions.TryGetValue(path[2], out extraction);

			switch (string.Join("/", path.Length >= 3 ? path.Take(2).Concat(new[] { "*" }).Concat(path.Skip(3)) : path))
			{
				case "CurrentVersion":
					return (200, typeof(Server).Assembly.GetName().Version.ToString());
				case "config/extractions":
					query.TryGetValue("destinationType", out var destinationType);
					var list = extractions.Values.Where(e => destinationType == null || e.DestinationType == destinationType).Select(e => e.Summary());
					return Json(new Dictionary<string, object> { ["extractions"] = list.ToArray() });
				case "config/extractions/*/result-columns":
					return extraction == null ? NotFound(path[2]) : Json(new Dictionary<string, object> { ["columns"] = extraction.Columns });
				case "config/extractions/*/parameters":
					return extraction == null ? NotFound(path[2]) : Json(extraction.ParameterCategories());
				case "status":
					query.TryGetValue("timestamp", out var timestamp);
					var state = extraction?.State(timestamp);
					return state == null ? NotFound($"{name} run {timestamp}") : (200, state);
				case "":
					if (extraction == null) return NotFound(name);
					try
					{
						var rows = extraction.Run(query.Where(pair => pair.Key != "name"), out var runTimestamp);
						response.AddHeader("X-XU-Timestamp", runTimestamp);
						return (200, rows);
					}
					catch (ArgumentException e)
					{
						return (400, e.Message);
					}
				default:
					return (404, "Not found: " + request.Url.AbsolutePath);
			}
		}

		static (int, string) NotFound(string what) => (404, "Not found: " + what);

		static (int, string) Json(object value) => (200, new JavaScriptSerializer().Serialize(value));

		/// <summary>Unescapes like the client escapes (Uri.EscapeUriString), so '+' stays '+'.</summary>
		static Dictionary<string, string> ParseQuery(string query)
		{
			var result = new Dictionary<string, string>();
			foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var split = pair.IndexOf('=');
				var key = Uri.UnescapeDataString(split < 0 ? pair : pair.Substring(0, split));
				result[key] = split < 0 ? "" : Uri.UnescapeDataString(pair.Substring(split + 1));
			}

			return result;
		}
	}
}
