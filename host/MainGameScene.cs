// The "MainGame" scene: the race. Everything hangs under the RaceMaster object, which the game destroys when it goes
// back to the menu. Blank placeholders with the components the game fetches; colliders where it relies on triggers
// and raycasts. The track builder and its prefabs (pieces, waypoint, start, asset, collectible) come from
// TrackSections.cs, shared with the editor.
// From the MainMenu scene it takes the SoundBox's race tunes (musicKeys after "MainMenu") and
// GameManager.defaultTracksArray (Data/Tracks, four text assets a track).
using System;
using UnityEngine;

public static partial class Scenes
{
	static void BuildMainGame()
	{
		AddRaceResources();
		GameObject root = Scene.Make("RaceMaster");
		Transform rm = root.transform;

		GameUI gameUI = BuildGameUI(rm);
		TrackSaver saver = MakeTrackSaver(rm, "TrackMaker");

		ShipGhostController ghost = Scene.Add<ShipGhostController>(rm, "Ghost");
		Scene.Add<tk2dSprite>(ghost.transform, "GhostShip");
		ghost.enabled = false;
		Scene.Add<SoundTempoReader>(rm, "SoundTempoReader");

		// The weapon pick-up the race copies onto pieces (multiplayer): its collider is switched on when placed.
		WeaponPickUpManager pickUp = Scene.Add<WeaponPickUpManager>(rm, "WeaponPickUp");
		tk2dSprite pickUpAsset = Scene.Add<tk2dSprite>(pickUp.transform, "Asset");
		pickUpAsset.size = new Vector2(100, 100);
		Box(pickUpAsset.gameObject, "Weapons", 100, 100, true).enabled = false;

		Camera countdown = Scene.Add<Camera>(rm, "CountdownCamera");
		countdown.enabled = false;
		Scene.Add<Camera>(rm, "BackgroundCamera");
		foreach (string line in new[] { "HoriLine1", "HoriLine2", "HoriLine3", "VertLine1", "VertLine2", "VertLine3" })
			Scene.Make(rm, "BackgroundCamera/" + line, typeof(FourVertexGradient));

		RaceMaster master = root.AddComponent<RaceMaster>();
		master.gameUI = gameUI;
		master.trackMaker = saver;
		master.ghostController = ghost;
		master.weaponObject = pickUp;
		master.countdownCamera = countdown;
		master.backgroundCamera = Scene.Make(rm, "BackgroundCamera").camera;
		master.playerPrefab = PlayerPrefab();
		master.trackPrefab = TrackListEntryPrefab();
		master.restartRaceButton = OuyaButton.Y;
		master.backToMenuButton = OuyaButton.A;
		master.changeTrackButton = OuyaButton.U;
		master.fontData = new tk2dFontData();
		master.countdownNumber = Scene.Add<tk2dSprite>(countdown.transform, "CountdownNumber");
		master.countdownBackground = Scene.Add<tk2dSprite>(countdown.transform, "CountdownBackground");
		Transform pause = gameUI.transform.Find("PauseMenu");
		master.giveUpMessageText = Text(pause, "GiveUpMessage");
		master.middleText = Text(pause, "ButtonMiddle/Text");
		master.rightText = Text(pause, "ButtonRight/Text");
		master.leftText = Text(pause, "ButtonLeft/Text");
		master.middleSprite = Scene.Add<tk2dSprite>(pause, "ButtonMiddle");
		master.rightSprite = Scene.Add<tk2dSprite>(pause, "ButtonRight");
		master.leftSprite = Scene.Add<tk2dSprite>(pause, "ButtonLeft");
		foreach (Renderer r in pause.gameObject.GetComponentsInChildren<Renderer>()) r.enabled = false;
	}

	static tk2dTextMesh Text(Transform parent, string path) { return Scene.Add<tk2dTextMesh>(parent, path); }

