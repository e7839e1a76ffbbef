using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The race jobs, from the menu into the "MainGame" scene the start builds, driven by host/race-input.txt.
public class RaceTests : PlayerTest
{
	static GameManager Gm { get { return GameManager.Current; } }
	static RaceMaster Race { get { return RaceMaster.Current; } }

	// Multiplayer: pad 2 joins as Player 3; the pads' team moves; both ready on the first track.
	static void TwoPlayerRace(params string[] teamMoves)
	{
		Program.Boot();
		foreach (string line in new[] { "U", "wait 5", "O", "DOWN", "O", "P2 U" }.Concat(teamMoves).Concat(new[] { "P2 DOWN", "O", "P2 O", "A", "O", "O", "wait 10", "O", "P2 O" }))
			Program.Feed(line);
		RaceRun.WaitForStart();
	}

	// Saves the built-in track data, edited, as the one custom track of that name.
	static void SaveCustomTrack(string name, System.Func<string, string> edit)
	{
		foreach (string key in new[] { "", "Waypoints", "OnTrackAssets", "TrackCollectible" })
		{
			string file = key == "" ? "Layout" : key == "Waypoints" ? "Waypoints" : key == "OnTrackAssets" ? "Assets" : "Collectibles";
			PlayerPrefs.SetString(name + key, edit(Scenes.Data("Tracks/" + file + ".txt").text));
		}
		PlayerPrefs.SetString("CustomTracks", name + "*");
		PlayerPrefs.Save();
	}

