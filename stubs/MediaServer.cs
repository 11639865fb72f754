// Stand-in for the game's media host and the promotion web service (servers that can't be had
// here): a small HTTP server on 127.0.0.1 over a folder. It serves the folder's files by path,
// answers "?action=GetMyAd" with the folder's ads.json, its picture links pointing at this
// server, and answers the connection check at "/".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class MediaServer
{
	public readonly string url;
	readonly string folder;
	readonly HttpListener listener = new HttpListener();

	public MediaServer(string folder)
	{
		this.folder = folder;
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			byte[] body = Answer(context.Request);
			if (body == null) context.Response.StatusCode = 404;
			else context.Response.OutputStream.Write(body);
			context.Response.Close();
		}
	}

	byte[] Answer(HttpListenerRequest request)
	{
		if (request.QueryString["action"] == "GetMyAd")
		{
			string list = Path.Combine(folder, "ads.json");
			if (!File.Exists(list)) return null;
			JsonArray ads = JsonNode.Parse(File.ReadAllText(list)).AsArray();
			foreach (JsonNode ad in ads) ad["ImageLink"] = url + (string)ad["ImageLink"];
			return Encoding.UTF8.GetBytes(ads.ToJsonString());
		}
		if (request.Url.AbsolutePath == "/") return Encoding.UTF8.GetBytes("ok");
		string path = Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/')));
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public void Stop()
	{
		listener.Stop();
	}
}
