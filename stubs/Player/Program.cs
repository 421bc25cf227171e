// Stand-in for the engine's player executable: loads the first scene, runs frames on the wall clock and takes typed commands from stdin.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;

static class Program
{
	static int Main()
	{
		Assembly.Load("SlotClient");
		EngineHost.RealTime = true;
		StartServerIfDown();
		BlockingCollection<string> lines = new BlockingCollection<string>();
		// When stdin ends, the reader queues quit, so closing input stops this player; a Unity
		// player ignores its standard input.
		Thread reader = new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.Add("quit"); });
		reader.IsBackground = true;
		reader.Start();
		EngineHost.LoadScene("Loading");
		string line;
		while (!EngineHost.QuitRequested)
		{
			if (!lines.TryTake(out line)) { EngineHost.RunFor(EngineHost.FrameTime); continue; }
			try { if (!Run(line.Trim())) break; }
			catch (Exception e) { Console.WriteLine("command failed: " + e.Message); }
		}
		EngineHost.Quit();
		return 0;
	}

	// The host's start also brings up the game server stand-in, in-process, when nothing answers on the setting's port.
	static void StartServerIfDown()
	{
		System.Text.Json.Nodes.JsonNode s = GameServer.Server.Setting(EngineHost.Root);
		if (s == null) return;
		try { using (var c = new System.Net.Sockets.TcpClient()) c.Connect((string)s["host"], (int)s["port"]); return; }
		catch (System.Net.Sockets.SocketException) { }
		GameServer.Server.StartFromSetting(s);
	}

	static float Seconds(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Run(string line)
	{
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		int last = arg.LastIndexOf(' '), first = arg.IndexOf(' ');
		switch (cmd)
		{
			case "": break;
			case "click": EngineHost.Click(arg); break;
			case "press": EngineHost.Press(arg.Substring(0, last), Seconds(arg.Substring(last + 1))); break;
			case "type":
				// PATH may hold spaces ("UI Root/…"): it is the longest front part that names an object.
				int cut = arg.Length;
				while (cut > 0 && EngineHost.Find(arg.Substring(0, cut)) == null) cut = arg.LastIndexOf(' ', cut - 1);
				if (cut <= 0) cut = first < 0 ? arg.Length : first;
				TypeInto(arg.Substring(0, cut), cut < arg.Length ? arg.Substring(cut + 1) : "");
				break;
			case "key": EngineHost.Key(arg); break;
			case "wait": EngineHost.RunFor(Seconds(arg)); break;
			case "dump": Console.Write(EngineHost.Dump(arg)); break;
			case "scene": Console.WriteLine(EngineHost.SceneName); break;
			case "open": EngineHost.Open(arg); break;
			case "gui": EngineHost.Gui(arg); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command " + cmd); break;
		}
		return true;
	}

	static void TypeInto(string path, string text)
	{
		GameObject g = EngineHost.Find(path);
		if (g == null && path == "keyboard") { if (!TouchScreenKeyboard.Type(text)) Console.WriteLine("no keyboard open"); return; }
		UIInput input = g == null ? null : g.GetComponent<UIInput>();
		if (input == null) { Console.WriteLine("no UIInput at " + path); return; }
		input.value = text;
		input.Submit();
	}
}
