// The "MainMenu" scene: the title screen, the menu screens and the objects that live through the whole session
// (GameManager with its leaderboard client and store, sound, messages, trial timer). Blank placeholders: every object
// the menu code reaches by name, child path or inspector field, with the components it fetches.
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the session roots first, then the MainMenu tree, then TitleScreen with the MainMenu
	/// component wired to objects already made. It ends by hiding every renderer under MainMenu, so
	/// this hiding step must stay last.
	/// </summary>
	static void BuildMainMenu()
	{
		// The session objects
		GameObject managerObject = Scene.Make("GameManager", typeof(GameManager), typeof(TestAPICalls), typeof(IAP));
		GameManager manager = managerObject.GetComponent<GameManager>();
		manager.gamerIDTextMesh = MenuText(managerObject.transform, "GamerID");
		// Four profile names, in pad order.
		manager.profileNames.AddRange(new[] { "Player 1", "Player 2", "Player 3", "Player 4" });
		manager.defaultTracksArray = MenuTrackData();

		// One root carries SoundManager, SoundBox and AudioSource; the SoundBox gets parallel key
		// and clip lists.
		SoundBox sounds = Scene.Make("SoundManager", typeof(SoundManager), typeof(SoundBox), typeof(AudioSource)).GetComponent<SoundBox>();
		foreach (string key in new[] { "OptionSelected", "OptionHighlighted", "SelectShip", "StartRace" })
		{
			// Key and clip are added together, so soundEffectKeys[i] always names
			// soundEffectVals[i]; each clip is named after its key.
			sounds.soundEffectKeys.Add(key);
			sounds.soundEffectVals.Add(new AudioClip { name = key });
		}
		// The menu tune first, then the race tunes (RaceMaster.TurnOnCameras picks one of musicKeys[1..]).
		foreach (string key in new[] { "MainMenu", "Race1", "Race2" })
		{
			// This gives musicKeys[0] = MainMenu, [1] = Race1 and [2] = Race2, with musicVals in
			// step.
			sounds.musicKeys.Add(key);
			sounds.musicVals.Add(new AudioClip { name = key });
		}

		CustomMessages messages = Scene.Add<CustomMessages>("CustomMessages");
		messages.messageBoxParent = Scene.Make(messages.transform, "MessageBoxParent").transform;
		// The message box prefab has one text child, Message; it is out of the scene, to be copied
		// under messageBoxParent.
		messages.messageBox = Scene.Prefab("MessageBox", go => MenuText(go.transform, "Message"));

		TimeKeeper keeper = Scene.Add<TimeKeeper>("TimeKeeper");
		MenuSprite(keeper.transform, "TimeKeeperBacking");
		keeper.timeKeeperText = MenuText(keeper.transform, "TimeKeeperText");

		// The menu screens: "MainMenu" and everything under its options bars
		Transform mainMenu = Scene.Make("MainMenu").transform;
		MenuSprite(mainMenu, "MainMenuBacking");
		Scene.Make(mainMenu, "MainMenuBacking/BigFade", typeof(FourVertexGradient));
		MenuSprite(mainMenu, "MainMenuBacking/LoadingController");
		// Kept for menu.errorText further down.
		tk2dTextMesh errorText = MenuText(mainMenu, "MainMenuBacking/ErrorText");
		MenuSprite(mainMenu, "LoadingScreen/Track");
		MenuText(mainMenu, "LoadingScreen/HintsAndTipsTitle");
		MenuText(mainMenu, "LoadingScreen/HintsAndTipsTitle/HintsAndTips");
		MenuSprite(mainMenu, "MainMenuBacking/MenuOptions/Options_Top");
		// Options_Bottom is the parent of almost every menu screen below.
		Transform bottom = MenuSprite(mainMenu, "MainMenuBacking/MenuOptions/Options_Bottom").transform;

		string[] buttons = { "Play", "Highscores", "Credits", "Options", "Tutorial", "LevelEditor", "BuyGame" };
		// Spaces the buttons 70 apart from y = 200 down: Play 200, Highscores 130, Credits 60,
		// Options -10, Tutorial -80, LevelEditor -150, BuyGame -220.
		for (int i = 0; i < buttons.Length; i++) MenuButton(bottom, "Buttons/" + buttons[i], 200f - 70f * i);
		// Make finds the Play button made above, and Highlight becomes its child.
		MenuSprite(bottom, "Buttons/Play/Highlight");
		MenuSprite(bottom, "Vertical-Rectangle-SetRight");
		MenuSprite(bottom, "Vertical-Rectangle-SetLeft");
		// The U button and its text are kept for the MainMenu fields.
		tk2dSprite uButton = MenuSprite(bottom, "UButton");
		tk2dTextMesh uButtonText = MenuText(bottom, "UButton/UButtonText");

		// Play options, difficulties, the one game mode
		tk2dButton single = MenuButton(bottom, "PlayOptions/SinglePlayer", 100f);
		tk2dButton multi = MenuButton(bottom, "PlayOptions/Multiplayer", -20f);
		// The three difficulties stand at y = 100, 0 and -100.
		MenuButton(bottom, "DifficultyLevels/Easy", 100f);
		MenuButton(bottom, "DifficultyLevels/Medium", 0f);
		MenuButton(bottom, "DifficultyLevels/Hard", -100f);
		Scene.Make(bottom, "SelectGameModes/Race", typeof(tk2dSprite), typeof(tk2dButton), typeof(GameModeManager));
		MenuText(bottom, "SelectGameModes/Race/RaceText");

		// Ship select: the cards come from shipPrefab, the panel shows the chosen ship's stats
		MenuSprite(bottom, "SelectShipsOptions/Player1");
		Transform shipPanel = MenuSprite(bottom, "SelectShipsOptions/ShipAttributes/ShipAttributesBacking").transform;
		MenuText(shipPanel, "ShipName");
		MenuSprite(shipPanel, "ShipName/Ship");
		Scene.Make(shipPanel, "ShipName/ShipAnim", typeof(ShipAnimation));
		MenuSprite(shipPanel, "ShipName/ShipAnim/ShipBody");
		MenuSprite(shipPanel, "ShipName/ShipAnim/ShipBody/ShipFrontWing");
		MenuSprite(shipPanel, "ShipName/ShipAnim/ShipBody/ShipBackWing");
		MenuSprite(shipPanel, "ShipIconBacking/ShipIcon");
		MenuSprite(shipPanel, "BeginRace");
		// Three bars of 15 sprites each, 45 in all, at paths such as
		// HandlingHeader/HandlingBacking/1 up to SpeedHeader/SpeedBacking/15.
		foreach (string bar in new[] { "Handling", "Acceleration", "Speed" })
			for (int i = 1; i <= 15; i++) MenuSprite(shipPanel, bar + "Header/" + bar + "Backing/" + i);

		// Track select: the cards come from trackPrefab, the panel shows the chosen track
		Transform trackPanel = MenuSprite(bottom, "SelectTracksOptions/TrackAttributes/TrackAttributesBacking").transform;
		MenuText(trackPanel, "TrackName");
		MenuSprite(trackPanel, "TrackName/TrackBacking/Track");
		MenuText(trackPanel, "TrackName/TrackBacking/Track/TrackRecord");
		MenuSprite(trackPanel, "TrackIconBacking/TrackIcon");
		MenuSprite(trackPanel, "BeginRace");

		// Multiplayer join screen: background panels, instructions, the four team columns
		FourVertexGradient playerCard = Scene.Prefab("PlayerCard", go =>
		{
			go.AddComponent<FourVertexGradient>();
			MenuText(go.transform, "PlayerName");
			MenuText(go.transform, "HelperText").text = "Press O to get ready";
			MenuSprite(go.transform, "PlayerColour");
		}).GetComponent<FourVertexGradient>();
		// Team1 to Team4 are added under this object later, when the menu's teamsPositions are
		// filled.
		Transform multiplay = Scene.Make(bottom, "MultiplayScreen").transform;
		foreach (string panel in new[] { "MultiplayerBackground", "SidePanelLeft", "SidePanelRight" }) MenuSprite(multiplay, panel);
		MenuText(multiplay, "MultiplayerInstruction").text = "Press any button to join";
		MenuText(multiplay, "MultiplayerInstruction2").text = "A to start";

		// Screens over the menu: leaderboard, credits, tutorial, options, buy
		Transform scores = MenuSprite(bottom, "Highscores/HighscoresBacking").transform;
		MenuText(scores, "HighscoresTitle");
		for (int i = 1; i <= 3; i++)
		{
			// Three leaderboard rows, HighscoresObject1 to HighscoresObject3, each drawn at full
			// alpha.
			HighScoreUI row = Scene.Add<HighScoreUI>(scores, "HighscoresObject" + i);
			row.alphaValue = 1f;
			// Reflection gives each public tk2dTextMesh field its own text child. The name drops
			// the field's first six characters, whatever they are, so a field named cachedScore
			// would get a child named Score.
			foreach (FieldInfo field in typeof(HighScoreUI).GetFields())
				if (field.FieldType == typeof(tk2dTextMesh)) field.SetValue(row, MenuText(row.transform, field.Name.Substring("cached".Length)));
		}
		MenuSprite(bottom, "CreditsTODO");
		MenuText(bottom, "CreditsTODO/CreditsText");

		// The tutorial starts disabled.
		Tutorial tutorial = Scene.Add<Tutorial>(bottom, "Tutorial");
		tutorial.enabled = false;
		// Each public tk2dSprite field of Tutorial gets a child sprite named exactly as the field.
		foreach (FieldInfo field in typeof(Tutorial).GetFields())
			if (field.FieldType == typeof(tk2dSprite)) field.SetValue(tutorial, MenuSprite(tutorial.transform, field.Name));
		tutorial.helperText = MenuText(tutorial.transform, "HelperText");

		MenuSprite(bottom, "OptionsScreen");
		// Each label drops the Options prefix (Boosts, Shield, EMPS, Mines, Bumps, Slws) and sits
		// 50 lower than the last: y = 150, 100, 50, 0, -50, -100.
		string[] toggles = { "OptionsBoosts", "OptionsShield", "OptionsEMPS", "OptionsMines", "OptionsBumps", "OptionsSlws" };
		for (int i = 0; i < toggles.Length; i++)
		{
			tk2dTextMesh toggle = MenuText(bottom, "OptionsScreen/ToggleOptions/" + toggles[i]);
			toggle.text = toggles[i].Substring("Options".Length);
			toggle.transform.localPosition = new Vector3(0f, 150f - 50f * i, 0f);
			// The toggle sprite is a child of its label, so it moves with it.
			MenuSprite(bottom, "OptionsScreen/ToggleOptions/" + toggles[i] + "/Toggle");
		}
		MenuSprite(bottom, "BuyGameScreen");
		MenuText(bottom, "BuyGameScreen/BuyGameText").text = "Buy the full game: O   Back: Y";

		// The title screen, where the MainMenu component sits
		Transform title = Scene.Make("TitleScreen").transform;
		MenuSprite(title, "Rings");
		// Each ship part shows the sprite named orange- plus the last path segment. ShipBody gives
		// orange-ShipBody, and ShipBody/FrontWing gives orange-FrontWing.
		foreach (string part in new[] { "ShipBody", "ShipBody/FrontWing", "ShipBody/BackWing" })
		{
			tk2dSprite sprite = MenuSprite(title, "Ship/" + part);
			sprite.spriteId = sprite.GetSpriteIdByName("orange-" + Path.GetFileName(part));
		}
		MenuSprite(title, "BlueBackgroundLines");
		// Three spinning discs, SpinningDisc1 to SpinningDisc3, kept in order for
		// menu.rotatingObjects.
		Rotate[] discs = new Rotate[3];
		for (int i = 0; i < 3; i++) discs[i] = Scene.Make(title, "BlueBackgroundLines/SpinningDisc" + (i + 1), typeof(tk2dSprite), typeof(Rotate)).GetComponent<Rotate>();
		// The logo gets its Scale here; the MainMenu wiring below fetches it back by path.
		Scene.Make(title, "BlueBackgroundLines/GameLogo", typeof(tk2dSprite), typeof(Scale));
		MenuSprite(title, "BlueBackgroundLines/GameLogo/PressAnyButton");

		// MainMenu goes on TitleScreen only after every object it refers to exists.
		MainMenu menu = title.gameObject.AddComponent<MainMenu>();
		menu.rotatingObjects = discs;
		menu.scalingObjects = new[] { title.Find("BlueBackgroundLines/GameLogo").GetComponent<Scale>() };
		menu.repeatingObjects = new ObjectRepeator[0];
		menu.playOptions.AddRange(new tk2dGuiElement[] { single, multi });
		menu.playerObject = playerCard;
		menu.teamsPositions = new System.Collections.Generic.List<Transform>();
		// The four team columns are made here, in order, under MultiplayScreen.
		for (int i = 1; i <= 4; i++) menu.teamsPositions.Add(Scene.Make(multiplay, "Team" + i).transform);
		menu.uButton = uButton;
		menu.uButtonText = uButtonText;
		menu.errorText = errorText;
		menu.tutorial = tutorial;
		// The menu and the tutorial refer to each other.
		tutorial.mainMenu = menu;
		menu.octaneTextAsset = Data("Ships.txt");
		menu.octaneTracks = Data("Tracks.txt");
		menu.octaneTracksFullGame = Data("TracksFullGame.txt");
		// The ship card prefab; the field holds its ShipManager, whereas trackPrefab below holds
		// the card's GameObject.
		menu.shipPrefab = Scene.Prefab("ShipCard", go =>
		{
			foreach (System.Type type in new[] { typeof(tk2dSprite), typeof(tk2dButton), typeof(ShipManager) }) go.AddComponent(type);
			MenuSprite(go.transform, "Ship");
			MenuSprite(go.transform, "Ship/Icon");
			Scene.Make(go.transform, "Ship/ShipBacking", typeof(tk2dSprite), typeof(MenuAnimations));
		}).GetComponent<ShipManager>();
		menu.trackPrefab = Scene.Prefab("TrackCard", go =>
		{
			foreach (System.Type type in new[] { typeof(tk2dSprite), typeof(tk2dButton), typeof(TrackManager) }) go.AddComponent(type);
			MenuText(go.transform, "Track/TrackName");
			MenuSprite(go.transform, "Track/Icon");
			Scene.Make(go.transform, "Track/TrackBacking", typeof(tk2dSprite), typeof(MenuAnimations));
		});

		// What the title screen does not show yet is hidden until the menu shows it
		foreach (Renderer renderer in mainMenu.GetComponentsInChildren<Renderer>()) renderer.enabled = false;
	}

	static tk2dSprite MenuSprite(Transform parent, string path) { return Scene.Add<tk2dSprite>(parent, path); }
	static tk2dTextMesh MenuText(Transform parent, string path) { return Scene.Add<tk2dTextMesh>(parent, path); }
	/// <summary>
	/// Adds a sprite and a button only where absent, then puts the object at x = 0, the given y and
	/// z = 0.
	/// </summary>
	static tk2dButton MenuButton(Transform parent, string path, float y)
	{
		GameObject go = Scene.Make(parent, path, typeof(tk2dSprite), typeof(tk2dButton));
		go.transform.localPosition = new Vector3(0f, y, 0f);
		return go.GetComponent<tk2dButton>();
	}

	// The built-in tracks' data, four text assets a track in the order of the full list (the free list is its start):
	// layout, waypoints, on-track assets, collectibles. Every built-in track is the same small loop (Data/Tracks).
	static TextAsset[] MenuTrackData()
	{
		string[] parts = { "Layout", "Waypoints", "Assets", "Collectibles" };
		// One slot per entry of the full track list, split on newlines and commas, times four.
		// Five entries give 20 slots, and a trailing newline adds one more, empty entry.
		TextAsset[] data = new TextAsset[Data("TracksFullGame.txt").text.Split('\n', ',').Length * 4];
		// i % 4 cycles through the four parts, so every track gets the same four files; i = 5, for
		// example, loads Tracks/Waypoints.txt.
		for (int i = 0; i < data.Length; i++) data[i] = Data("Tracks/" + parts[i % 4] + ".txt");
		return data;
	}
}
