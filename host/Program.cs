// The start: runs the game as the Unity player would. Builds the first scene, runs the frames, feeds controller
// presses read from standard input and prints what the screen shows (committed text, the menu screen, the log).
//
// Input, one command a line (pad 1 unless a line starts with P2..P4):
//   O | U | Y | A | UP | DOWN | LEFT | RIGHT | ...   press and release a button (an OuyaButton name)
//   P2 O                                              the same on pad 2 (the pad joins when first used)
//   hold UP 1.5                                       hold a button for 1.5 seconds
//   hold O+DpadRight 0.5                              hold several buttons at once (joined by '+')
//   wait 2                                            let 2 seconds pass
//   type Ace                                          the text the next on-screen keyboard closes with
//   # ...                                             a comment
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	static int s_LastStatus = int.MinValue;
	static bool s_RealTime;
	static Dictionary<tk2dTextMesh, string> s_Shown = new Dictionary<tk2dTextMesh, string>();

	public static int Main(string[] args)
	{
		// As the player runs, frames keep pace with the clock, so the server's answers come in the time they take.
		s_RealTime = true;
		Boot();
		string line;
		while ((line = Console.In.ReadLine()) != null) Feed(line);
		Wait(1f);
		PlayerLoop.Quit();
		return 0;
	}

	// A new run of the player on the first scene, "MainMenu".
	public static void Boot()
	{
		PlayerLoop.Reset();
		OuyaInput.ResetPads();
		s_LastStatus = int.MinValue;
		s_Shown.Clear();
		Scenes.Register();
		tk2dTextMesh.onCommit = Print;
		OuyaInput.SetConnected(OuyaPlayer.player1, true, "Controller 1");
		Application.LoadLevel("MainMenu");
		Wait(0.5f);
	}

	public static void Feed(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		OuyaPlayer player = OuyaPlayer.player1;
		if (words[0].Length == 2 && words[0][0] == 'P' && char.IsDigit(words[0][1]))
		{
			player = (OuyaPlayer)(words[0][1] - '0');
			OuyaInput.SetConnected(player, true, "Controller " + words[0][1]);
			words = words[1..];
		}
		switch (words[0])
		{
			case "wait": Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
			case "type": TouchScreenKeyboard.typed.Enqueue(string.Join(" ", words, 1, words.Length - 1)); break;
			case "hold": Press(player, words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)); break;
			default: Press(player, words[0], 0.1f); break;
		}
	}

	// Holds the buttons (names joined by '+') together for the time, then lets them go.
	static void Press(OuyaPlayer player, string names, float seconds)
	{
		List<OuyaButton> buttons = new List<OuyaButton>();
		foreach (string name in names.Split('+'))
		{
			OuyaButton button;
			if (!Enum.TryParse(name, true, out button)) { Console.WriteLine("? unknown button " + name); return; }
			buttons.Add(button);
		}
		foreach (OuyaButton button in buttons) OuyaInput.SetButton(player, button, true);
		Wait(seconds);
		foreach (OuyaButton button in buttons) OuyaInput.SetButton(player, button, false);
		Wait(0.4f);
	}

	// Lets time pass frame by frame, printing the menu screen whenever it changes.
	public static void Wait(float seconds)
	{
		for (float end = Time.realtimeSinceStartup + seconds; Time.realtimeSinceStartup < end;)
		{
			PlayerLoop.Frame();
			if (s_RealTime) System.Threading.Thread.Sleep((int)(PlayerLoop.frameTime * 1000f));
			GameManager gm = GameManager.Current;
			if (gm != null && gm.gameStatus != s_LastStatus)
			{
				s_LastStatus = gm.gameStatus;
				Console.WriteLine("== screen " + s_LastStatus + " ==");
			}
		}
	}

	// Text as it is committed, once a change.
	static void Print(tk2dTextMesh mesh)
	{
		string shown;
		if (s_Shown.TryGetValue(mesh, out shown) && shown == mesh.text) return;
		s_Shown[mesh] = mesh.text;
		Console.WriteLine("[" + Path(mesh.transform) + "] " + (mesh.text ?? "").Replace("\n", " | "));
	}
	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
