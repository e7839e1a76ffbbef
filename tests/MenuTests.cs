/*
 * Drives the menus as a player would. Program.Boot starts a fresh run, and each line fed in is a
 * button, a button prefixed "P2 " for the second pad, or "wait n". Tests read GameManager.Current
 * and the scene's MainMenu, and check gameStatus: 0 on the title, 2 in the menu, 3 while pads
 * join, 4 in credits, 5 on the leaderboard, 6 in options, and 7 on the purchase screen. Every test
 * also asserts that PlayerLoop.exceptions, which collects anything the game threw, stayed empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The menu jobs, driven as the start drives them: Program.Boot, then controller lines through Program.Feed.
public class MenuTests : PlayerTest
{
	/// <summary>
	/// Both are looked up on each use, so after another Program.Boot they return that run's
	/// objects.
	/// </summary>
	static GameManager Gm { get { return GameManager.Current; } }
	static MainMenu Menu { get { return (MainMenu)Object.FindObjectOfType(typeof(MainMenu)); } }

	static void Press(params string[] lines)
	{
		foreach (string line in lines) Program.Feed(line);
	}

	// A new run of the player, past the title screen to the menu.
	static void ToMenu()
	{
		Program.Boot();
		// Any button leaves the title, and five seconds let the menu come up.
		Press("U", "wait 5");
		Assert.Equal(2, Gm.gameStatus);
	}

	static bool Shown(string text)
	{
		// Matches the exact text on any text mesh in the scene.
		return Object.FindObjectsOfType(typeof(tk2dTextMesh)).Cast<tk2dTextMesh>().Any(t => t.text == text);
	}

	[Fact]
	public void J1_TitleScreenAnyButtonGoesToMenu()
	{
		Program.Boot();
		Assert.Equal(0, Gm.gameStatus);
		Press("Y", "wait 5");
		Assert.Equal(2, Gm.gameStatus);
		Assert.True(Menu.cachedMainMenuBackground.cachedRenderer.enabled);
		Assert.Equal("Play", Menu.currentButton.name);
		Assert.Empty(PlayerLoop.exceptions);

		// O too, and the menu is built once: the four free tracks, and DOWN moves on
		Program.Boot();
		Press("O", "wait 5");
		// A second boot lists the four free tracks, not a doubled list.
		Assert.Equal(4, Menu.totalTracks);
		Press("DOWN");
		Assert.Equal("Highscores", Menu.currentButton.name);
	}

	[Fact]
	public void J2_GamerNameIsDashesWithNoGamer()
	{
		ToMenu();
		Assert.Equal("---", Gm.gamerIDTextMesh.text);
		Assert.Equal("---", PlayerPrefs.GetString("PlayerUsername"));
	}

	[Fact]
	public void J3_MenuNavigationMovesOpensAndGoesBack()
	{
		ToMenu();
		Press("DOWN");
		Assert.Equal("Highscores", Menu.currentButton.name);
		// The highlight is moved under the current button.
		Assert.Equal(Menu.currentButton.transform, Menu.cachedOptionHighlight.transform.parent);
		// UP returns to Play, O opens its submenu, whose first entry is SinglePlayer, and Y goes
		// back to Play.
		Press("UP", "O");
		Assert.Equal("SinglePlayer", Menu.currentButton.name);
		Press("Y");
		Assert.Equal("Play", Menu.currentButton.name);
		Assert.Equal(2, Gm.gameStatus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J4_SinglePlayerRegistersOnePlayer()
	{
		ToMenu();
		Press("O", "O");
		Assert.False(Gm.multiplayer);
		Assert.Equal(new[] { OuyaPlayer.player1 }, Gm.playersUsed);
		PlayerManager player = Assert.Single(Gm.playerAndManager).Value;
		Assert.True(player.isReady);
		Assert.Equal("---", player.playerName);
		Assert.Same(Gm.listOfTeams[0], player.teamManager);
		// Next comes the track list, then the ships
		Assert.Equal("0Hlix", Menu.currentButton.name);
		Assert.Equal(2, Gm.gameStatus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J5_MultiplayerPadsJoinPickProfileAndTeamAndReady()
	{
		ToMenu();
		Press("O", "DOWN", "O");
		Assert.Equal(3, Gm.gameStatus);
		// Pad two joins and changes its choice, both pads confirm, and A starts with profiles
		// Player 1 and Player 3, both on the first team.
		Press("P2 U", "P2 DPAD_LEFT", "P2 DOWN", "O", "P2 O", "A");
		Assert.True(Gm.multiplayer);
		Assert.Equal("Player 1*Player 2*Player 3*Player 4*", PlayerPrefs.GetString("Profiles"));
		Assert.Equal(new[] { "Player 1", "Player 3" }, Gm.playerAndManager.Select(p => p.Value.playerName));
		Assert.All(Gm.playerAndManager, p => Assert.Same(Gm.listOfTeams[0], p.Value.teamManager));
		Assert.Equal(2, Gm.gameStatus);
		Assert.Equal("0Hlix", Menu.currentButton.name);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J6_ChooseTrackFromFreeOrFullList()
	{
		LeaderboardServer.Stop();
		ToMenu();
		Press("O", "O");
		Assert.Equal(4, Menu.totalTracks);
		Assert.Equal("Be the first to set a Record!", Menu.cachedTrackLapRecord.text);
		// Sprite ids are handed out in the order names are first asked for, so the name is read
		// back instead of comparing ids.
		Assert.Equal("track-1", Menu.cachedTrackImage.collection.spriteDefinitions[Menu.cachedTrackImage.spriteId].name);
		Press("DOWN", "O");
		// The second free track is expected to carry level index 2.
		Assert.Equal("Vortx", Gm.levelToLoad);
		Assert.Equal(2, Gm.levelIndex);

		// The full game lists every built-in track and the custom ones after them
		BuyFullGame();
		PlayerPrefs.SetString("CustomTracks", "MyTrack*");
		PlayerPrefs.Save();
		ToMenu();
		Press("O", "O");
		// Sixteen built-in tracks plus one custom track make 17, and sixteen DOWN presses from the
		// first reach the custom one.
		Assert.Equal(17, Menu.totalTracks);
		for (int i = 0; i < 16; i++) Press("DOWN");
		Assert.Equal("Custom Track", Menu.cachedTrackLapRecord.text);
		Press("O");
		Assert.Equal("MyTrack", Gm.levelToLoad);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J7_ChooseShipShowsStatsFromTheDataFile()
	{
		ToMenu();
		Press("O", "O", "O");
		Assert.Equal("Nostro", Menu.cachedShipTitle.text);
		Press("DOWN");
		Assert.Equal("Cammo", Menu.cachedShipTitle.text);
		// Thirteen fully opaque handling bars match Cammo's handling of 13.
		Assert.Equal(13, Menu.cachedHandlingAssets.Count(s => s.color.a == 1f));
		Press("O");
		Assert.Equal(Ships.Cammo, Gm.shipType.shipName);
		Assert.Equal(2, Gm.shipID);
		Assert.Equal(new[] { 13, 8, 9 }, new[] { Gm.shipType.handling, Gm.shipType.acceleration, Gm.shipType.speed });
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J8_OptionsTogglePickups()
	{
		ToMenu();
		// The fourth entry opens Options. There, O toggles boosts, DOWN then O toggles shields,
		// and Y leaves, so EMPs stay on.
		Press("DOWN", "DOWN", "DOWN", "O");
		Assert.Equal(6, Gm.gameStatus);
		Press("O", "DOWN", "O", "Y");
		// The default of 1 keeps a missing key from passing as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("OptionsBoosts", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("OptionsShield", 1));
		Assert.False(Gm.boosts);
		Assert.False(Gm.shields);
		Assert.True(Gm.emps);
		Assert.Equal(2, Gm.gameStatus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J9_CreditsShownAndClosed()
	{
		ToMenu();
		// The third entry opens Credits.
		Press("DOWN", "DOWN", "O");
		Assert.Equal(4, Gm.gameStatus);
		Assert.All(Menu.cachedCreditsOptions, e => Assert.True(e.cachedRenderer.enabled));
		Press("Y");
		Assert.Equal(2, Gm.gameStatus);
		Assert.All(Menu.cachedCreditsOptions, e => Assert.False(e.cachedRenderer.enabled));
	}

	[Fact]
	public void J10_TutorialStepsOnOAndALeaves()
	{
		ToMenu();
		// The fifth entry starts the tutorial, and the menu is disabled while it runs.
		Press("DOWN", "DOWN", "DOWN", "DOWN", "O");
		Tutorial tutorial = Menu.tutorial;
		Assert.True(tutorial.enabled);
		Assert.False(Menu.enabled);
		Assert.Equal("To Start the\nEngine press\nthe 'O' Button", tutorial.helperText.text);
		Press("O", "wait 2");
		Assert.Equal(1, tutorial.tutorialStatus);
		Assert.Equal("To Accelerate press\nHold the 'O'\nButton", tutorial.helperText.text);
		Press("A");
		Assert.False(tutorial.enabled);
		Assert.True(Menu.enabled);
		Assert.Equal(2, Gm.gameStatus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J11_LeaderboardRowsFromTheServerPagedByTrack()
	{
		LeaderboardServer.Start();
		Program.Boot();
		bool posted = false;
		// The log line "Posted" marks the result as stored before the menu is opened; console
		// output is restored afterwards.
		Debug.output = m => posted |= m == "Posted";
		// The times are in milliseconds: 95000 is shown as 95.00 overall, and the laps of 30000,
		// 32000 and 33000 as 30.00, 32.00 and 33.00.
		Gm.APICalls.PostResult(1, 2, "device", "Ace", 3, "95000", "30000", "32000", "33000");
		Assert.True(LeaderboardServer.FramesUntil(() => posted));
		Debug.output = System.Console.WriteLine;
		Press("U", "wait 5", "DOWN", "O");
		HighScoreUI row = Menu.cachedHighScoreTextAssets[0];
		tk2dTextMesh title = Menu.cachedHighscoresAssets[0].transform.Find("HighscoresTitle").GetComponent<tk2dTextMesh>();
		Assert.True(LeaderboardServer.FramesUntil(() => row.cachedName.text == "Ace"));
		Assert.Equal(5, Gm.gameStatus);
		Assert.EndsWith(": LEADERBOARD - HLIX", title.text);
		Assert.Equal(new[] { "1", "30.00", "32.00", "33.00", "95.00" },
			new[] { row.cachedRank, row.cachedLap1, row.cachedLap2, row.cachedLap3, row.cachedOverallTime }.Select(t => t.text));
		// Back from the first track pages to the last of the list, forward from it to the first
		Press("L1");
		Assert.True(LeaderboardServer.FramesUntil(() => title.text.EndsWith(": LEADERBOARD - KYRO") && row.cachedName.text == ""));
		Press("R1");
		Assert.True(LeaderboardServer.FramesUntil(() => title.text.EndsWith(": LEADERBOARD - HLIX") && row.cachedName.text == "Ace"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J24_BuyGameAnswersUnpaid()
	{
		ToMenu();
		// The seventh entry is BuyGame; a failed purchase leaves the screen open and the game
		// unpaid.
		Press("DOWN", "DOWN", "DOWN", "DOWN", "DOWN", "DOWN", "O");
		Assert.Equal(7, Gm.gameStatus);
		Press("O", "wait 1");
		Assert.True(Shown("Purchase Failed"));
		Assert.Equal(7, Gm.gameStatus);
		Assert.Equal(0, Gm.fullGame);
		Assert.Equal(0, PlayerPrefs.GetInt("FullGame"));
		Press("Y");
		Assert.Equal(2, Gm.gameStatus);
		Assert.Contains(Menu.currentButtonsList, b => b.name == "BuyGame");
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J25_TrialEndsAtAnHourPlayed()
	{
		// With 3510 s saved, 30 s of play gives 3540 s, which quitting saves, leaving 60 s of the
		// 3600 s hour; waiting 61 s passes it.
		PlayerPrefs.SetFloat("SecondsPlayed", 3510f);
		PlayerPrefs.Save();
		Program.Boot();
		Program.Wait(30f);
		// Quitting saves the seconds played; the next start counts on from them
		PlayerLoop.Quit();
		Program.Boot();
		TimeKeeper keeper = TimeKeeper.Current;
		Assert.InRange(keeper.currentTime, 3540f, 3541f);
		Assert.Equal("1 Mins\nRemaining", keeper.timeKeeperText.text);
		Program.Wait(61f);
		Assert.True(keeper.trialOver);
		Assert.False(keeper.enabled);
		Assert.Equal("Trial Period over!\nBuy Full Version\nfrom Menu!", keeper.timeKeeperText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("TrialPeriod"));
		// Free content only: the free track list, no editor
		Press("U", "wait 5", "O", "O");
		Assert.Equal(4, Menu.totalTracks);
		Assert.Equal(0, Gm.fullGame);
		// Back in the menu, the sixth entry is refused with the buy message, and the menu stays
		// open.
		Press("wait 5", "Y", "Y", "DOWN", "DOWN", "DOWN", "DOWN", "DOWN", "O");
		Assert.Equal("Buy Full Version\nTo Access this part.", keeper.timeKeeperText.text);
		Assert.Equal(2, Gm.gameStatus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void J26_PaidPurchaseUnlocksTheFullGame()
	{
		BuyFullGame();
		Assert.True(Object.FindObjectsOfType(typeof(tk2dTextMesh)).Cast<tk2dTextMesh>().Any(t => t.text.StartsWith("Thanks for buying")));
		Assert.Equal(1, Gm.fullGame);
		Assert.Equal(1, PlayerPrefs.GetInt("FullGame"));
		// The full game lists all sixteen built-in tracks.
		Assert.Equal(16, Gm.defaultTracks.Count);
		Press("Y");
		Assert.DoesNotContain(Menu.currentButtonsList, b => b.name == "BuyGame");
		Assert.Equal("Full Version", TimeKeeper.Current.timeKeeperText.text);
		Assert.Empty(PlayerLoop.exceptions);

		// The next start finds the full game from the saved purchase
		Program.Boot();
		Assert.Equal(1, Gm.fullGame);
		Assert.False(TimeKeeper.Current.enabled);

		// Without the saved flag the receipt list decides, and the store stand-in now lists none
		PlayerPrefs.DeleteKey("FullGame");
		PlayerPrefs.Save();
		Program.Boot();
		Assert.Equal(0, Gm.fullGame);
	}
}
