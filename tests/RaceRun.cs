using System;
using System.IO;
using System.Linq;
using UnityEngine;

// A single-player race as the start runs it: host/race-input.txt fed line by line after Program.Boot. Start() goes
// through the menu to the start of the race (the "# race" line), Drive() the rest, to the results.
public static class RaceRun
{
	public static string[] Input()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
		return File.ReadAllLines(Path.Combine(dir, "host", "race-input.txt"));
	}

	public static void Start()
	{
		Program.Boot();
		foreach (string line in Input().TakeWhile(l => !l.StartsWith("# race"))) Program.Feed(line);
		WaitForStart();
	}

	// The countdown waits for the ghost from the server, which answers in real time: frames run until the race is on.
	public static void WaitForStart()
	{
		LeaderboardServer.FramesUntil(() => RaceMaster.Current != null && RaceMaster.Current.ships.Count > 0 && !Ship.pause, 30f);
	}

	public static void Drive()
	{
		foreach (string line in Input().SkipWhile(l => !l.StartsWith("# race"))) Program.Feed(line);
	}

	public static ShipController Ship { get { return RaceMaster.Current.ships[0]; } }
}