	[Fact]
	public void J12_StartRaceLoadsTrackSpawnsShipsCountdown()
	{
		RaceRun.Start();
		Assert.Equal("Hlix", Gm.levelToLoad);
		Assert.Equal(6, Race.trackMaker.generatedTrack.Count);
		Assert.Equal(5, Race.trackMaker.waypoints.Count);
		Assert.Same(Race.trackMaker.generatedTrack[0].gameObject, Gm.startPiece);
		Assert.Single(Race.ships);
		Assert.InRange(Vector3.Distance(RaceRun.Ship.transform.position, Gm.startPiece.transform.position), 0f, 200f);
		Assert.False(RaceRun.Ship.pause);
		Assert.Contains("Game Started", Gm.gameStats);
		Assert.Empty(PlayerLoop.exceptions);

		// The background: cloned tiles cycle through the sprite set; the lower row stays where the layout puts it
		TiledLevelControllerY tiles = RaceRun.Ship.tiledBackgrounds;
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 0, 1 }, tiles.m_Background.Select(g => g.GetComponent<tk2dSprite>().spriteId));
		Assert.All(tiles.m_Background.Skip(4), g => Assert.Equal(-900f, g.transform.localPosition.y));
	}

	[Fact]
	public void J13_DriveLapsWithLapTimesAndPosition()
	{
		RaceRun.Start();
		RaceRun.Drive();
		ShipController ship = RaceRun.Ship;
		Assert.Equal(4, ship.currentLap);
		Assert.All(ship.lapTimes, t => Assert.InRange(t, 5f, 60f));
		Assert.Equal(ship.lapTimes[1].ToString("0.00"), ship.cachedLap2Text.text);
		Assert.Equal("3/3", ship.cachedLapText.text);
		Assert.Equal("1/1", ship.cachedPositionText.text);
		Assert.Equal(3, Gm.lapTimes.Count);
		// The background row scrolled past its bounds: its four tiles stay 1024 apart
		float[] xs = ship.tiledBackgrounds.m_Background.Take(4).Select(g => g.transform.localPosition.x).OrderBy(x => x).ToArray();
		Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(1024f, xs[i] - xs[i - 1], 0.1f));

		// Two ships heading for the same waypoint: the one nearer to it ranks first
		TwoPlayerRace("P2 DPAD_LEFT");
		ShipController p1 = Race.ships.Single(s => s.playerManager.playerName == "Player 1");
		ShipController p2 = Race.ships.Single(s => s.playerManager.playerName == "Player 3");
		Vector3 waypoint = p1.currentWaypoint.transform.position;
		p1.transform.position = new Vector3(waypoint.x, waypoint.y - 480, p1.transform.position.z);
		p2.transform.position = new Vector3(waypoint.x, waypoint.y - 660, p2.transform.position.z);
		Program.Feed("wait 0.2");
		Assert.Same(p1.currentWaypoint, p2.currentWaypoint);
		Assert.Equal(new[] { "1/2", "2/2" }, new[] { p1.cachedPositionText.text, p2.cachedPositionText.text });
	}

	[Fact]
	public void J15_WeaponPickedUpShotHitsTheOtherShip()
	{
		TwoPlayerRace("P2 DPAD_LEFT");
		ShipController p1 = Race.ships.Single(s => s.playerManager.playerName == "Player 1");
		ShipController p2 = Race.ships.Single(s => s.playerManager.playerName == "Player 3");

		// Player 1 drives ahead: the ships are ranked by ShipPositions
		Program.Feed("hold O 1");
		Program.Feed("hold U 1");
		Assert.Equal(new[] { p1, p2 }, Race.ships);
		Assert.Equal(new[] { "1/2", "2/2" }, new[] { p1.cachedPositionText.text, p2.cachedPositionText.text });

		// Player 1 on the pick-up (made a shot, not a dropped mine or EMP), facing Player 3 300 along the track
		WeaponPickUpManager pickUp = Assert.Single(Race.weaponsPickUpList);
		pickUp.weaponType = Weapons.Frio;
		Vector3 at = pickUp.cachedSprite.transform.position;
		float dir = at.y < 1000 ? 1 : -1;
		p1.transform.position = new Vector3(at.x, at.y, p1.transform.position.z);
		p1.transform.localEulerAngles = new Vector3(0, 0, dir > 0 ? 0 : 180);
		p2.transform.position = new Vector3(at.x, at.y + dir * 300, p2.transform.position.z);
		Program.Feed("wait 0.5");
		Assert.Equal(new[] { Weapons.Frio }, p1.availableWeapons);
		Program.Feed("R1");
		Assert.Equal(2, p1.bulletsRemaining);
		Assert.Contains("Player 3 got shot by Player 1 using Frio", Gm.gameStats);
		Assert.Empty(PlayerLoop.exceptions);

		// The same bullet fired again flies on past ten seconds from its first shot
		WeaponManager bullet = p1.weaponObjects[0];
		Assert.True(bullet.isAvailable);
		p2.transform.position = new Vector3(at.x, at.y - dir * 300, p2.transform.position.z);
		Program.Feed("wait 8");
		p1.transform.position = new Vector3(at.x, at.y, p1.transform.position.z);
		p1.transform.localEulerAngles = new Vector3(0, 0, dir > 0 ? 0 : 180);
		Program.Feed("R1");
		Program.Feed("wait 2.5");
		Assert.False(bullet.isAvailable);

		// A custom track of thin pieces but the start: no piece takes a pick-up, and the race starts without one
		SaveCustomTrack("ThinTrack", text => text.Replace("Corner", "ThinCorner")
			.Replace("Straight (UnityEngine.Transform),(900.0", "ThinStraight (UnityEngine.Transform),(900.0").Replace("StraightGrid Slot 11", "ThinStraightGrid Slot 11"));
		BuyFullGame();
		Program.Boot();
		foreach (string line in new[] { "U", "wait 5", "O", "DOWN", "O", "P2 U", "P2 DPAD_LEFT", "P2 DOWN", "O", "P2 O", "A" }
			.Concat(Enumerable.Repeat("DOWN", 16)).Concat(new[] { "O", "O", "wait 10", "O", "P2 O" }))
			Program.Feed(line);
		RaceRun.WaitForStart();
		Assert.Equal("ThinTrack", Gm.levelToLoad);
		Assert.Equal(2, Race.ships.Count);
		Assert.Empty(Race.weaponsPickUpList);
	}

	[Fact]
	public void J16_PauseShowsStatsAndResumes()
	{
		RaceRun.Start();
		Program.Feed("hold O 1");
		Program.Feed("MENU");
		Assert.Equal(GameStatus.PauseMenu, Gm.gameStatus);
		Assert.True(RaceRun.Ship.pause);
		Assert.Equal("Game Started", Race.cachedGameInformation[0].text);
		Assert.Equal("Resume", Race.rightText.text);
		Program.Feed("A");
		Assert.Equal(GameStatus.Race, Gm.gameStatus);
		Assert.False(RaceRun.Ship.pause);
	}

	[Fact]
	public void J17_ResultsWithPoints()
	{
		RaceRun.Start();
		RaceRun.Drive();
		Assert.Equal(GameStatus.ShowingResults, Gm.gameStatus);
		Assert.Single(Race.shipsFinished);
		ShipResult row = Assert.Single(Object.FindObjectsOfType(typeof(ShipResult)).Cast<ShipResult>());
		Assert.Equal("1", row.cachedPositionText.text);
		Assert.Equal(RaceRun.Ship.totalTime.ToString("0.00"), row.cachedTimeText.text);
		Assert.Equal("30", row.cachedPointsText.text);
		Assert.Equal(30, Gm.listOfTeams[0].totalPoints);

		// Both players of Team 3 give up: its standing is row 1, and Y restarts
		TwoPlayerRace("DPAD_RIGHT", "DPAD_RIGHT", "P2 DPAD_RIGHT");
		foreach (string line in new[] { "MENU", "U", "O", "O", "O", "O", "wait 4" }) Program.Feed(line);
		// Level on points, the two keep the order they gave up in
		Assert.Equal(new[] { "Player 1", "Player 3" }, Race.shipsGivenUp.Select(s => s.playerManager.playerName));
		Assert.Equal(GameStatus.ShowingResults, Gm.gameStatus);
		ShipResult team = Assert.Single(Object.FindObjectsOfType(typeof(ShipResult)).Cast<ShipResult>(), r => r.cachedPositionText.cachedRenderer.enabled);
		Assert.Equal("1", team.cachedPositionText.text);
		Assert.Empty(PlayerLoop.exceptions);
		Program.Feed("Y");
		Assert.Empty(Race.shipsGivenUp);
	}

	[Fact]
	public void J18_AfterRaceRestartChangeTrackAndMenu()
	{
		RaceRun.Start();
		RaceRun.Drive();
		Program.Feed("Y");
		Assert.Empty(Race.shipsFinished);
		Assert.Equal(1, RaceRun.Ship.currentLap);
		Program.Feed("wait 3");
		Program.Feed("O");
		RaceRun.WaitForStart();
		Assert.False(RaceRun.Ship.pause);

		// Give up the restarted race to get back to the results, then change track
		Program.Feed("MENU");
		Program.Feed("U");
		Program.Feed("O");
		Program.Feed("O");
		Program.Feed("wait 2");
		Assert.Equal(GameStatus.ShowingResults, Gm.gameStatus);
		Assert.Single(Race.shipsGivenUp);
		Program.Feed("U");
		Assert.Equal(GameStatus.SelectingTracks, Gm.gameStatus);
		Program.Feed("DOWN");
		Program.Feed("O");
		Program.Feed("wait 3");
		Assert.Equal("Vortx", Gm.levelToLoad);
		Assert.Equal("StraightGrid Slot 10", Gm.startPiece.name);

		// The new track's race, quit from the pause menu back to the menu
		Program.Feed("wait 3");
		Program.Feed("O");
		RaceRun.WaitForStart();
		Program.Feed("MENU");
		Program.Feed("Y");
		Assert.Equal(GameStatus.QuitGame, Gm.gameStatus);
		Program.Feed("O");
		Program.Feed("wait 5");
		Assert.Null(Object.FindObjectOfType(typeof(RaceMaster)));
		Assert.NotNull(Object.FindObjectOfType(typeof(MainMenu)));
		Assert.Equal(2, Gm.gameStatus);

		// Change track as the results come in, while "Submitting Race Details!" still shows: the new track clears
		// the messages, whose animations stop with them
		RaceRun.Start();
		foreach (string line in RaceRun.Input().SkipWhile(l => !l.StartsWith("# race")).TakeWhile(l => !l.StartsWith("# results")))
			Program.Feed(line);
		foreach (string line in new[] { "U", "DOWN", "O", "wait 6" }) Program.Feed(line);
		Assert.Equal("Vortx", Gm.levelToLoad);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J19_GhostRecordedUploadedAndReplayed()
	{
		LeaderboardServer.Start();
		RaceRun.Start();
		RaceRun.Drive();
		Assert.True(LeaderboardServer.FramesUntil(() => Get("ghost/track/1/3").Contains("*?(")));
		// The session's best as left by a time that rounds up when posted in milliseconds
		Gm.previousGlobalBest = ((float)System.Math.Round(RaceRun.Ship.totalTime * 1000) - 0.4f) / 1000f;

		// The restarted race replays the best run and records this one
		Program.Feed("Y");
		Program.Feed("wait 3");
		Program.Feed("O");
		RaceRun.WaitForStart();
		Assert.True(Race.ghostController.shadow);
		Assert.True(Race.ghostController.listOfPos.Count > 1000);
		Program.Feed("hold O 1");
		Assert.InRange(Race.ghostController.index, 40, 100);
		Assert.True(RaceRun.Ship.shadow);
		Assert.InRange(RaceRun.Ship.playerGhostPos.Count, 50, 10000);
	}

	[Fact]
	public void J20_ResultPostedToLeaderboard()
	{
		// The gamer name kept from an earlier sign-in, with an apostrophe, quotes and an accent; the console set to
		// a language alone ("English"), whose name has no country in parentheses
		string name = "Zoë O'Brien \"Ace\"";
		PlayerPrefs.SetString("PlayerUsername", name);
		PlayerPrefs.Save();
		LeaderboardServer.Start();
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("en");
		try
		{
			RaceRun.Start();
			RaceRun.Drive();
			string total = (RaceRun.Ship.totalTime * 1000).ToString("0");
			Assert.True(LeaderboardServer.FramesUntil(() => Get("leaderboard/1/3").Contains(total)));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		JsonNode row = JsonNode.Parse(Get("leaderboard/1/3"))["leaderboard"][0];
		Assert.Equal(name, (string)row["profileName"]);
		Assert.Equal("", (string)row["country"]);
	}

	[Fact]
	public void J23_CustomTrackLoadsWhereSaved()
	{
		SaveCustomTrack("MyTrack", text => text.Replace("Boost", "Shield"));
		BuyFullGame();
		Program.Boot();
		Program.Feed("U");
		Program.Feed("wait 5");
		Program.Feed("O");
		Program.Feed("O");
		for (int i = 0; i < 16; i++) Program.Feed("DOWN");
		Program.Feed("O");
		Program.Feed("O");
		Program.Feed("wait 10");

		Assert.Equal("MyTrack", Gm.levelToLoad);
		TrackSaver saver = Race.trackMaker;
		Transform corner = saver.generatedTrack[2];
		Assert.Equal("CornerGrid Slot 21", corner.name);
		Assert.Equal(new Vector3(900, 1800, -1), corner.localPosition);
		Assert.Equal(270f, corner.localEulerAngles.z);
		Assert.Equal(corner, saver.waypoints[1].transform.parent.parent.parent);
		Assert.Equal("DirectionArrow", saver.onTrackAssets[0].GetComponent<OnTrackAssetManager>().cachedSprite.name);
		TrackCollectibleManager shield = saver.trackCollectibles[0].GetComponent<TrackCollectibleManager>();
		Assert.Equal(TrackCollectibles.Shield, shield.trackCollectibleType);
		// Saved at (250, 1000) under the track root, which is scaled 0.8
		Assert.Equal(new Vector2(200, 800), (Vector2)shield.transform.position);
	}

	[Fact]
	public void J14_PickupsAndHazardsActOnTheShip()
	{
		RaceRun.Start();
		ShipController ship = RaceRun.Ship;
		TrackCollectibleManager boost = Race.trackMaker.trackCollectibles[0].GetComponent<TrackCollectibleManager>();
		// Drive up the start straight on the boost's side
		ship.transform.position = new Vector3(boost.transform.position.x, ship.transform.position.y, ship.transform.position.z);
		Program.Feed("hold O 1");
		Assert.True(ship.cachedLeftBoostAssets[0].cachedRenderer.enabled);
		Assert.False(ship.canGetAffected);

		foreach (TrackCollectibles hazard in new[] { TrackCollectibles.EMP, TrackCollectibles.Mine })
		{
			Program.Feed("wait 3");
			boost.SetAsset(hazard);
			ship.transform.position = boost.transform.position - new Vector3(0, 200, 0);
			ship.transform.localEulerAngles = Vector3.zero;
			Program.Feed("hold O 1");
		}
		Assert.Contains(Gm.gameStats, s => s.EndsWith("went over an EMP "));
		Assert.Contains(Gm.gameStats, s => s.EndsWith("went over a mine "));

		// A shield picked up keeps the ship unhurt by a mine ahead
		Program.Feed("wait 3");
		boost.SetAsset(TrackCollectibles.Shield);
		GameObject mine = (GameObject)Object.Instantiate(boost.gameObject, boost.transform.position + new Vector3(0, 200, 0), boost.transform.rotation);
		mine.GetComponent<TrackCollectibleManager>().SetAsset(TrackCollectibles.Mine);
		ship.transform.position = boost.transform.position - new Vector3(0, 200, 0);
		ship.transform.localEulerAngles = Vector3.zero;
		Program.Feed("hold O 1.5");
		Assert.True(ship.transform.position.y > mine.transform.position.y);
		Assert.False(ship.canGetHurt);
		Assert.Single(Gm.gameStats, s => s.EndsWith("went over a mine "));

		// Off the track the ship falls and comes back at the last waypoint passed (or the start)
		Program.Feed("wait 3");
		ship.transform.position = new Vector3(3000, 0, ship.transform.position.z);
		Program.Feed("wait 2.5");
		Vector2 back = ship.transform.position - (ship.previousWaypoint ?? Gm.startPiece).transform.position;
		Assert.InRange(back.magnitude, 0f, 30f);

		// A jump that lands off the track is one more fall, not two
		System.Reflection.FieldInfo fellOff = typeof(ShipController).GetField("fellOff", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		int falls = (int)fellOff.GetValue(ship);
		GameObject takeOff = new GameObject("JumpTakeOff");
		takeOff.tag = "JumpTakeOff";
		takeOff.transform.position = ship.transform.position;
		BoxCollider box = takeOff.AddComponent<BoxCollider>();
		box.size = new Vector3(100, 100, 10);
		box.isTrigger = true;
		Program.Feed("wait 0.2");
		ship.transform.position = new Vector3(3000, 0, ship.transform.position.z);
		Program.Feed("wait 4");
		Assert.Equal(falls + 1, (int)fellOff.GetValue(ship));
	}

	static string Get(string path)
	{
		using (HttpClient client = new HttpClient())
			return client.GetStringAsync(System.Environment.GetEnvironmentVariable("LEADERBOARD_URL") + "/api/" + path).Result;
	}
}
