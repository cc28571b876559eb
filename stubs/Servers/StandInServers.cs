// Stand-in for the launcher's three servers: the update server and the WordPress blog on one HTTP port,
// the game server on a TCP port, all on 127.0.0.1 only, serving the files under data/.
// The HTTP port is named localhost, which Windows lets a user listen on without administrator rights.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ImprisonedLauncher.Servers;

public static class StandInServers
{
	private static readonly string _dataPath = Path.Combine(AppContext.BaseDirectory, "data");

	// Starts the servers and gives the settings.json that points the launcher at them
	public static string Start(int httpPort, int gamePort)
	{
		// The game itself is not rebuilt: its build is the placeholder under data/client
		string clientZipPath = Path.Combine(_dataPath, "update", "game", "client.zip");
		File.Delete(clientZipPath);
		ZipFile.CreateFromDirectory(Path.Combine(_dataPath, "client"), clientZipPath);

		HttpListener httpListener = new HttpListener();
		httpListener.Prefixes.Add($"http://localhost:{httpPort}/");
		httpListener.Start();
		_ = Task.Run(async () =>
		{
			while (true) Answer(await httpListener.GetContextAsync());
		});

		TcpListener gameListener = new TcpListener(IPAddress.Loopback, gamePort);
		gameListener.Start();
		_ = Task.Run(async () =>
		{
			while (true) (await gameListener.AcceptTcpClientAsync()).Close();
		});

		string url = $"http://localhost:{httpPort}/";
		return JsonSerializer.Serialize(
			new { UpdateServerUrl = url, BlogUrl = url, GameServerHost = "127.0.0.1", GameServerPort = gamePort },
			new JsonSerializerOptions { WriteIndented = true });
	}

	private static void Answer(HttpListenerContext context)
	{
		try
		{
			string path = context.Request.Url!.AbsolutePath.TrimStart('/');
			string filePath = Path.Combine(_dataPath, "update", path);
			byte[]? body = path == "wp-json/wp/v2/posts"
				? Posts(int.Parse(context.Request.QueryString["per_page"] ?? "10"))
				: File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
			context.Response.StatusCode = body == null ? 404 : 200;
			context.Response.ContentLength64 = body?.Length ?? 0;
			context.Response.OutputStream.Write(body);
		}
		catch (Exception)
		{
			// The client went away, e.g. after reading the headers alone
		}

		context.Response.Close();
	}

	// The newest posts first, at most perPage of them
	private static byte[] Posts(int perPage)
	{
		JsonArray posts = JsonNode.Parse(File.ReadAllText(Path.Combine(_dataPath, "posts.json")))!.AsArray();
		return JsonSerializer.SerializeToUtf8Bytes(posts.OrderByDescending(post => (string?)post!["date"]).Take(perPage).ToList());
	}
}
