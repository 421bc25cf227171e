// Stand-in for the game's server: starts its HTTP API and its socket on loopback ports, over the content in data/.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Server
	{
		public readonly State State;
		Http _http;
		Tcp _tcp;

		public Server(string dataDir = null)
		{
			State = new State(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
		}

		public void Start(int httpPort, int tcpPort, string host = "127.0.0.1")
		{
			if (State.SaveFile != null) AppDomain.CurrentDomain.ProcessExit += (o, e) => State.Save();
			_http = new Http(State, host, httpPort);
			_tcp = new Tcp(State, host, tcpPort);
		}

		public void Stop()
		{
			State.Save();
			if (_http != null) _http.Stop();
			if (_tcp != null) _tcp.Stop();
		}

		// The standalone server's and the Player's start: the setting's host and ports, the users kept from the last run.
		public static Server StartFromSetting(JsonNode s)
		{
			var server = new Server();
			server.State.Load(SaveFile);
			server.Start(new Uri((string)s["web"]).Port, (int)s["port"], (string)s["host"]);
			Console.WriteLine("game server stand-in on " + s["web"] + " and tcp " + s["host"] + ":" + s["port"]);
			return server;
		}

		// Where the standalone server and the Player's keep the users: beside the client's saved data.
		public static string SaveFile
		{
			get { return Path.Combine(UnityEngine.EngineHost.DataPath, "gameserver-users.json"); }
		}

		// The setting file Resources/Config/server.json of the project root (EngineHost.Root), or null.
		public static JsonNode Setting(string root)
		{
			string f = Path.Combine(root, "Resources", "Config", "server.json");
			return File.Exists(f) ? JsonNode.Parse(File.ReadAllText(f)) : null;
		}
	}
}
