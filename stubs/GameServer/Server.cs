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

		// Where the standalone server and the Player's keep the users: beside the client's saved data.
		public static string SaveFile
		{
			get { return Path.Combine(Environment.GetEnvironmentVariable("SLOTCLIENT_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SlotClient"), "gameserver-users.json"); }
		}

		// The setting file Resources/Config/server.json, looked for from dir upwards.
		public static JsonNode Setting(string dir)
		{
			for (; dir != null; dir = Path.GetDirectoryName(dir))
			{
				string f = Path.Combine(dir, "Resources", "Config", "server.json");
				if (File.Exists(f)) return JsonNode.Parse(File.ReadAllText(f));
			}
			return null;
		}
	}
}
