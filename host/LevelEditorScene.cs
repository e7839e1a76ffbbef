// The "LevelEditor" scene: the track editor.
using UnityEngine;

public static partial class Scenes
{
	static void BuildLevelEditor()
	{
	}
}
