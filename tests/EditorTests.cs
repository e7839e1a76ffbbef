using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The track editor: a track built from pieces, waypoints, an on-track asset and a collectible, saved, deleted, loaded.
public class EditorTests : PlayerTest
{
	// The player opens the editor from the menu's "LevelEditor" option, open in the full game only.
	static TrackCreator OpenEditor()
	{
		BuyFullGame();
		Program.Boot();
		MainMenu menu = (MainMenu)Object.FindObjectOfType(typeof(MainMenu));
		Feed("O; wait 5");
		Assert.Equal(2, GameManager.Current.gameStatus);
		for (int i = 0; i < 10 && menu.currentButton.name != "LevelEditor"; i++) Program.Feed("DOWN");
		Feed("O; wait 3");
		Assert.NotNull(TrackCreator.Current);
		return TrackCreator.Current;
	}

	// The game threw nothing on the way.
	static void NoErrors() { Assert.Empty(PlayerLoop.exceptions); }

	static void Feed(string lines) { foreach (string line in lines.Split(';')) Program.Feed(line); }

	// New track (R1); pieces: Straight (the start) at slot 00, ThinStraight at 01, Cross at 02; done (Y, O);
	// waypoints on 02 and 01 (the start piece takes none); a billboard and a boost on 01, each saved with Y.
	static string BuildAndSaveTrack()
	{
		TrackCreator creator = OpenEditor();
		Feed("type Alpine; R1; O; DOWN; DOWN; O; DpadRight; O; DOWN; O; DpadRight; O; DOWN; O; Y; O");
		Feed("O; DpadLeft; O; Y");
		Feed("O; O; A; Y");
		Feed("O; O; A; Y");
		Assert.Equal(100, creator.builderStatus);
		NoErrors();
		return creator.trackName;
	}

	static readonly string[] s_Keys = { "", "Waypoints", "OnTrackAssets", "TrackCollectible" };

	[Fact]
	public void J21_EditorBuildsAndSavesATrack()
	{
		// Names are whole: "Alpine" holds the saved "Alp", and "Alpine2" holds it
		PlayerPrefs.SetString("CustomTracks", "Alp*Alpine2*");
		PlayerPrefs.Save();
		string name = BuildAndSaveTrack();
		Assert.Equal("Alpine", name);

		Assert.Equal("Alp*Alpine2*Alpine*", PlayerPrefs.GetString("CustomTracks"));
		string[] pieces = PlayerPrefs.GetString(name).Split('*');
		Assert.Equal(4, pieces.Length);
		Assert.Equal("Straight (UnityEngine.Transform),(0.0, 0.0, -1.0),(0.0, 0.0, 0.0),(1.0, 1.0, 1.0),Grid Slot 00", pieces[0]);
		Assert.StartsWith("ThinStraight (UnityEngine.Transform),(900.0, 0.0, -1.0),", pieces[1]);
		Assert.EndsWith(",Grid Slot 02", pieces[2]);
		string[] waypoints = PlayerPrefs.GetString(name + "Waypoints").Split('*');
		Assert.Equal(3, waypoints.Length);
		Assert.StartsWith("DefaultWaypoint0 (UnityEngine.Transform),", waypoints[0]);
		Assert.EndsWith(",CrossGrid Slot 02", waypoints[0]);
		Assert.EndsWith(",ThinStraightGrid Slot 01", waypoints[1]);
		Assert.EndsWith(",ThinStraightGrid Slot 01,Billboard*", PlayerPrefs.GetString(name + "OnTrackAssets"));
		Assert.StartsWith("Boost (UnityEngine.Transform),(900.0, 0.0, -15.0),", PlayerPrefs.GetString(name + "TrackCollectible"));
		Assert.EndsWith(",Boost*", PlayerPrefs.GetString(name + "TrackCollectible"));

		// Back to the pieces (A, A) and a fourth one at slot 03: the boost on slot 01 stays, the waypoints are to
		// be placed again.
		TrackCreator creator = TrackCreator.Current;
		Feed("A; A; DpadRight; DpadRight; O; DOWN; O");
		Assert.Equal(4, creator.trackParts.Count);
		Assert.EndsWith(",Boost*", PlayerPrefs.GetString(name + "TrackCollectible"));
		Assert.Single(creator.trackCollectibleAssets);
		Assert.Equal(0, creator.waypointsAdded);
		Assert.Empty(creator.waypoints);
		NoErrors();
	}

	[Fact]
	public void J22_EditorDeletesASavedTrack()
	{
		PlayerPrefs.SetString("CustomTracks", "Old*");
		PlayerPrefs.Save();
		string name = BuildAndSaveTrack();
		Assert.Equal("Old*" + name + "*", PlayerPrefs.GetString("CustomTracks"));

		OpenEditor();
		Feed("L1; wait 1; DOWN; U; wait 1");	// the saved tracks' list; the second one; delete

		foreach (string key in s_Keys) Assert.False(PlayerPrefs.HasKey(name + key), name + key);
		Assert.Equal("Old*", PlayerPrefs.GetString("CustomTracks"));
		Assert.Equal(new[] { "Old" }, GameManager.Current.customTrackNames);
		NoErrors();
	}

	[Fact]
	public void J23_SavedCustomTrackLoadsWithTrackSaver()
	{
		string name = BuildAndSaveTrack();
		// The boost moved half a unit off its slot's centre, saved with a dot
		string boostKey = name + "TrackCollectible";
		PlayerPrefs.SetString(boostKey, PlayerPrefs.GetString(boostKey).Replace("(900.0, 0.0, -15.0)", "(900.5, 0.0, -15.0)"));
		PlayerPrefs.Save();

		Program.Boot();
		Feed("O; wait 5");	// past the title: the menu reads its track lists
		TrackSaver saver = null;
		PlayerLoop.Load(() => saver = Scenes.MakeTrackSaver(null, "TrackSaver"));
		// Loaded on a device whose numbers take a decimal comma
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			saver.StartCoroutine(saver.GenerateLevel(name));
			Program.Wait(0.5f);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}

		Assert.Equal(new[] { "StraightGrid Slot 00", "ThinStraightGrid Slot 01", "CrossGrid Slot 02" }, saver.generatedTrack.Select(t => t.name));
		Assert.True((saver.generatedTrack[1].localPosition - new Vector3(900f, 0f, -1f)).magnitude < 0.01f);
		Assert.Same(saver.generatedTrack[0].gameObject, GameManager.Current.startPiece);
		Assert.Equal(new[] { "CrossGrid Slot 02", "ThinStraightGrid Slot 01" }, saver.waypoints.Select(w => w.transform.parent.parent.parent.name));
		Assert.Equal(OnTrackAssets.Billboard, saver.onTrackAssets.Single().GetComponent<OnTrackAssetManager>().trackAssetType);
		Assert.Equal("ThinStraightGrid Slot 01", saver.onTrackAssets[0].transform.parent.parent.parent.name);
		GameObject boost = saver.trackCollectibles.Single();
		Assert.Equal(TrackCollectibles.Boost, boost.GetComponent<TrackCollectibleManager>().trackCollectibleType);
		Assert.Equal(saver.generatedTrack[1].position.y, boost.transform.position.y);
		Assert.InRange(boost.transform.position.x - saver.generatedTrack[1].position.x, 0.39f, 0.41f);
		NoErrors();
	}
}
