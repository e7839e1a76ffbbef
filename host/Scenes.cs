// The start's scenes: each builder makes that scene's objects as blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		PlayerLoop.scenes["MainMenu"] = BuildMainMenu;
	}

	static void BuildMainMenu()
	{
	}
}
