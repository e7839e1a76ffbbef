using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

// The leaderboard server stand-in (stubs/LeaderboardServer) as a child process on a free 127.0.0.1 port; the game
// finds it through LEADERBOARD_URL, set before any test touches the game.
public static class LeaderboardServer
{
	static readonly int s_Port = FreePort();
	static Process s_Process;

	[ModuleInitializer]
	internal static void Init()
	{
		Environment.SetEnvironmentVariable("LEADERBOARD_URL", "http://127.0.0.1:" + s_Port);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// A new server, holding nothing yet.
	public static void Start()
	{
		Stop();
		string dll = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dll, "Game.slnx"))) dll = Path.GetDirectoryName(dll.TrimEnd('/'));
		dll = Path.Combine(dll, "stubs/LeaderboardServer/bin/Debug/net10.0/LeaderboardServer.dll");
		s_Process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + s_Port) { RedirectStandardOutput = true, UseShellExecute = false });
		s_Process.OutputDataReceived += (s, e) => { };
		s_Process.BeginOutputReadLine();
		for (int i = 0; i < 100; i++)
		{
			try { using (new TcpClient("127.0.0.1", s_Port)) return; }
			catch (SocketException) { Thread.Sleep(100); }
		}
		throw new InvalidOperationException("the leaderboard server did not start");
	}

	public static void Stop()
	{
		if (s_Process == null) return;
		try { s_Process.Kill(); s_Process.WaitForExit(); } catch (InvalidOperationException) { }
		s_Process = null;
	}

	// Runs frames, in real time too, until the condition holds (the HTTP answers come on other threads).
	public static bool FramesUntil(Func<bool> done, float seconds = 10f)
	{
		for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(2))
		{
			PlayerLoop.Frame();
			if (done()) return true;
		}
		return false;
	}
}