	// A box collider of w × h (local units, thin in z) on go, with the tag the game switches on.
	static BoxCollider Box(GameObject go, string tag, float w, float h, bool trigger)
	{
		BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 10);
		box.isTrigger = trigger;
		if (tag != null) go.tag = tag;
		return box;
	}

	// The race HUD: pause menu, results screen (with its row prefab), controller help, the change-track list.
	static GameUI BuildGameUI(Transform rm)
	{
		GameUI ui = Scene.Add<GameUI>(rm, "GameUI");
		Transform t = ui.transform;
		Scene.Add<tk2dSprite>(t, "PauseMenu/PauseMenuBacking");
		Text(t, "PauseMenu/PauseMenuBacking/GameMode");
		for (int i = 1; i <= 10; i++) Text(t, "PauseMenu/PauseMenuBacking/GameMode/Information" + i);
		Scene.Add<tk2dSprite>(t, "ControllerHelp/Controller");
		Text(t, "ControllerHelp/Text");
		Scene.Make(t, "SelectTracksOptions");
		Scene.Add<tk2dSprite>(t, "ResultScreen/ResultsBacking");
		foreach (string colour in new[] { "Blue", "Yellow", "Red" })
		{
			Scene.Add<tk2dSprite>(t, "ResultScreen/ResultsBacking/Button" + colour);
			Text(t, "ResultScreen/ResultsBacking/Button" + colour + "/" + colour + "Text");
		}
		Text(t, "ResultScreen/ResultsBacking/TitleAndTrackInfo/Results/TrackInfo");
		Text(t, "ResultScreen/ResultsBacking/TitleAndTrackInfo");
		Text(t, "ResultScreen/ResultsBacking/TitleAndTrackInfo/Results");
		Text(t, "ResultScreen/ResultsBacking/Headings");
		foreach (Renderer r in t.Find("ResultScreen").gameObject.GetComponentsInChildren<Renderer>()) r.enabled = false;
		ui.resultPrefab = Scene.Prefab("ShipResult", go =>
		{
			go.AddComponent<tk2dTextMesh>();
			Text(go.transform, "Name/Time/Points");
			Text(go.transform, "Name");
			Text(go.transform, "Name/Time");
			go.AddComponent<ShipResult>();
		}).GetComponent<ShipResult>();
		return ui;
	}

	// The race's other prefabs loaded from Resources (the track sections come from TrackSections.cs).
	static void AddRaceResources()
	{
		Resources.assets["Prefabs/Misc/AnimatedSprite"] = Scene.Prefab("AnimatedSprite", go => go.AddComponent<tk2dAnimatedSprite>());
		Resources.assets["Stuff/Platforms"] = Scene.Prefab("Platforms", go =>
		{
			PlatformManager platform = Scene.Add<PlatformManager>(go.transform, "Platform");
			Box(platform.gameObject, null, 300, 300, true);
		});
	}

	// An entry of the change-track list.
	static GameObject TrackListEntryPrefab()
	{
		return Scene.Prefab("TrackEntry", go =>
		{
			go.AddComponent<tk2dSprite>();
			go.AddComponent<tk2dButton>();
			go.AddComponent<TrackManager>();
			Text(go.transform, "Track/TrackName");
			Scene.Add<tk2dSprite>(go.transform, "Track/TrackBacking").gameObject.AddComponent<MenuAnimations>();
			Scene.Add<tk2dSprite>(go.transform, "Track/Icon");
		});
	}

	// A player: the ship ("PlayerOne") and, beside it, its three cameras with the HUD and the background.
	static GameObject PlayerPrefab()
	{
		return Scene.Prefab("Player", go =>
		{
			Transform p = go.transform;
			GameObject shipGo = Scene.Make(p, "PlayerOne", typeof(Rigidbody), typeof(InputHandlerPattern), typeof(AudioSource));
			shipGo.transform.localPosition = new Vector3(0, 0, -20);
			shipGo.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			Box(shipGo, "Player", 100, 100, false).enabled = false;
			Transform s = shipGo.transform;
			Scene.Add<tk2dAnimatedSprite>(s, "ShipAnimations");
			foreach (string path in new[] { "Cocoon", "Cocoon/CocoonFlash", "Cocoon/Cockpit", "Cocoon/Cockpit/CockpitBack", "Cocoon/Cockpit/ShipShootingPoint",
				"Cocoon/Wings/LeftWing", "Cocoon/Wings/LeftWing/LeftWingEngine", "Cocoon/Wings/RightWing", "Cocoon/Wings/RightWing/RightWingEngine",
				"StartingGate/SpinningData1", "StartingGate/SpinningData2", "StartingGate/Barcode", "StartingGate/Barcode/StartingGate", "Shield/Shield", "StandOutAsset" })
				Scene.Add<tk2dSprite>(s, path);
			// The shield sprite starts hidden: a shield picked up shows it while it runs.
			s.Find("Shield/Shield").renderer.enabled = false;
			for (int i = 1; i <= 4; i++)
			{
				Scene.Add<tk2dSprite>(s, "Cocoon/Wings/LeftWing/BoostPiecesLeft/BoostPiece" + i);
				Scene.Add<tk2dSprite>(s, "Cocoon/Wings/RightWing/BoostPiecesRight/BoostPiece" + i);
			}
			// The ship's bullet, parked at its shooting point.
			GameObject bullet = Scene.Make(s, "Cocoon/Cockpit/ShipShootingPoint/Weapon", typeof(Rigidbody), typeof(tk2dAnimatedSprite), typeof(WeaponManager));
			bullet.rigidbody.isKinematic = true;
			Box(bullet, null, 40, 40, true).enabled = false;

			Camera one = Scene.Add<Camera>(p, "CameraOne");
			Scene.Make(one.transform, "BigFade", typeof(FourVertexGradient));
			foreach (string border in new[] { "BlackBorderTop/BorderTop", "BlackBorderBot/BorderBottom", "BlackBorderRight/BorderRight", "BlackBorderLeft/BorderLeft" })
				Scene.Make(one.transform, "Borders/" + border, typeof(FourVertexGradient));
			Camera two = Scene.Add<Camera>(p, "CameraTwo");
			Text(two.transform, "WeaponsText");
			Transform ui = Scene.Make(two.transform, "UI").transform;
			Scene.Make(ui, "PositionBacking/FlashFade", typeof(FourVertexGradient));
			for (int i = 1; i <= 3; i++) Scene.Add<tk2dSprite>(ui, "PositionBacking/WeaponsUI/CurrentWeapon" + i);
			Scene.Add<tk2dSprite>(ui, "PositionBacking/WeaponsUI/WeaponsBacking");
			Text(ui, "PositionBacking/InfoText");
			Scene.Add<tk2dSprite>(ui, "PlayerIDBackground");
			Text(ui, "PlayerIDBackground/PlayerID");
			Text(ui, "CountdownText");
			Text(ui, "TimeBacking/OverallTime/Time");
			for (int i = 1; i <= 3; i++) Text(ui, "TimeBacking/OverallTime/LapTime" + i + "/Time");
			Text(ui, "PositionBacking/PositionTitle/position");
			Text(ui, "PositionBacking/PositionTitle/LapTitle/Lap");
			Text(ui, "PositionBacking/PlayerName");
			Scene.Add<tk2dSprite>(ui, "PositionBacking/MiniMapBorder");
			Scene.Add<tk2dSprite>(ui, "PositionBacking/MiniMapBorderBacking");
			Camera three = Scene.Add<Camera>(p, "CameraThree");
			one.enabled = two.enabled = three.enabled = false;

			Transform background = Scene.Make(p, "Background").transform;
			foreach (string path in new[] { "SpeedGauge/CornerStyleBot/SlicedSpeed", "SpeedGauge/CornerStyleBot/SlicedSpeedSmall", "SpeedGauge/CornerStyleTop/SlicedSpeed",
				"SpeedGauge/CornerStyleTop/SlicedSpeedSmall", "SpeedGauge/SpeedBacking/EnergyTitle/EnergyLevel", "SpeedGauge/SpeedBacking/SpeedTitle/SpeedLevel" })
				Scene.Add<tk2dSlicedSprite>(background, path);
			Text(background, "SpeedGauge/SpeedBacking/SpeedTitle/Speed");
			Scene.Add<tk2dSprite>(background, "SpeedGauge/DataDiscLarge");
			Scene.Add<tk2dSprite>(background, "SpeedGauge/DataDiscLarge/DataDiscSmall");
			TiledLevelControllerY tiles = Scene.Add<TiledLevelControllerY>(background, "Tiles");
			tiles.mainCamera = one;
			tiles.m_Background = new System.Collections.Generic.List<GameObject> { Scene.Make(tiles.transform, "Background1", typeof(tk2dSprite)) };
			tiles.m_Middleground = new System.Collections.Generic.List<GameObject> { Scene.Make(tiles.transform, "Middleground1", typeof(tk2dSprite)) };
			tiles.m_Foreground = new System.Collections.Generic.List<GameObject> { Scene.Make(tiles.transform, "Foreground1", typeof(tk2dSprite)) };

			ShipController ship = shipGo.AddComponent<ShipController>();
			ship.enabled = false;
			ship.cameraOne = one;
			ship.cameraTwo = two;
			ship.cameraThree = three;
			ship.UI = ui.gameObject;
			ship.background = background.gameObject;
			ship.tiledBackgrounds = tiles;
			ship.trailRenderers = new TrailRenderer[0];
			ship.trails = new MenuAnimations[0];
			ship.sparksEmitter = Scene.Add<ParticleEmitter>(s, "Sparks");
			ship.effectSparksEmitter = Scene.Add<ParticleEmitter>(s, "EffectSparks");
			ship.effectSparksAnimator = Scene.Add<ParticleAnimator>(s, "EffectSparks");
			ship.playerBlip = Scene.Add<tk2dSprite>(s, "PlayerBlip");
			WeaponManager weapon = bullet.GetComponent<WeaponManager>();
			weapon.playerShip = ship;
			weapon.isAvailable = true;
			ship.weaponObjects.Add(weapon);
			ship.weaponSpeed = 50000; // a shot's one push (weaponSpeed × 2 over a 0.02 s step) sends it at 2000 a second
			ship.rotateSpeed = 13260;
			ship.rotateSpeedCollision = 1000;
			ship.belowRayNeeded = true; // the ground check under the ship is on from the start
			// The pad: O accelerates, U brakes, the d-pad steers, R1 shoots, MENU pauses (as the tutorial tells).
			ship.accelerateButton = OuyaButton.O;
			ship.brakeButton = ship.alternateBrakeButton = OuyaButton.U;
			ship.shootButton = OuyaButton.R1;
			ship.alternateShootButton = OuyaButton.L1;
			ship.leftDPad = OuyaButton.DpadLeft;
			ship.rightDPad = OuyaButton.DpadRight;
			ship.pauseButton = OuyaButton.MENU;
			ship.resumeButton = OuyaButton.A;
		});
	}
}
