// The "MainGame" scene: the race.
using UnityEngine;

public static partial class Scenes
{
	static void BuildMainGame()
	{
	}
}
