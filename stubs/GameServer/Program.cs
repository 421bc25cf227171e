// Stand-in for the game's server: serves on the host and ports that Resources/Config/server.json names.
using System;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			JsonNode s = Server.Setting(UnityEngine.EngineHost.Root);
			if (s == null) { Console.Error.WriteLine("Resources/Config/server.json not found"); return 1; }
			Server server = Server.StartFromSetting(s);
			var done = new ManualResetEvent(false);
			Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (o, e) => done.Set();
			done.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
