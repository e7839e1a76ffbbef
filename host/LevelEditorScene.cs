// The "LevelEditor" scene: the track editor.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers the track sections first, because the TrackSection lookups that fill the creator's
	/// prefab fields below depend on that order. It then builds everything under one TrackEditor
	/// root and wires the TrackCreator to it.
	/// </summary>
	static void BuildLevelEditor()
	{
		RegisterTrackSections();

		// TrackCreator finds StartText beside it (its parent is the scene root, destroyed on the way back to the menu).
		Transform root = Scene.Make("TrackEditor").transform;
		// Making the child path first creates StartText with no components. The next call finds
		// that object and adds its text mesh, since Make only adds a component the object lacks.
		Scene.Make(root, "StartText/StartTextBackground", typeof(FourVertexGradient));
		Scene.Make(root, "StartText", typeof(tk2dTextMesh));

		// TrackCreator sits under the same root as StartText, so the two are siblings.
		TrackCreator creator = Scene.Add<TrackCreator>(root, "TrackCreator");
		Transform c = creator.transform;
		Scene.Make(c, "TrackTitle", typeof(tk2dTextMesh));
		Scene.Make(c, "OnTrackAssetParent");
		creator.observedPlayer = OuyaPlayer.player1;
		// A public string of a scene's component starts as "".
		creator.trackName = "";
		creator.xCount = 10;
		// The grid slot is a prefab taken out of the scene; the field holds its sprite, not the
		// object.
		creator.empty = Scene.Prefab("Grid Slot", go => go.AddComponent<tk2dSprite>()).GetComponent<tk2dSprite>();
		// Maps each entry of TrackSectionPieces through TrackSection, so allObjects keeps that
		// list's order and length.
		creator.allObjects = Array.ConvertAll(TrackSectionPieces, TrackSection);
		creator.waypoint = TrackSection("DefaultWaypoint");
		creator.onTrackAssetPrefab = TrackSection("OnTrackAsset");
		creator.trackCollectibleAssetPrefab = TrackSection("ZTrackCollectible");
		GameObject start = Scene.Make(c, "StartSprite");
		TrackStartLine(start);
		creator.startSprite = start;
		creator.fontData = new tk2dFontData();

		// The piece palette slides in with its parent.
		creator.prefabsBackground = Scene.Add<tk2dSprite>(root, "Palette/Background");
		creator.prefabParent = Scene.Make(root, "Palette/Pieces").transform;

		// The controls help (found by path too) and the helper line.
		Transform ui = Scene.Make(root, "UI2").transform;
		// ControlsHelp is made bare here; every later path under ui that starts with it reuses
		// this object.
		creator.controlsHelp = Scene.Make(ui, "ControlsHelp").transform;
		Scene.Make(ui, "ControlsHelp/Arrows/ArrowsText", typeof(tk2dTextMesh));
		creator.greenButtonText = Scene.Add<tk2dTextMesh>(ui, "ControlsHelp/Green/GreenText");
		creator.blueButtonText = Scene.Add<tk2dTextMesh>(ui, "ControlsHelp/Blue/BlueText");
		creator.yellowButtonText = Scene.Add<tk2dTextMesh>(ui, "ControlsHelp/Yellow/YellowText");
		creator.redButtonText = Scene.Add<tk2dTextMesh>(ui, "ControlsHelp/Red/RedText");
		creator.sidewaysArrowText = Scene.Add<tk2dTextMesh>(ui, "ControlsHelp/Sideways/SidewaysText");
		creator.helpText = Scene.Add<tk2dTextMesh>(ui, "Help/HelpText");
		creator.waypointCounter = Scene.Add<tk2dTextMesh>(ui, "WaypointCounter");

		creator.originalCamera = Scene.Add<Camera>(root, "Main Camera");
		GameCamera second = Scene.Add<GameCamera>(root, "SecondaryCamera");
		Transform s = second.transform;
		// The secondary camera's Camera is switched off at once, leaving Main Camera the one
		// enabled camera made here.
		s.gameObject.AddComponent<Camera>().enabled = false;
		creator.secondaryCamera = second;
		// The close-up's button hints: each text sits on its button sprite.
		Scene.Make(s, "ArrowsVert/VertText", typeof(tk2dTextMesh));
		Scene.Make(s, "ArrowsVert", typeof(tk2dSprite));
		creator.greenButtonTextMini = EditorMiniText(s, "GreenMini");
		creator.blueButtonTextMini = EditorMiniText(s, "BlueMini");
		creator.yellowButtonTextMini = EditorMiniText(s, "YellowMini");
		creator.redButtonTextMini = EditorMiniText(s, "RedMini");
		creator.sidewaysArrowTextMini = EditorMiniText(s, "SidewaysMini");
		creator.r1L1ButtonTextMini = EditorMiniText(s, "ButtonR1");
		// ButtonL1 hangs under ButtonR1, whose sprite and text the call above made.
		Scene.Make(s, "ButtonR1/ButtonL1", typeof(tk2dSprite));
		Scene.Make(s, "TrackCollectibleTooltip/TooltipText", typeof(tk2dTextMesh));
		Scene.Make(s, "TrackCollectibleTooltip/TooltipBackground", typeof(tk2dSprite));
	}

	/// <summary>
	/// Makes a sprite object named after the button under the camera and a text mesh at button/Text
	/// beneath it, and returns the text. For example, GreenMini gives a GreenMini sprite and
	/// GreenMini/Text.
	/// </summary>
	static tk2dTextMesh EditorMiniText(Transform camera, string button)
	{
		Scene.Make(camera, button, typeof(tk2dSprite));
		return Scene.Add<tk2dTextMesh>(camera, button + "/Text");
	}
}
