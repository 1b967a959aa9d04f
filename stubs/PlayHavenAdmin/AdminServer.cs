// Stand-in for the PlayHaven admin web API (a sign-in service): a plain HTTP server on 127.0.0.1 at a free port. It serves
// the accounts (e-mail, password) and games it is started with, answering as the game's PlayHavenAPI asks:
//   POST {Endpoint}/account/auth, form fields email and password
//     -> {"response":{"identity_token":"..."}}, or {"error":"..."} for wrong credentials
//   GET {Endpoint}/account/game?auth={identity_token}
//     -> {"response":[{"working_title","application_os","app_token","app_secret"}, ...]}, or {"error":"..."} when not signed in
// A run points PlayHavenAPI.adminAPIEndpoint (an inspector field) at Endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace PlayHavenAdmin
{
	public sealed class Game
	{
		public string title;
		public string os;
		public string token;
		public string secret;

		public Game(string title, string os, string token, string secret)
		{
			this.title = title;
			this.os = os;
			this.token = token;
			this.secret = secret;
		}
	}

	public sealed class AdminServer : IDisposable
	{
		readonly Dictionary<string, string> accounts;
		readonly List<Game> games;
		readonly HashSet<string> identities = new HashSet<string>();
		readonly HttpListener listener;

		// the base URL of the API, without a closing slash
		public string Endpoint { get; private set; }

		public AdminServer(IDictionary<string, string> accounts, IEnumerable<Game> games)
		{
			this.accounts = new Dictionary<string, string>(accounts);
			this.games = new List<Game>(games);
			for (int attempt = 0; ; attempt++)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
					Endpoint = "http://127.0.0.1:" + port;
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (attempt == 9) throw;
				}
			}
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e) when (e is HttpListenerException || e is IOException)
				{
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			object body;
			int status = 200;
			if (path == "/account/auth" && request.HttpMethod == "POST")
			{
				string form;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					form = reader.ReadToEnd();
				}
				body = SignIn(HttpUtility.ParseQueryString(form));
			}
			else if (path == "/account/game" && request.HttpMethod == "GET")
			{
				body = ListGames(request.QueryString["auth"]);
			}
			else
			{
				status = 404;
				body = new Dictionary<string, object> { { "error", "Not found" } };
			}
			byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		object SignIn(System.Collections.Specialized.NameValueCollection form)
		{
			string email = form["email"], password = form["password"], known;
			if (email == null || password == null || !accounts.TryGetValue(email, out known) || known != password)
			{
				return new Dictionary<string, object> { { "error", "Invalid email or password" } };
			}
			string identity = Guid.NewGuid().ToString("N");
			lock (identities)
			{
				identities.Add(identity);
			}
			return new Dictionary<string, object> { { "response", new Dictionary<string, object> { { "identity_token", identity } } } };
		}

		object ListGames(string identity)
		{
			lock (identities)
			{
				if (identity == null || !identities.Contains(identity))
				{
					return new Dictionary<string, object> { { "error", "Not signed in" } };
				}
			}
			var list = new List<Dictionary<string, object>>();
			foreach (Game game in games)
			{
				list.Add(new Dictionary<string, object>
				{
					{ "working_title", game.title },
					{ "application_os", game.os },
					{ "app_token", game.token },
					{ "app_secret", game.secret },
				});
			}
			return new Dictionary<string, object> { { "response", list } };
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
