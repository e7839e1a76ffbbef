// The start's scenes: each builder makes that scene's objects as blank placeholders.
using System;
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		PlayerLoop.scenes["MainMenu"] = BuildMainMenu;
		PlayerLoop.scenes["MainGame"] = BuildMainGame;
		PlayerLoop.scenes["LevelEditor"] = BuildLevelEditor;
	}

	// A data file that ships with the game (src/Data), as the TextAsset the inspector would hand over.
	public static TextAsset Data(string name)
	{
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name))) { name = Path.GetFileNameWithoutExtension(name) };
	}
}
