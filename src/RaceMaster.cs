using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This is the unified class for previewing ships and creating races.
/// </summary>
public class RaceMaster : MonoBehaviour
{
	/// <summary>
	/// The current instance of RaceMaster
	/// </summary>
	private static RaceMaster s_Inst = null;
	/// <summary>
	/// The Current's read-only accessor.
	/// </summary>
	/// <value>The current.</value>
	public static RaceMaster Current {
		get { 
			// A missing instance is logged but still returned as null. Callers must check for
			// null.
			if (s_Inst == null)
				Debug.Log ("Error! No Existing Game Manager!");
			return s_Inst; 
		}
	}
	/// <summary>
	/// The observed player.
	/// </summary>
	public OuyaPlayer observedPlayer;
	/// <summary>
	/// The paused flag.
	/// </summary>
	public bool paused;
	/// <summary>
	/// The already began flag.
	/// </summary>
	public bool alreadyBegan;
	/// <summary>
	/// The game has loaded flag.
	/// </summary>
	public bool gameHasLoaded;
	
	/// <summary>
	/// List of all the player ships
	/// </summary>
	public List<ShipController> ships = new List<ShipController> ();
	/// <summary>
	/// List of ships still racing
	/// </summary>
	public List<ShipController> shipsRacing = new List<ShipController> ();
	/// <summary>
	/// List of ships finished the race
	/// </summary>
	public List<ShipController> shipsFinished = new List<ShipController> ();
	/// <summary>
	/// List of ships given up the race
	/// </summary>
	public List<ShipController> shipsGivenUp = new List<ShipController> ();
	/// <summary>
	/// Whether this is the first race.
	/// </summary>
	public bool firstRace = true;
	/// <summary>
	/// List of ship colours that correlate with positions.
	/// </summary>
	public List<ShipColors> shipColors = new List<ShipColors> ();
	/// <summary>
	/// The number of ships ready, signaled to have finished placing themselves on the track.
	/// </summary>
	public int shipsReady;
	/// <summary>
	/// List of all weapon pick-ups possible
	/// </summary>
	public List<WeaponPickUpManager> weapons = new List<WeaponPickUpManager> ();
	/// <summary>
	/// The number pickups to spawn.
	/// </summary>
	public int numberOfPickupsToSpawn;
	/// <summary>
	/// List of pick up parents.
	/// </summary>
	public List<Transform> pickUpParents = new List<Transform> ();
	/// <summary>
	/// List of active weapon pick ups
	/// </summary>
	public List<WeaponPickUpManager> weaponsPickUpList = new List<WeaponPickUpManager> ();
	
	/// <summary>
	/// The current track selected index.
	/// </summary>
	public int currentTrackSelectedIndex;
	/// <summary>
	/// The seconds for the countdown.
	/// </summary>
	public int seconds = 3;
	
	/// <summary>
	/// The player prefab.
	/// </summary>
	public GameObject playerPrefab;
	/// <summary>
	/// The track prefab.
	/// </summary>
	public GameObject trackPrefab;
	/// <summary>
	/// The global ghost position list.
	/// </summary>
	[HideInInspector]
	public List<Vector3> GLOBAL_GHOST_POS = new List<Vector3> ();
	/// <summary>
	/// The global ghost rotation list.
	/// </summary>
	[HideInInspector]
	public List<Vector3> GLOBAL_GHOST_ROT = new List<Vector3> ();
	
	/// <summary>
	/// The HUD's camera
	/// </summary>
	public Camera countdownCamera;
	/// <summary>
	/// The background's camera.
	/// </summary>
	public Camera backgroundCamera;
	/// <summary>
	/// The game user interface controller.
	/// </summary>
	public GameUI gameUI;
	/// <summary>
	/// The current track's manager.
	/// </summary>
	public TrackManager currentTrackManager;
	/// <summary>
	/// The current track's saver, maker.
	/// </summary>
	public TrackSaver trackMaker;
	/// <summary>
	/// The ghost controller for best times.
	/// </summary>
	public ShipGhostController ghostController;
	/// <summary>
	/// The weapon's controller.
	/// </summary>
	public WeaponPickUpManager weaponObject;
	/// <summary>
	/// The name of the track.
	/// </summary>
	private string trackName = string.Empty;
	
	
	/// <summary>
	/// List of all the players
	/// </summary>
	private List<GameObject> players = new List<GameObject> ();
	/// <summary>
	/// The times comparer.
	/// </summary>
	private ShipFinalStandings m_TimesComparer;
	/// <summary>
	/// The lap times comparer.
	/// </summary>
	private LapTimesComparer m_LapTimesComparer;
	/// <summary>
	/// List of previously used text meshs.
	/// </summary>
	private List<tk2dTextMesh> previouslyUsedTextMesh = new List<tk2dTextMesh> ();
	/// <summary>
	/// The give up player objects.
	/// </summary>
	private List<tk2dTextMesh> giveUpPlayerObjects = new List<tk2dTextMesh> ();
	
	/// <summary>
	/// The restart race button.
	/// </summary>
	public OuyaButton restartRaceButton;
	/// <summary>
	/// The back to menu button.
	/// </summary>
	public OuyaButton backToMenuButton;
	/// <summary>
	/// The change track button.
	/// </summary>
	public OuyaButton changeTrackButton;

	/// <summary>
	/// The main font.
	/// </summary>
	public tk2dFontData fontData;
	/// <summary>
	/// The give up message text.
	/// </summary>
	public tk2dTextMesh giveUpMessageText;
	/// <summary>
	/// The middle text.
	/// </summary>
	public tk2dTextMesh middleText;
	/// <summary>
	/// The right text.
	/// </summary>
	public tk2dTextMesh rightText;
	/// <summary>
	/// The left text.
	/// </summary>
	public tk2dTextMesh leftText;

	/// <summary>
	/// The countdown number.
	/// </summary>
	public tk2dSprite countdownNumber;
	/// <summary>
	/// The countdown background.
	/// </summary>
	public tk2dSprite countdownBackground;

	/// <summary>
	/// The middle sprite button.
	/// </summary>
	public tk2dSprite middleSprite;
	/// <summary>
	/// The right sprite button.
	/// </summary>
	public tk2dSprite rightSprite;
	/// <summary>
	/// The left sprite button.
	/// </summary>
	public tk2dSprite leftSprite;

	/// <summary>
	/// The current track level to load.
	/// </summary>
	private List<TrackManager> listOfTracks = new List<TrackManager> ();
	/// <summary>
	/// The current ship on give up list.
	/// </summary>
	private int currentShipListIndex;

	/// <summary>
	/// The ship positions.
	/// </summary>
	private ShipPositions m_ShipPositions = new ShipPositions ();
	/// <summary>
	/// The ship start positions.
	/// </summary>
	private ShipStartPositions m_ShipStart = new ShipStartPositions ();

	/// <summary>
	/// The minimum x of the camera rects.
	/// </summary>
	private float minX = 0.027f;
	/// <summary>
	/// The minimum y of the camera rects.
	/// </summary>
	private float minY = 0.03f;
	/// <summary>
	/// The middle value of the camera rects.
	/// </summary>
	private float middleVal = 0.4994f;
	/// <summary>
	/// The maximum width of the camera rects.
	/// </summary>
	private float maxCamRectX = 0.9454f;
	/// <summary>
	/// The maximum height of the camera rects.
	/// </summary>
	private float maxCamRectY = 0.944f;

	/// <summary>
	/// The select tracks transform.
	/// </summary>
	private Transform m_SelectTracksTransform;
	/// <summary>
	/// The blue button sprite.
	/// </summary>
	private tk2dSprite m_BlueButton;
	/// <summary>
	/// The yellow button sprite.
	/// </summary>
	private tk2dSprite m_YellowButton;
	/// <summary>
	/// The red button sprite.
	/// </summary>
	private tk2dSprite m_RedButton;

	/// <summary>
	/// The currently highlighted ship's text mesh.
	/// </summary>
	private tk2dTextMesh currentShipTextMesh;
	/// <summary>
	/// The blue button text mesh.
	/// </summary>
	private tk2dTextMesh m_TextBlueButton;
	/// <summary>
	/// The yellow button text mesh.
	/// </summary>
	private tk2dTextMesh m_TextYellowButton;
	/// <summary>
	/// The red button text mesh.
	/// </summary>
	private tk2dTextMesh m_TextRedButton;

	/// <summary>
	/// The game information.
	/// </summary>
	private tk2dTextMesh[] m_GameInformation;
	/// <summary>
	/// The background light's horizontal and vertical light sweeping parts.
	/// </summary>
	private FourVertexGradient[] m_HoriLines,m_VertLines;
	/// <summary>
	/// The pause menu's assets
	/// </summary>
	private tk2dGuiElement[] m_PauseMenuAssets;
	/// <summary>
	/// The how to play assets.
	/// </summary>
	private tk2dGuiElement[] m_HowToPlayAssets;

	/// <summary>
	/// The quit status.
	/// </summary>
	private int quitStatus;
	/// <summary>
	/// The Dictionary which stores the object which will be given to FlurryAndroid.
	/// </summary>
	private Dictionary<string,string> dictionary;
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public void OnEnable ()
	{
		// The instance is set whenever this component is enabled.
		s_Inst = this;
		// The colour list is rebuilt from every ShipColors value, in declaration order.
		shipColors = Enum.GetValues (typeof(ShipColors)).Cast<ShipColors> ().ToList ();
		dictionary = new Dictionary<string,string> ();
		dictionary.Add ("Platform", "OUYA");
		FlurryAndroid.logEvent ("In Main Game", dictionary, true);
		// This creates the list of tracks onto the screen
		CreateListOfTracks ();
	}

	/// <summary>
	/// Gets the result.
	/// </summary>
	public void GetTheResult ()
	{
		//Flurry tracking
		FlurryAndroid.endTimedEvent ("Race Started");
		// After the first race, later loads do not add ships to GameManager.Current.shipController
		// again.
		firstRace = false;
		// We clear the ships from all the platforms
		CheckForPlatforms ();
		// We set each finished ship's position
		for (int i = 0; i < shipsFinished.Count; i++) {
			// Finishing positions are 1-based, in the order ships entered shipsFinished.
			shipsFinished [i].playerManager.playerPosition = i + 1;
			// Give bonus points to the players depending on their ranks
			switch (i) {
			// Only the first three finishers get bonus points: 30, 20 and 10. Fourth place and
			// below get nothing here.
			case 0:
				foreach (ShipController ship in GameManager.Current.shipController) {
					// Ships are matched by player colour, so every ship in the game manager's list
					// with that colour gets the bonus, and so does its team.
					if (shipsFinished [i].playerManager.playerColour == ship.playerManager.playerColour) {
						ship.playerManager.score += 30;
						ship.playerManager.teamManager.totalPoints += 30;
					}
				}
				break;
			case 1:
				foreach (ShipController ship in GameManager.Current.shipController) {
					if (shipsFinished [i].playerManager.playerColour == ship.playerManager.playerColour) {
						ship.playerManager.score += 20;
						ship.playerManager.teamManager.totalPoints += 20;
					}
				}
				break;
			case 2:
				foreach (ShipController ship in GameManager.Current.shipController) {
					if (shipsFinished [i].playerManager.playerColour == ship.playerManager.playerColour) {
						ship.playerManager.score += 10;
						ship.playerManager.teamManager.totalPoints += 10;
					}
				}
				break;
			}
		}
		// SORTING LAP TIMES
		m_LapTimesComparer = new LapTimesComparer ();
		// Lap times are sorted with LapTimesComparer before the results are shown.
		GameManager.Current.lapTimes.Sort (m_LapTimesComparer);
		// We set the delay first, so that the game can't pause quickly.
		StartCoroutine (coStartShowingResults ());
	}

	/// <summary>
	/// Shows the results screen after a short delay.
	/// </summary>
	IEnumerator coStartShowingResults () {
		//Flurry tracking
		FlurryAndroid.logEvent ("Showing Results", dictionary, true);
		//Finally, we get the results screen to pop in!
		yield return new WaitForSeconds (1f);
		// The HUD camera is zoomed out to 1080 for the results screen. RestartRace sets it back to
		// 540.
		countdownCamera.orthographicSize = 1080;
		cachedMiddleButton.cachedRenderer.enabled =
		cachedRightButton.cachedRenderer.enabled =
		cachedLeftButton.cachedRenderer.enabled =
		cachedMiddleButtonText.cachedRenderer.enabled =
		cachedRightButtonText.cachedRenderer.enabled =
		cachedLeftButtonText.cachedRenderer.enabled = true;
		gameUI.ShowResult ();
		// Stats are cleared after the results are shown, so the next pause menu only lists events
		// from the next race.
		GameManager.Current.gameStats.Clear ();
	}

	/// <summary>
	/// Checks for platforms.
	/// </summary>
	private void CheckForPlatforms ()
	{
		PlatformManager[] platforms = (PlatformManager[])FindObjectsOfType (typeof(PlatformManager));
		foreach (PlatformManager platform in platforms) {
			platform.shipControllerList.Clear ();
		}
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{
		// If the game manager hasn't been initialised yet, it means we are in the preview screen, as the game manager is required to run the race!
		if (GameManager.Current) {
			//The main game is in its results state
			if (GameManager.Current.gameStatus == GameStatus.ShowingResults) {
				// We can restart the race, or go back to the menu because the menu is created after the race, so we do not need to use events.
				if (OuyaInput.GetButtonDown (restartRaceButton, observedPlayer)) {
					RestartRace ();
				}
				if (OuyaInput.GetButtonDown (backToMenuButton, observedPlayer)) {
					GoToMainMenu ();
				}
				if (OuyaInput.GetButtonDown (changeTrackButton, observedPlayer)) {
					StartChangeTracks ();
				}
			//The game is in its pausing state
			} else if (GameManager.Current.gameStatus == GameStatus.PauseMenu) {
				if (OuyaInput.GetButtonDown (OuyaButton.A, observedPlayer)) {
					Resume ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.Y, observedPlayer)) {
					GoToMainMenu ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.U, observedPlayer)) {
					StartGiveUp ();
				}
			//The game is in its selecting tracks state
			} else if (GameManager.Current.gameStatus == GameStatus.SelectingTracks) {
				if (OuyaInput.GetButtonDown (OuyaButton.DPadUp, observedPlayer)) {
					PreviousTrack ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.DPadDown, observedPlayer)) {
					NextTrack ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.A, observedPlayer)) {
					CancelChangingTrack ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.O, observedPlayer)) {
					TrackSelected ();
				}
			//The game is in its give up state
			} else if (GameManager.Current.gameStatus == GameStatus.GiveUp) {
				if (OuyaInput.GetButtonDown (OuyaButton.DPadUp, observedPlayer)) {
					ScrollUpShipList ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.DPadDown, observedPlayer)) {
					ScrollDownShipList ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.A, observedPlayer)) {
					EndGiveUp ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.O, observedPlayer)) {
					PlayerWantsToGiveUp ();
				}
			//The game is in its give up confirmation state
			} else if (GameManager.Current.gameStatus == GameStatus.ConfirmGiveUp) {
				if (OuyaInput.GetButtonDown (OuyaButton.A, observedPlayer)) {
					CancelPlayerGiveUp ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.O, observedPlayer)) {
					ConfirmPlayerGiveUp ();
				}
			//The game is in its quit confirmation state
			} else if (GameManager.Current.gameStatus == GameStatus.QuitGame) {
				if (OuyaInput.GetButtonDown (OuyaButton.A, observedPlayer)) {
					CancelQuitingGame ();
				}
				if (OuyaInput.GetButtonDown (OuyaButton.O, observedPlayer)) {
					ContinueToMainMenu ();
				}
			}
			
			// The game can only start when it has finished loading all the game assets
			if (!gameHasLoaded)
				return;
			
			// The game only starts when all the ships are here
			if (ships.Count != shipsReady)
				return;
			
			// Starting the countdown
			if (!alreadyBegan) {
				StartCountdown ();
			}
		}
	}

	/// <summary>
	/// Loads the track.
	/// </summary>
	/// <returns>Loads a new track, playerPrefab argument tells if it's the first track loaded (adding players to the track) or not.</returns>
	/// <param name="loadPlayers">If set to <c>true</c> load players.</param>
	public IEnumerator coLoadTrack (bool loadPlayers)
	{
		// TRACK CREATION
		// We start by destroying the created track pieces
		weaponObject.transform.parent = transform;
		foreach (Transform trans in trackMaker.generatedTrack)
			Destroy (trans.gameObject);
		trackMaker.generatedTrack.Clear ();

		#region Deleting Track Stuffs
		// We start by destroying the parent's (racemaster) transforms of all the created waypoints
		foreach (GameObject trans in trackMaker.waypoints)
			Destroy (trans.gameObject);
		trackMaker.waypoints.Clear ();

		// We start by destroying the parent's (racemaster) transforms of all the created onTrackAssets
		foreach (GameObject trans in trackMaker.onTrackAssets)
			Destroy (trans.gameObject);
		trackMaker.onTrackAssets.Clear ();

		// We start by destroying the parent's (racemaster) transforms of all the created trackCollectibles
		foreach (GameObject trans in trackMaker.trackCollectibles)
			Destroy (trans.gameObject);
		trackMaker.trackCollectibles.Clear ();

		//We give it a second to delete all the components that we destroyed
		yield return new WaitForSeconds (1);
		#endregion

		#region Loads in Track to the game
		FlurryAndroid.logEvent("Loading Track => " + GameManager.Current.levelToLoad, dictionary, false);
		yield return trackMaker.StartCoroutine (trackMaker.GenerateLevel (GameManager.Current.levelToLoad));
		#endregion

		#region Loads the ghost
		// We set the pos and rot from the global best ghost data
		GLOBAL_GHOST_POS = GameManager.Current.globalBestGhostPosList;
		GLOBAL_GHOST_ROT = GameManager.Current.globalBestGhostRotList;
		#endregion

		CustomMessages.Current.RemoveMessages ();
		// The first load creates the players. Later loads reuse the existing ships through
		// RestartRace.
		if (loadPlayers) {
			LoadPlayers ();
		} else {
			RestartRace ();
		}
	}
	/// <summary>
	/// Loads the players.
	/// </summary>
	private void LoadPlayers ()
	{
		StartCoroutine (coLoadPlayersToGame ());
	}
	/// <summary>
	/// Loads the players to game.
	/// </summary>
	private IEnumerator coLoadPlayersToGame ()
	{
		int playerIndex = 0;
		// We create as many ships as we know there are players in the preview
		while (playerIndex<GameManager.Current.playersUsed.Count)
		{
			GameObject player = Instantiate (playerPrefab) as GameObject;
			players.Add (player);
			ShipController shipController = player.transform.FindChild("PlayerOne").GetComponent<ShipController>();
			player.name = "Player "+(playerIndex+1);

			#region Code to set each player up in a grid
			// Players are laid out in a grid of three per row, 230 apart. Players 1 to 3 sit at x
			// 0, 230 and 460 with y 0, and players 4 to 6 sit at the same x values with y 275.
			if (playerIndex<3)
				player.transform.localPosition = new Vector3(playerIndex*230,0,0);
			else
				player.transform.localPosition = new Vector3((playerIndex-3)*230,275,0);
			player.transform.parent = transform;
			#endregion

			shipController.acceleration = GameManager.Current.shipType.acceleration;
			shipController.handling = GameManager.Current.shipType.handling;
			shipController.thrustSpeed = GameManager.Current.shipType.speed;
			shipController.name = player.name;
			shipController.ID = playerIndex+1;
			shipController.shipType = GameManager.Current.shipType.shipName;
			// playerAndManager must have at least as many entries as playersUsed, because both are
			// indexed by playerIndex.
			shipController.player = GameManager.Current.playerAndManager [playerIndex].Key;
			shipController.playerManager = GameManager.Current.playerAndManager [playerIndex].Value;
			shipController.totalLaps = GameManager.Current.numberOfLaps;
			shipController.SetAttributes ();
			shipController.CorrectAssets ();
			// Colours follow the enum order of ShipColors, so player 1 always gets the first
			// value.
			shipController.SetColour (shipColors [playerIndex]);

			#region How Many Ships
			shipsRacing.Add (shipController);
			// The Exists checks keep a ship from being added twice to a team or to ships.
			if (!shipController.playerManager.teamManager.shipControllers.Exists (element => element == shipController))
				shipController.playerManager.teamManager.shipControllers.Add (shipController);
			if (!ships.Exists (element => element == shipController))
				ships.Add (shipController);
			// The game manager's ship list is filled only on the first race, because it is the
			// list later used to award points.
			if (firstRace)
				GameManager.Current.shipController.Add (shipController);
			#endregion
			
			#region Placing Players
			shipController.StartCoroutine (shipController.coPlaceOnLine ());
			#endregion

			playerIndex++;
		}
		//Flurry tracking
		FlurryAndroid.logEvent("Number of Players => " + ships.Count, dictionary, false);
		// This will now take ghost information from player 1
		ghostController.player1 = ships [0];
		ghostController.cachedTransform.parent = ghostController.player1.cachedTransform.parent.gameObject.transform;
		SetCameraPositions ();
		// Setting gameHasLoaded lets Update start the countdown once every ship is ready.
		gameHasLoaded = true;
		yield return 0;
	}
	/// <summary>
	/// Sets the camera positions.
	/// </summary>
	private void SetCameraPositions ()
	{
		// Layouts exist for 2 to 6 ships. For 1, 7 or 8 ships the camera rects are left unchanged.
		switch (ships.Count) {
		case 1:
			break;
		case 2:
			// With two players the screens are stacked. Each is full width and 0.944 / 2 = 0.472
			// high; the top one starts at y 0.4994 and the bottom at 0.03.
			ships [0].cameraOne.rect = ships [0].cameraTwo.rect = new Rect (minX, middleVal, maxCamRectX, maxCamRectY / 2); // Top left
			ships [1].cameraOne.rect = ships [1].cameraTwo.rect = new Rect (minX, minY, maxCamRectX, maxCamRectY / 2); // Bottom Left

			ships [0].cameraThree.rect = new Rect (0.868f, 0.730f, 0.100f, 0.100f);
			ships [1].cameraThree.rect = new Rect (0.868f, 0.250f, 0.100f, 0.100f);
			foreach (ShipController shipController in ships) {
				shipController.tiledBackgrounds.cameraOrtho = 1080;
				shipController.tiledBackgrounds.xMinPos = -3072;
				shipController.tiledBackgrounds.xMaxPos = 3072;
				shipController.cachedLeftBorder.cachedTransform.parent.transform.localPosition = new Vector3 (-1910, shipController.cachedLeftBorder.cachedTransform.parent.transform.localPosition.y, shipController.cachedLeftBorder.cachedTransform.parent.transform.localPosition.z);
				shipController.cachedRightBorder.cachedTransform.parent.transform.localPosition = new Vector3 (1910, shipController.cachedRightBorder.cachedTransform.parent.transform.localPosition.y, shipController.cachedRightBorder.cachedTransform.parent.transform.localPosition.z);
				shipController.cachedTopBorder.cachedTransform.parent.transform.localScale = shipController.cachedBotBorder.cachedTransform.parent.transform.localScale = new Vector3 (1910, shipController.cachedTopBorder.cachedTransform.parent.transform.localScale.y, shipController.cachedTopBorder.cachedTransform.parent.transform.localScale.z);
				shipController.cachedPositionText.cachedTransform.parent.parent.transform.localPosition = new Vector3 (3390, shipController.cachedPositionText.cachedTransform.parent.parent.transform.localPosition.y, shipController.cachedPositionText.cachedTransform.parent.parent.transform.localPosition.z);
				shipController.cachedOverallTime.cachedTransform.parent.parent.transform.localPosition = new Vector3 (-3390, shipController.cachedOverallTime.cachedTransform.parent.parent.transform.localPosition.y, shipController.cachedOverallTime.cachedTransform.parent.parent.transform.localPosition.z);
				shipController.cachedSpeedGauge.transform.localPosition = new Vector3 (1300,shipController.cachedSpeedGauge.transform.localPosition.y,shipController.cachedSpeedGauge.transform.localPosition.z);
			}
			break;
		case 3:
			ships [0].cameraOne.rect = ships [0].cameraTwo.rect = new Rect (minX, middleVal, maxCamRectX / 2, maxCamRectY / 2); //Top Left
			ships [1].cameraOne.rect = ships [1].cameraTwo.rect = new Rect (middleVal, middleVal, maxCamRectX / 2, maxCamRectY / 2); // Top Right
			// The single bottom screen starts at x 0.027 * 10 = 0.27, which shifts it toward the
			// centre.
			ships [2].cameraOne.rect = ships [2].cameraTwo.rect = new Rect (minX * 10, minY, maxCamRectX / 2, maxCamRectY / 2); // Bottom Left

			ships [0].cameraThree.rect = new Rect (0.430f, 0.750f, 0.067f, 0.080f);
			ships [1].cameraThree.rect = new Rect (0.902f, 0.750f, 0.067f, 0.080f);
			ships [2].cameraThree.rect = new Rect (0.6725f, 0.275f, 0.067f, 0.080f);
			break;
		case 4:
			ships [0].cameraOne.rect = ships [0].cameraTwo.rect = new Rect (minX, middleVal, maxCamRectX / 2, maxCamRectY / 2); //Top Left
			ships [1].cameraOne.rect = ships [1].cameraTwo.rect = new Rect (middleVal, middleVal, maxCamRectX / 2, maxCamRectY / 2); // Top Right
			ships [2].cameraOne.rect = ships [2].cameraTwo.rect = new Rect (minX, minY, maxCamRectX / 2, maxCamRectY / 2); // Bottom Left
			ships [3].cameraOne.rect = ships [3].cameraTwo.rect = new Rect (middleVal, minY, maxCamRectX / 2, maxCamRectY / 2); // Bottom right
			
			ships [0].cameraThree.rect = new Rect (0.430f, 0.750f, 0.067f, 0.080f);
			ships [1].cameraThree.rect = new Rect (0.902f, 0.750f, 0.067f, 0.080f);
			ships [2].cameraThree.rect = new Rect (0.430f, 0.275f, 0.067f, 0.080f);
			ships [3].cameraThree.rect = new Rect (0.902f, 0.275f, 0.067f, 0.080f);
			break;
		case 5:
			// Each screen is a third of 0.9454, about 0.3151 wide. Columns start at x 0.027,
			// 0.3421 and 0.6572.
			float val5 = maxCamRectX/3;
			ships[0].cameraOne.rect = ships[0].cameraTwo.rect = new Rect(minX,middleVal, val5,maxCamRectY/2); //Top Left
			ships[1].cameraOne.rect = ships[1].cameraTwo.rect = new Rect(minX+val5,middleVal, val5,maxCamRectY/2); // Top Middle

			ships[2].cameraOne.rect = ships[2].cameraTwo.rect = new Rect(minX+(val5*2),middleVal, val5,maxCamRectY/2); // Top Right
			ships[3].cameraOne.rect = ships[3].cameraTwo.rect = new Rect(minX,minY, val5,maxCamRectY/2);
			// With five ships the bottom row fills only the left and middle columns.
			ships[4].cameraOne.rect = ships[4].cameraTwo.rect = new Rect(minX+val5,minY, val5,maxCamRectY/2);
			foreach (ShipController shipController in ships) {
				shipController.cachedPositionText.cachedTransform.localPosition= new Vector3 (933,shipController.cachedPositionText.cachedTransform.localPosition.y,shipController.cachedPositionText.cachedTransform.localPosition.z);
				shipController.cachedOverallTime.cachedTransform.localPosition= new Vector3 (-830,shipController.cachedPositionText.cachedTransform.localPosition.y,shipController.cachedPositionText.cachedTransform.localPosition.z);
			}
			foreach (ShipController shipController in ships) {
				shipController.cachedLeftBorder.cachedTransform.localPosition= new Vector3 (-632,0,shipController.cachedLeftBorder.cachedTransform.localPosition.z);
				shipController.cachedRightBorder.cachedTransform.localPosition= new Vector3 (632,0,shipController.cachedRightBorder.cachedTransform.localPosition.z);
			}
			break;
		case 6:
			float val6 = maxCamRectX/3;
			ships[0].cameraOne.rect = ships[0].cameraTwo.rect = new Rect(minX,middleVal, val6,maxCamRectY/2); //Top Left
			ships[1].cameraOne.rect = ships[1].cameraTwo.rect = new Rect(minX+val6,middleVal, val6,maxCamRectY/2); // Top Middle

			ships[2].cameraOne.rect = ships[2].cameraTwo.rect = new Rect(minX+(val6*2),middleVal, val6,maxCamRectY/2); // Top Right
			ships[3].cameraOne.rect = ships[3].cameraTwo.rect = new Rect(minX,minY, val6,maxCamRectY/2);
			ships[4].cameraOne.rect = ships[4].cameraTwo.rect = new Rect(minX+val6,minY, val6,maxCamRectY/2);
			ships[5].cameraOne.rect = ships[5].cameraTwo.rect = new Rect(minX+(val6*2),minY, val6,maxCamRectY/2);
			foreach (ShipController shipController in ships) {
				shipController.cachedPositionText.cachedTransform.localPosition= new Vector3 (933,shipController.cachedPositionText.cachedTransform.localPosition.y,shipController.cachedPositionText.cachedTransform.localPosition.z);
				shipController.cachedOverallTime.cachedTransform.localPosition= new Vector3 (-830,shipController.cachedPositionText.cachedTransform.localPosition.y,shipController.cachedPositionText.cachedTransform.localPosition.z);
			}
			foreach (ShipController shipController in ships) {
				shipController.cachedLeftBorder.cachedTransform.localPosition= new Vector3 (-632,0,shipController.cachedLeftBorder.cachedTransform.localPosition.z);
				shipController.cachedRightBorder.cachedTransform.localPosition= new Vector3 (632,0,shipController.cachedRightBorder.cachedTransform.localPosition.z);
			}
			break;
		case 7:
			break;
		case 8:
			break;
		}
		// This is started by name, so it can also be stopped by name.
		StartCoroutine ("FadeOutHelper");
		StartCoroutine (TurnOnCameras ());

		//At the end, we enable the ships controllers for playing!
		foreach(ShipController ship in ships)
		{
			// Ship controllers are enabled only after cameras and HUD are laid out.
			ship.enabled = true;
			ship.tiledBackgrounds.Setup();
		}
	}
	/// <summary>
	/// Turns on cameras.
	/// </summary>
	public IEnumerator TurnOnCameras ()
	{
		foreach (ShipController shipController in ships) {
			shipController.StartCoroutine (shipController.coFadeIn ());
		}
		if (SoundManager.Current)
			SoundManager.Current.PlayMusic (SoundManager.Current.cachedSoundBox.GetMusicForKey (SoundManager.Current.cachedSoundBox.musicKeys [UnityEngine.Random.Range (1, SoundManager.Current.cachedSoundBox.musicKeys.Count)]), 1);
		
		yield return 0;
	}
	/// <summary>
	/// Starts the countdown.
	/// </summary>
	public void StartCountdown ()
	{
		alreadyBegan = true;
		// The countdown runs by recursion. Each tick shows the number, decrements seconds and
		// calls StartCountdown again. At 0 the race starts, so with seconds at 3 there are three
		// ticks of about one second each.
		if (seconds > 0) {
			StartCoroutine (coCountdownNew ());
		} else {
			StartCoroutine (coStartRace ());
		}
	}
	/// <summary>
	/// Fades the out helper, for making tutorial assets fade out.
	/// </summary>
	private IEnumerator FadeOutHelper ()
	{
		// Animation of start time
		float i = 0;
		float rate = 0.5f;
		while (i<rate)
		{
			i+=Time.deltaTime;
			// i is clamped to rate so the final alpha is exactly 0 before the loop ends.
			if (i>=rate)
				i = rate;
			float val = tk2dEasing.Ease(1,0,i/rate);
			
			foreach (tk2dGuiElement element in cachedHowToPlayAssets) {
				if(element.cachedSprite)
					element.cachedSprite.color = new Color(element.cachedSprite.color.r,element.cachedSprite.color.g, element.cachedSprite.color.b,val);
				
				if(element.cachedText)
				{
					element.cachedText.color = new Color(element.cachedText.color.r,element.cachedText.color.g, element.cachedText.color.b,val);
					element.cachedText.Commit();
				}
			}
			yield return 0;
		}
		// After the fade, renderers are switched off so the help assets no longer draw.
		foreach (tk2dGuiElement element in cachedHowToPlayAssets) {
			element.cachedRenderer.enabled = false;
		}
	}
	/// <summary>
	/// Countdown looper.
	/// </summary>
	private IEnumerator coCountdownNew ()
	{
		// Checking seconds == 3 limits the ghost download to the first tick of a single-player
		// race, and the countdown waits for it.
		if (seconds == 3 && !GameManager.Current.multiplayer && GameManager.Current.gameModeToPlay == GameModes.Race) {
			//First we get the ghost data!
			yield return StartCoroutine (GameManager.Current.GetGhostData ());
			Debug.Log ( GameManager.Current.globalBestGhostPosList.Count + " Pos Count");
			Debug.Log (GameManager.Current.globalBestGhostRotList.Count + " Rot Count");
			ghostController.listOfPos = GameManager.Current.globalBestGhostPosList;
			ghostController.listOfRot = GameManager.Current.globalBestGhostRotList;
		}
		if (SoundManager.Current)
			SoundManager.Current.PlaySound (SoundManager.Current.cachedSoundBox.GetSoundForKey ("Countdown"));
		countdownNumber.color = new Color (countdownNumber.color.r, countdownNumber.color.g, countdownNumber.color.b, 1);
		// The countdown camera clears only depth and gets depth 11, so it draws over the ship
		// cameras without wiping them.
		countdownCamera.clearFlags = CameraClearFlags.Depth;
		countdownCamera.depth = 11;
		countdownCamera.enabled = countdownNumber.cachedRenderer.enabled = countdownBackground.cachedRenderer.enabled = true;
		countdownNumber.spriteId = countdownNumber.GetSpriteIdByName (seconds.ToString ());

		// Animation of start time
		float tValue = 0f;
		float rate = 0.5f;
		// The number grows from 0 to 1 over 0.5 s, then shrinks back over another 0.5 s.
		while (tValue < rate) {
			tValue += Time.deltaTime;
			// tValue is clamped to rate so the last eased value is exactly the end value, and the
			// loop then exits.
			if (tValue >= rate)
				tValue = rate;
			float val = tk2dEasing.Ease (0, 1, tValue / rate);
			countdownNumber.cachedTransform.localScale = new Vector3 (val, val, val);
			
			yield return 0;
		}
		tValue = 0;
		while (tValue < rate) {
			tValue += Time.deltaTime;
			if (tValue >= rate)
				tValue = rate;
			float val = tk2dEasing.Ease (1, 0, tValue / rate);
			countdownNumber.cachedTransform.localScale = new Vector3 (val, val, val);
			
			yield return 0;
		}
		seconds--;
		StartCountdown ();
	}
	/// <summary>
	/// Coroutine for starting the race.
	/// </summary>
	/// <returns>The start race.</returns>
	private IEnumerator coStartRace ()
	{
		// The ghost only runs in a single-player race.
		if(!GameManager.Current.multiplayer && GameManager.Current.gameModeToPlay == GameModes.Race)
		{
			ghostController.enabled = true;
			ghostController.GetDetails();
		}
		foreach (ShipController shipCont in ships) {
			shipCont.TurnOffStartingGate ();
			// Ships and the game manager are unpaused only after the starting gates are off.
			shipCont.pause = false;
		}
		countdownBackground.cachedRenderer.enabled = countdownNumber.cachedRenderer.enabled = false;
		GameManager.Current.AddMessageToStats	("Game Started");
		//Flurry tracking
		FlurryAndroid.logEvent("Race Started", dictionary, true);
		SoundTempoReader.Current.enabled = true;
		GameManager.Current.pause = false;
		yield return 0;
	}
	/// <summary>
	/// Checks the positions.
	/// </summary>
	public void CheckPositions ()
	{
		// The ships list is re-sorted by race position. RestartRace sorts it back into start
		// order.
		ships.Sort (m_ShipPositions);
		foreach (ShipController ship in ships) {
			// The rank is the 1-based index after sorting, shown as for example "2/4".
			ship.position = (ships.IndexOf (ship) + 1);
			ship.cachedPositionText.text = ship.position + "/" + ships.Count;
			ship.cachedPositionText.Commit ();
		}
	}
	/// <summary>
	/// Gets the information.
	/// </summary>
	private void GetInformation ()
	{
		foreach (tk2dGuiElement asset in cachedPauseMenuAssets) {
			if (asset.cachedTransform.name == "GameMode") {
				asset.cachedText.text = GameManager.Current.gameModeToPlay.ToString();
				asset.cachedText.Commit ();
     		}
		}
		for (int i = 0; i < GameManager.Current.gameStats.Count; i++) {
				cachedGameInformation [i].text = GameManager.Current.gameStats [i];
				cachedGameInformation [i].Commit ();
				// Each line sits 50 units lower than the last, starting at y -130. The fourth line
				// (i = 3) is at -280. The array holds ten lines.
				cachedGameInformation [i].cachedTransform.localPosition = new Vector3 (cachedGameInformation [i].cachedTransform.localPosition.x, -130 - (i * 50), -1);
				cachedGameInformation [i].cachedRenderer.enabled = true;
			
		}
	}
	/// <summary>
	/// Pauses game.
	/// </summary>
	public void PauseGame (ShipController ship)
	{
		//Flurry tracking
		FlurryAndroid.logEvent ("Game Paused", dictionary, true);
		GameManager.Current.pause = true;
		GetInformation ();
		countdownCamera.enabled = true;
		rightText.text = "Resume";
		rightText.Commit ();
		leftText.text = "Quit";
		leftText.Commit ();
		middleText.text = "Give Up";
		middleText.Commit ();
		rightSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_A");
		leftSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_Y");
		foreach (tk2dGuiElement element in cachedPauseMenuAssets) {
			// Lines whose names contain "Information" are left out here. GetInformation enables
			// only the ones that have stats.
			if (!element.cachedTransform.name.Contains("Information") && element.cachedRenderer)
				element.cachedRenderer.enabled = true;
		}
		foreach (ShipController player in ships) {
			player.PauseShip ();
		}
		ghostController.enabled = false;
		GameManager.Current.gameStatus = GameStatus.PauseMenu;
		// The player whose ship paused the game gets menu control. Without a ship, player 1 is
		// used.
		if (ship)
		observedPlayer = ship.player;
		else
			observedPlayer = OuyaPlayer.player1;
		string name = string.Empty;
		foreach (ShipController controller in ships) {
			if (observedPlayer == controller.player)
			{
				name = controller.playerManager.playerName;
				break;
			}
		}
		// If no ship belongs to observedPlayer, the message starts with an empty name.
		CustomMessages.Current.ShowMessage (name+" has Menu Control", false, 2);
	}
	/// <summary>
	/// Resume the game.
	/// </summary>
	public void Resume ()
	{
		foreach (tk2dGuiElement element in cachedPauseMenuAssets) {
			if (element.cachedRenderer)
				element.cachedRenderer.enabled = false;
		}
		foreach (ShipController player in ships) {
			// Finished ships and ships that gave up stay paused on resume.
			if (!shipsFinished.Exists (element => element == player) && !shipsGivenUp.Exists (element => element == player)) {
				player.ResumeShip ();
			}
		}
		// The ghost runs again only in single player.
		if (!GameManager.Current.multiplayer)
		ghostController.enabled = true;
		countdownCamera.enabled = false;
		GameManager.Current.pause = false;
		FlurryAndroid.endTimedEvent ("Game Paused");
		GameManager.Current.gameStatus = GameStatus.Race;
	}
	/// <summary>
	/// Starts to give up the race.
	/// </summary>
	private void StartGiveUp ()
	{
		//Flurry tracking
		FlurryAndroid.logEvent("Give Up Pressed" , dictionary, false);
		// Both lists are rebuilt on each entry. The information lines that were visible are
		// remembered, so EndGiveUp and ConfirmPlayerGiveUp can show them again.
		giveUpPlayerObjects.Clear ();
		previouslyUsedTextMesh.Clear ();
		foreach (tk2dTextMesh element in cachedGameInformation) {
			if (element.cachedRenderer.enabled) {
				previouslyUsedTextMesh.Add(element);
				element.cachedRenderer.enabled = false;
			}
		}
		// The handlers below first set an intermediate status (Race or Loading), so no menu branch
		// in Update matches while the menu is rebuilt. They then set the real status at the end.
		GameManager.Current.gameStatus = GameStatus.Race;
		for (int i = 0, j = shipsRacing.Count; i < j; i++) {
			GameObject newObject = new GameObject ();
			newObject.transform.parent = cachedPauseMenuAssets [0].transform.parent;
			// Rows are placed 125 units apart, starting at y 275. The third name (i = 2) sits at y
			// 25.
			newObject.transform.localPosition = new Vector3 (0, 275 - (125 * i), 1);
			tk2dTextMesh textMesh = newObject.AddComponent<tk2dTextMesh> ();
			textMesh.cachedRenderer.enabled = false;
			textMesh.font = fontData;
			textMesh.color = new Color(1,1,1,1);
			textMesh.Commit ();
			textMesh.scale = new Vector3 (0.5f, 0.5f, 0.5f);
			textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.text = shipsRacing [i].playerManager.playerName;
			textMesh.Commit ();
			giveUpPlayerObjects.Add (textMesh);
			textMesh.cachedRenderer.enabled = true;
			newObject.name = textMesh.text;
			newObject.layer = 8;
		}
		// With no ships left racing, the give-up list is skipped and the game goes straight to the
		// results state.
		if (giveUpPlayerObjects.Count > 0) {
			currentShipTextMesh = giveUpPlayerObjects [0];
			// This orange colour marks the highlighted name. Scrolling resets the previous name to
			// white.
			currentShipTextMesh.color = new Color(1,0.7254902f,0,1);
			currentShipTextMesh.Commit();
			middleText.text = "-";
			middleText.Commit();
			rightText.text = "Select";
			rightText.Commit();
			leftText.text = "Back";
			leftText.Commit();
			rightSprite.spriteId = rightSprite.GetSpriteIdByName("OUYA_O");
			leftSprite.spriteId = rightSprite.GetSpriteIdByName("OUYA_A");
			GameManager.Current.gameStatus = GameStatus.GiveUp;
		} else {
			Debug.Log ("No Ships Remaining! Show Results Screen!");
			foreach (tk2dGuiElement element in cachedPauseMenuAssets) {
				if (element.cachedRenderer)
					element.cachedRenderer.enabled = false;
			}
			GameManager.Current.gameStatus = GameStatus.ShowingResults;
		}
	}

	/// <summary>
	/// We use this method to scroll down in the give up list.
	/// </summary>
	private void ScrollDownShipList ()
	{
		// Scrolling needs at least two names. Moving past the last name wraps to the first.
		if (giveUpPlayerObjects.Count > 1) {
			currentShipListIndex++;
			if (currentShipListIndex < giveUpPlayerObjects.Count) {
				currentShipTextMesh.color = new Color (1, 1, 1, 1);
				currentShipTextMesh.Commit ();
				currentShipTextMesh = giveUpPlayerObjects [currentShipListIndex];
				currentShipTextMesh.color = new Color(1,0.7254902f,0,1);
				currentShipTextMesh.Commit ();
			} else {
				currentShipTextMesh.color = new Color (1, 1, 1, 1);
				currentShipTextMesh.Commit ();
				currentShipListIndex = 0;
				currentShipTextMesh = giveUpPlayerObjects [currentShipListIndex];
				currentShipTextMesh.color = new Color(1,0.7254902f,0,1);
				currentShipTextMesh.Commit ();
			}
		}
	}
	/// <summary>
	/// We use this method to scroll up the give up list.
	/// </summary>
	private void ScrollUpShipList ()
	{
		if (giveUpPlayerObjects.Count > 1) {
			currentShipListIndex--;
			// Moving up from the first name wraps to the last.
			if (currentShipListIndex < 0) {
				currentShipTextMesh.color = new Color (1, 1, 1, 1);
				currentShipTextMesh.Commit ();
				currentShipListIndex = giveUpPlayerObjects.Count - 1;
				currentShipTextMesh = giveUpPlayerObjects [currentShipListIndex];
				currentShipTextMesh.color = new Color(1,0.7254902f,0,1);
				currentShipTextMesh.Commit ();
			} else {
				currentShipTextMesh.color = new Color (1, 1, 1, 1);
				currentShipTextMesh.Commit ();
				currentShipTextMesh = giveUpPlayerObjects [currentShipListIndex];
				currentShipTextMesh.color = new Color(1,0.7254902f,0,1);
				currentShipTextMesh.Commit ();
			}
		}
	}
	/// <summary>
	/// Remove the give up states.
	/// </summary>
	private void EndGiveUp ()
	{
		GameManager.Current.gameStatus = GameStatus.Race;
		foreach (tk2dTextMesh tMesh in giveUpPlayerObjects)
			Destroy (tMesh.gameObject);
		giveUpPlayerObjects.Clear ();
		foreach (tk2dTextMesh tMesh in previouslyUsedTextMesh) {
			tMesh.cachedRenderer.enabled = true;
		}
		// currentShipTextMesh must still be set here. It is reset to white before being cleared,
		// and the index goes back to 0 for the next list.
		currentShipTextMesh.color = new Color (1, 1, 1, 1);
		currentShipTextMesh.Commit ();
		currentShipTextMesh = null;
		currentShipListIndex = 0;
		middleText.text = "Give Up";
		middleText.Commit ();
		rightText.text = "Resume";
		rightText.Commit ();
		leftText.text = "Quit";
		leftText.Commit ();
		rightSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_A");
		leftSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_Y");
		GameManager.Current.gameStatus = GameStatus.PauseMenu;
	}
	/// <summary>
	/// This is called when a player has the intention of giving up, but is just filtered before they are actually sure if they want to give up.
	/// </summary>
	private void PlayerWantsToGiveUp ()
	{
		GameManager.Current.gameStatus = GameStatus.Race;
		Debug.Log (currentShipTextMesh.text + " Wants to Quit the Race!");
		ShipController ship = null;
		foreach (ShipController controller in ships) {
			// The ship is found by comparing player names with the highlighted text. If two
			// players share a name, the first ship in ships is used.
			if (controller.playerManager.playerName == currentShipTextMesh.text) {
				ship = controller;
				break;
			}
		}
		Debug.Log (ship.playerManager.playerName + " wants to Quit! Is on Lap: " + ship.currentLap + ", Current Position is: " + ship.position + ", Current Time is: " + ship.totalTime);
		foreach (tk2dTextMesh tMesh in giveUpPlayerObjects)
			tMesh.cachedRenderer.enabled = false;
		middleText.text = "-";
		middleText.Commit ();
		rightText.text = "Yes";
		rightText.Commit ();
		leftText.text = "No";
		leftText.Commit ();
		rightSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_O");
		leftSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_A");
		giveUpMessageText.text = ship.playerManager.playerName + " are you sure you want to Give Up?";
		giveUpMessageText.Commit ();
		giveUpMessageText.cachedRenderer.enabled = true;
		GameManager.Current.gameStatus = GameStatus.ConfirmGiveUp;
	}

	/// <summary>
	/// This is called when a player confirms that they do want to give up.
	/// </summary>
	private void ConfirmPlayerGiveUp ()
	{
		GameManager.Current.gameStatus = GameStatus.Race;
		ShipController ship = null;
		foreach (ShipController controller in ships) {
			if (controller.playerManager.playerName == currentShipTextMesh.text) {
				ship = controller;
				break;
			}
		}
		// The ship that gave up is removed from shipsRacing, so it is left out of the rebuilt
		// give-up list.
		ship.PlayerGivenUp ();
		shipsRacing.Remove (ship);
		foreach (tk2dTextMesh tMesh in giveUpPlayerObjects)
			Destroy (tMesh.gameObject);
		giveUpPlayerObjects.Clear ();
		foreach (tk2dTextMesh tMesh in previouslyUsedTextMesh) {
			tMesh.cachedRenderer.enabled = true;
		}
		currentShipListIndex = 0;
		currentShipTextMesh = null;
		Debug.Log (ship.playerManager.playerName + " Has Given Up!");
		//Flurry tracking
		FlurryAndroid.logEvent("Player Gave Up " + GameManager.Current.levelToLoad, dictionary, false);
		giveUpMessageText.cachedRenderer.enabled = false;
		// StartGiveUp is entered again, which rebuilds the list from the remaining racers. If none
		// remain, it moves to the results state.
		StartGiveUp ();
	}

	/// <summary>
	/// This is called when the player wants to cancel giving up, so the game reverts the state, putting the ship back ready to race again.
	/// </summary>
	private void CancelPlayerGiveUp ()
	{
		GameManager.Current.gameStatus = GameStatus.Race;
		ShipController ship = null;
		foreach (ShipController controller in ships) {
			if (controller.playerManager.playerName == currentShipTextMesh.text) {
				ship = controller;
				break;
			}
		}
		middleText.text = "-";
		middleText.Commit ();
		rightText.text = "Select";
		rightText.Commit ();
		leftText.text = "Back";
		leftText.Commit ();
		rightSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_O");
		leftSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_A");
		// No ship state changes on cancel. Only the menu goes back to the give-up list.
		Debug.Log (ship.playerManager.playerName + " Has cancelled Giving Up!");
		foreach (tk2dTextMesh tMesh in giveUpPlayerObjects)
			tMesh.cachedRenderer.enabled = true;
		giveUpMessageText.cachedRenderer.enabled = false;
		GameManager.Current.gameStatus = GameStatus.GiveUp;
	}
	/// <summary>
	/// Starts tracks switching state.
	/// </summary>
	private void StartChangeTracks ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		Debug.Log ("Show all tracks");
		//Flurry tracking
		FlurryAndroid.logEvent ("Change Tracks Started", dictionary, false);
		foreach (TrackManager track in listOfTracks) {
			track.ToggleRenderers (true);
		}
		int trackIndex = 0;
		foreach (TrackManager track in listOfTracks) {
			// The current track is found by its displayed name. If there is no match, the first
			// entry is used.
			if (track.cachedName.text == GameManager.Current.levelToLoad) {
				trackIndex = listOfTracks.IndexOf (track);
				break;
			}
		}
		// The first entry's highlight is started and then stopped in SortListOfTracks, which
		// leaves it unhighlighted.
		listOfTracks [0].cachedBacking.GetComponent<MenuAnimations> ().ManualStart ();
		SortListOfTracks (trackIndex);
		currentTrackManager = listOfTracks [trackIndex];
		currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStart ();
		currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-hi");
		currentTrackSelectedIndex = trackIndex;
		
		ChangeButtonTextAndSprite (cachedMiddleButton, cachedMiddleButtonText, "OUYA_DPAD", "Navigate");
		ChangeButtonTextAndSprite (cachedRightButton, cachedRightButtonText, "OUYA_O", "Select Track");
		ChangeButtonTextAndSprite (cachedLeftButton, cachedLeftButtonText, "OUYA_A", "Cancel");

		GameManager.Current.gameStatus = GameStatus.SelectingTracks;
	}
	/// <summary>
	/// Sorts the list of tracks.
	/// </summary>
	/// <param name="index">Index.</param>
	private void SortListOfTracks (int index)
	{
		// Each step moves every entry up by one row of 212.5, so after index steps the chosen
		// track sits at the top slot. For index 2, every entry rises 425, and entry 2 goes from
		// 420 - 425 = -5 to 420.
		for (int i = 0; i < index; i++) {
			foreach (TrackManager track in listOfTracks) {
				track.transform.localPosition += new Vector3 (0, 212.5f, 0);
			}
		}
		listOfTracks [0].cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
		listOfTracks [0].cachedBacking.spriteId = listOfTracks [0].cachedBacking.GetSpriteIdByName ("ship-backing-lo");
	}

	/// <summary>
	/// Track chosen.
	/// </summary>
	private void TrackSelected ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		Debug.Log ("Track Selected Load New track");
		foreach (TrackManager track in listOfTracks) {
			track.ToggleRenderers (false);
		}
		GameManager.Current.levelToLoad = currentTrackManager.cachedName.text;
		//Flurry tracking
		FlurryAndroid.logEvent ("New Track Selected => " + GameManager.Current.levelToLoad, dictionary, false);
		UpdateTrackAtt ();
		// The new track loads without players. coLoadTrack then calls RestartRace.
		StartCoroutine (coLoadTrack (false));
		currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
		currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-lo");

		ChangeButtonTextAndSprite (cachedMiddleButton, cachedMiddleButtonText, "OUYA_U", "Change Track");
		ChangeButtonTextAndSprite (cachedRightButton, cachedRightButtonText, "OUYA_Y", "Restart");
		ChangeButtonTextAndSprite (cachedLeftButton, cachedLeftButtonText, "OUYA_A", "Back To Menu");
	
		for (int i = 0; i < listOfTracks.Count; i++) {
			// The list is put back to its unscrolled layout, with entry i at y 420 - 212.5 * i.
			listOfTracks [i].transform.localPosition = new Vector3 (80, 420 - (212.5f * i), -1);
		}

		GameManager.Current.gameStatus = GameStatus.ShowingResults;
	}
	/// <summary>
	/// Updates the track att.
	/// </summary>
	private void UpdateTrackAtt ()
	{
		int index =  listOfTracks.IndexOf (currentTrackManager);
		foreach (string track in GameManager.Current.defaultTracks) {
			if (track.Equals (currentTrackManager.cachedName.text)) {
				// Default tracks use an image numbered by their list position plus one. Any other
				// track keeps "track-1", which is also set for each default that does not match.
				GameManager.Current.trackImageString = "track-" + (index + 1) + string.Empty;
				break;
			} else {
				GameManager.Current.trackImageString = "track-1";
			}
		}
	}
	/// <summary>
	/// Cancels changing the track and goes back to the results screen.
	/// </summary>
	private void CancelChangingTrack ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		Debug.Log ("Hide all tracks");
		//Flurry tracking
		FlurryAndroid.logEvent ("Change Tracks Cancelled", dictionary, false);
		foreach (TrackManager track in listOfTracks) {
			track.ToggleRenderers (false);
		}
		currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
		currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-lo");

		ChangeButtonTextAndSprite (cachedMiddleButton, cachedMiddleButtonText, "OUYA_U", "Change Track");
		ChangeButtonTextAndSprite (cachedRightButton, cachedRightButtonText, "OUYA_Y", "Restart");
		ChangeButtonTextAndSprite (cachedLeftButton, cachedLeftButtonText, "OUYA_A", "Back To Menu");

		GameManager.Current.gameStatus = GameStatus.ShowingResults;
	}
	/// <summary>
	/// Nexts the track.
	/// </summary>
	private void NextTrack ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		currentTrackSelectedIndex++;
		if (currentTrackSelectedIndex < listOfTracks.Count) {
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-lo");
			currentTrackManager = listOfTracks [currentTrackSelectedIndex];
			foreach (TrackManager track in listOfTracks) {
				// The list scrolls one row up so the newly highlighted entry takes the top slot;
				// PreviousTrack scrolls by the same step the other way.
				track.transform.localPosition += new Vector3 (0, 212.5f, 0);
			}
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-hi");
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStart ();
		
		} else {
			currentTrackSelectedIndex = 0;
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-lo");
			
			currentTrackManager = listOfTracks [currentTrackSelectedIndex];
			for (int i = 0; i < listOfTracks.Count; i++) {
				// On wrapping to the first track, the list goes back to its original layout, with
				// entry i at 420 - 212.5 * i.
				listOfTracks [i].transform.localPosition = new Vector3 (80, 420 - (212.5f * i), -1);
			}
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-hi");
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStart ();
		}
		GameManager.Current.gameStatus = GameStatus.SelectingTracks;
	}
	/// <summary>
	/// Goes to the previous track (the menu items are in reverse of trackmaker names)
	/// </summary>
	private void PreviousTrack ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		currentTrackSelectedIndex--;
		if (currentTrackSelectedIndex > -1) {
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-lo");
			
			currentTrackManager = listOfTracks [currentTrackSelectedIndex];
			foreach (TrackManager track in listOfTracks) {
				track.transform.localPosition -= new Vector3 (0, 212.5f, 0);
			}
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-hi");
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStart ();
		} else {
			currentTrackSelectedIndex = listOfTracks.Count - 1;
			
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStop ();
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-lo");
			
			currentTrackManager = listOfTracks [currentTrackSelectedIndex];
			for (int i = listOfTracks.Count - 1; i > -1; i--) {
				// On wrapping to the last track, rows are laid out so the last entry sits at the
				// top y of 420 and earlier ones sit above it. With four tracks, entry 3 is at 420
				// and entry 0 is at 420 + 3 * 212.5 = 1057.5.
				listOfTracks [i].transform.localPosition = new Vector3 (80, 420 - (212.5f * (i - (listOfTracks.Count - 1))), -1);
			}
			currentTrackManager.cachedBacking.spriteId = currentTrackManager.cachedBacking.GetSpriteIdByName ("ship-backing-hi");
			currentTrackManager.cachedBacking.GetComponent<MenuAnimations> ().ManualStart ();
		}
		GameManager.Current.gameStatus = GameStatus.SelectingTracks;
	}
	/// <summary>
	/// Creates the list of tracks.
	/// </summary>
	private void CreateListOfTracks ()
	{
		for (int i = 0; i < GameManager.Current.defaultTracks.Count; i++) {
			GameObject newObject = Instantiate (trackPrefab) as GameObject;
			tk2dSprite trackTitle = newObject.GetComponent<tk2dSprite>();
			tk2dTextMesh trackName = newObject.transform.FindChild("Track/TrackName").GetComponent<tk2dTextMesh>();
			tk2dSprite trackBacking = newObject.transform.FindChild("Track/TrackBacking").GetComponent<tk2dSprite>();
			tk2dSprite trackIcon = newObject.transform.FindChild("Track/Icon").GetComponent<tk2dSprite>();
			TrackManager trackManager = newObject.GetComponent<TrackManager>();
			newObject.transform.parent = cachedSelectTracksTranform;
			// Entries are stacked 212.5 apart from y 420. The third entry is at 420 - 425 = -5.
			newObject.transform.localPosition = new Vector3 (80, 420 - (212.5f * i), -1);
			// The object name is the index followed by the track name. The check below relies on
			// this form.
			newObject.name = i+GameManager.Current.defaultTracks [i].ToString ();
			trackName.text = GameManager.Current.defaultTracks [i].ToString ();
			trackName.Commit ();
			trackTitle.spriteId = trackTitle.GetSpriteIdByName ("track-"+(i+1)+"-title");
			trackBacking.cachedRenderer.enabled = trackTitle.cachedRenderer.enabled = trackBacking.enabled = false;
			trackIcon.spriteId = trackIcon.GetSpriteIdByName ("track-"+(i+1)+"-small");
			trackIcon.cachedRenderer.enabled = trackTitle.cachedRenderer.enabled = trackIcon.enabled = false;
			// Only the entry with this object name starts highlighted.
			if (newObject.name == "0Hlix") {
				trackBacking.spriteId = trackBacking.GetSpriteIdByName ("ship-backing-hi");
			}
			foreach (Transform tran in newObject.GetComponentsInChildren<Transform>())
				tran.gameObject.layer = 8;
			listOfTracks.Add (trackManager);
		}
		// Custom tracks are listed only when fullGame equals 1.
		if (GameManager.Current.fullGame == 1) {
			CreateListOfCustomTracks ();
		}
	}
	/// <summary>
	/// Creates the list of custom tracks.
	/// </summary>
	public void CreateListOfCustomTracks ()
	{
		GameManager.Current.UpdateCustomTracks ();
		for (int i = 0; i < GameManager.Current.customTrackNames.Count; i++) {
			GameObject newObject = Instantiate (trackPrefab) as GameObject;
			tk2dSprite trackTitle = newObject.GetComponent<tk2dSprite>();
			TrackManager trackManager = newObject.GetComponent<TrackManager>();
			tk2dTextMesh trackName = newObject.transform.FindChild("Track/TrackName").GetComponent<tk2dTextMesh>();
			tk2dSprite trackBacking = newObject.transform.FindChild("Track/TrackBacking").GetComponent<tk2dSprite>();
			tk2dSprite trackIcon = newObject.transform.FindChild("Track/Icon").GetComponent<tk2dSprite>();
			newObject.transform.parent = cachedSelectTracksTranform;
			// Custom tracks continue the stack below the default tracks.
			newObject.transform.localPosition = new Vector3 (80, 420 - (212.5f * (i + GameManager.Current.defaultTracks.Count)), -1);
			newObject.name = i+GameManager.Current.customTrackNames [i].ToString ();
			trackName.text = GameManager.Current.customTrackNames [i].ToString ();
			trackName.Commit ();
			// Custom tracks reuse the first track's title and icon sprites.
			trackTitle.spriteId = trackTitle.GetSpriteIdByName ("track-1-title");
			trackBacking.cachedRenderer.enabled = trackTitle.cachedRenderer.enabled = trackBacking.enabled = false;
			trackIcon.spriteId = trackIcon.GetSpriteIdByName ("track-1-small");
			trackIcon.cachedRenderer.enabled = trackTitle.cachedRenderer.enabled = trackIcon.enabled = false;
			foreach (Transform tran in newObject.GetComponentsInChildren<Transform>())
				tran.gameObject.layer = 8;
			listOfTracks.Add (trackManager);
		}
	}
	
	/// <summary>
	/// Restarts the race button, will restart the track but deletes all the text/gui assets and races the ships again.
	/// </summary>
	public void RestartRace ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		//Flurry tracking
		FlurryAndroid.logEvent("Race Restarted => " + GameManager.Current.levelToLoad, dictionary, false);
		cachedMiddleButton.cachedRenderer.enabled =
		cachedRightButton.cachedRenderer.enabled =
		cachedLeftButton.cachedRenderer.enabled =
		cachedMiddleButtonText.cachedRenderer.enabled =
		cachedRightButtonText.cachedRenderer.enabled =
		cachedLeftButtonText.cachedRenderer.enabled = false;
		
		// We sort back the ships
		ships.Sort (m_ShipStart);
		// We remove these before resetting
		seconds = 3;
		// gameHasLoaded is cleared while the ships are reset, so Update cannot start the countdown
		// part-way through.
		gameHasLoaded = false;
		alreadyBegan = false;
		shipsFinished.Clear ();
		shipsRacing.Clear ();
		shipsGivenUp.Clear ();
		// shipsReady is counted again as each ship finishes coPlaceOnLine.
		shipsReady = 0;
		countdownCamera.enabled = false;
		foreach (ShipController ship in ships) {
			shipsRacing.Add (ship);
			ship.ToggleBoostAssets (false);
			// The ship's running coroutines are stopped before it is reset and placed again.
			ship.StopAllCoroutines ();
			ship.BecomeCocoon ();
			ship.MasterReset ();
			ship.cachedLeftWingSprite.cachedTransform.localPosition = ship.initialPositionLeftWing;
			ship.cachedRightWingSprite.cachedTransform.localPosition = ship.initialPositionRightWing;
			ship.StartCoroutine (ship.coPlaceOnLine ());
		}
		SetCameraPositions ();
		countdownCamera.orthographicSize=540;
		gameHasLoaded = true;
		gameUI.RemoveResults ();
	}

	public void GoToMainMenu ()
	{
		// From the results screen the game leaves at once. From the pause menu a Yes/No prompt is
		// shown first.
		if (GameManager.Current.gameStatus == GameStatus.ShowingResults) {
			SoundTempoReader.Current.enabled = false;
			GameManager.Current.gameStats.Clear ();
			if (SoundManager.Current)
				SoundManager.Current.PlayMusic (SoundManager.Current.cachedSoundBox.GetMusicForKey ("MainMenu"), 1);
			StartCoroutine (coLoadMainMenu ());
		} else {
			// The status the quit prompt was opened from is saved. CancelQuitingGame restores it.
			quitStatus = GameManager.Current.gameStatus;
			GameManager.Current.gameStatus = GameStatus.Race;
			previouslyUsedTextMesh.Clear ();
			// Information lines that were visible are hidden and remembered, so a cancel can show
			// them again.
			foreach (tk2dTextMesh element in cachedGameInformation) {
				if (element.cachedRenderer.enabled) {
					previouslyUsedTextMesh.Add(element);
					element.cachedRenderer.enabled = false;
				}
			}
			
			giveUpMessageText.text = "Are you sure you want to Quit?";
			giveUpMessageText.Commit ();
			rightText.text = "Yes";
			rightText.Commit ();
			leftText.text = "No";
			leftText.Commit ();
			middleText.text = "-";
			middleText.Commit ();
			rightSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_O");
			leftSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_A");
			rightText.cachedRenderer.enabled =
			giveUpMessageText.cachedRenderer.enabled =
			leftText.cachedRenderer.enabled =
			leftSprite.cachedRenderer.enabled =
			rightSprite.cachedRenderer.enabled = true;
			GameManager.Current.gameStatus = GameStatus.QuitGame;
		}
	}

	private void CancelQuitingGame ()
	{
		GameManager.Current.gameStatus = GameStatus.Race;
		foreach (tk2dGuiElement element in previouslyUsedTextMesh)
			if (element.cachedRenderer)
				element.cachedRenderer.enabled = true;
		rightText.text = "Resume";
		rightText.Commit ();
		leftText.text = "Quit";
		leftText.Commit ();
		rightSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_A");
		leftSprite.spriteId = rightSprite.GetSpriteIdByName ("OUYA_Y");
		giveUpMessageText.cachedRenderer.enabled = false;
		// This returns to whichever menu opened the quit prompt.
		GameManager.Current.gameStatus = quitStatus;
	}

	private void ContinueToMainMenu ()
	{
		SoundTempoReader.Current.enabled = false;
		GameManager.Current.gameStats.Clear ();
		if (SoundManager.Current)
			SoundManager.Current.PlayMusic (SoundManager.Current.cachedSoundBox.GetMusicForKey ("MainMenu"), 1);
		StartCoroutine (coLoadMainMenu ());
	}
	
	/// <summary>
	/// Method for going back to the main menu from results screen, after a delay.
	/// </summary>
	private IEnumerator coLoadMainMenu ()
	{
		GameManager.Current.gameStatus = GameStatus.Loading;
		countdownCamera.enabled = false;
		gameUI.RemoveResults ();
		// The game manager's ship list is emptied, so the next game starts again from firstRace.
		GameManager.Current.shipController.Clear();
		// Closing off flurry sessions
		FlurryAndroid.endTimedEvent ("In Main Game");
		FlurryAndroid.endTimedEvent ("Race Started");

		// The main menu is loaded additively before this object is destroyed, so the scene is
		// never left without a manager while loading.
		yield return Application.LoadLevelAdditiveAsync ("MainMenu");
		Destroy (gameObject);
		Resources.UnloadUnusedAssets ();
		GameManager.Current.gameStatus = GameStatus.MainMenu;
	}

	/// <summary>
	/// Spawns the weapon.
	/// </summary>
	public void SpawnWeapon ()
	{
		// Weapon pick-ups exist only in multiplayer.
		if (GameManager.Current.multiplayer) {
			// A different track name means the track has changed. The old pick-ups and parent
			// records are discarded before new ones are placed.
			if (trackMaker.trackName != trackName) {
				trackName = trackMaker.trackName;
				pickUpParents.Clear ();
				foreach (WeaponPickUpManager pickup in weaponsPickUpList) {
					if (pickup) {
						Destroy (pickup.gameObject);
					}
				}
				weaponsPickUpList.Clear ();
				// One pick-up is spawned per four track pieces, using integer division. For
				// example, 22 pieces give 5 pick-ups, and a track with fewer than 4 pieces gives
				// none.
				numberOfPickupsToSpawn = trackMaker.generatedTrack.Count / 4;
				// Pick-ups are not placed on the track with this name, here or in SpawningWeapon.
				if (trackName != "5ync") {
					for (int i = 0; i < numberOfPickupsToSpawn; i++) {
						WeaponPickUpManager pickUp = Instantiate (weaponObject) as WeaponPickUpManager;
						SpawningWeapon (pickUp);
					}
				}
			} else if (trackName != "5ync" && pickUpParents.Count == 0) {
				numberOfPickupsToSpawn = trackMaker.generatedTrack.Count / 4;
				for (int i = 0; i < numberOfPickupsToSpawn; i++) {
					WeaponPickUpManager pickUp = Instantiate (weaponObject) as WeaponPickUpManager;
					SpawningWeapon (pickUp);
				}
			}
		}
	}
	/// <summary>
	/// Spawning a weapon pick up.
	/// </summary>
	/// <param name="pickUp">Pick up.</param>
	private void SpawningWeapon (WeaponPickUpManager pickUp)
	{
		if (GameManager.Current.multiplayer && trackName != "5ync") {
			// With no eligible piece left the draw below could never end: the pick-up is dropped.
			if (!trackMaker.generatedTrack.Exists (piece => piece != GameManager.Current.startPiece.transform && !pickUpParents.Contains (piece)
				&& piece.GetComponent<TrackPositioning> ().trackType != TrackType.HalfTrack && !piece.GetComponent<TrackPositioning> ().trackType.ToString ().Contains ("Thin"))) {
				Destroy (pickUp.gameObject);
				return;
			}
			// A random piece is drawn. If it is not usable, the method calls itself again with the
			// same pick-up until it lands on an eligible piece.
			int pieceIndex = UnityEngine.Random.Range (0, trackMaker.generatedTrack.Count);
			Transform weaponParent = trackMaker.generatedTrack [pieceIndex];
			// The start piece is never used as a pick-up parent.
			if (weaponParent == GameManager.Current.startPiece.transform)
			{
				SpawningWeapon (pickUp);
				return;
			}
			// Each track piece holds at most one pick-up. pickUpParents records the pieces already
			// used.
			if (!pickUpParents.Exists (element => element == weaponParent)) {
				TrackPositioning trackPositioning = weaponParent.GetComponent<TrackPositioning> ();
				// Half-track pieces and pieces whose type name contains "Thin" are rejected, and
				// the draw is retried.
				if (trackPositioning.trackType != TrackType.HalfTrack) {
					if (!trackPositioning.trackType.ToString ().Contains ("Thin")) {
						if (weaponParent != GameManager.Current.startPiece.transform) {
							pickUp.transform.parent = weaponParent;
							pickUpParents.Add (weaponParent);
							pickUp.transform.localScale = Vector3.one;
							pickUp.transform.localPosition = new Vector3 (0, 0, -6);
							// The pick-up is turned 90 degrees from its parent piece's z rotation,
							// so it lines up with that piece.
							pickUp.transform.localEulerAngles = new Vector3 (0, 0, 90 + weaponParent.localEulerAngles.z);
							//  We use a random number and then check against the corresponding
							//  weapon type in our list of weapons. 
							int rnd = UnityEngine.Random.Range (0, GameManager.Current.allWeapons.Count);
							//  This is the part that defines the weapon type of the pick up, pulling it from the list.
							pickUp.weaponType = GameManager.Current.allWeapons [rnd];
							pickUp.cachedSprite.cachedRenderer.enabled = true;
							// The collider is enabled as a trigger, so ships pass through the
							// pick-up rather than collide with it.
							pickUp.cachedSprite.cachedCollider.enabled = pickUp.cachedSprite.cachedCollider.isTrigger =true;
							pickUp.cachedSprite.color = new Color (pickUp.cachedSprite.color.r, pickUp.cachedSprite.color.g, pickUp.cachedSprite.color.b, 1);
							pickUp.cachedSprite.cachedTransform.localScale = new Vector3 (1, 1, 1);
							weaponsPickUpList.Add (pickUp);
						} else {
							SpawningWeapon (pickUp);
						}
					} else {
						SpawningWeapon (pickUp);
					}
				} else {
					SpawningWeapon (pickUp);
				}
			} else {
				SpawningWeapon (pickUp);
			}

		}
	}
	#region Some Cool Methods for stuff I use frequently

	/// <summary>
	/// Changes the button text and sprite.
	/// </summary>
	/// <param name="spriteToChange">Sprite to change.</param>
	/// <param name="textMeshToChange">Text mesh to change.</param>
	/// <param name="newSpriteName">New sprite name.</param>
	/// <param name="newText">New text.</param>
	private void ChangeButtonTextAndSprite (tk2dSprite spriteToChange, tk2dTextMesh textMeshToChange, string newSpriteName, string newText)
	{
		spriteToChange.spriteId = spriteToChange.GetSpriteIdByName (newSpriteName);
		textMeshToChange.text = newText;
		textMeshToChange.Commit ();
	}

	#region C# GETSET + spares for cool defaults that I use! 

	public tk2dGuiElement[] cachedPauseMenuAssets {
		get {
			// These getters find their objects by path on first use and cache the result. Renaming
			// the objects in the hierarchy breaks them.
			if (m_PauseMenuAssets == null) {
				m_PauseMenuAssets = gameUI.transform.FindChild ("PauseMenu").GetComponentsInChildren<tk2dGuiElement> ();
			}
			return m_PauseMenuAssets;
		}
	}
	public FourVertexGradient[] cachedHoriLines {
		get {
			if (m_HoriLines == null) {
				m_HoriLines = new FourVertexGradient[]{transform.FindChild ("BackgroundCamera/HoriLine1").GetComponent<FourVertexGradient> (),transform.FindChild ("BackgroundCamera/HoriLine2").GetComponent<FourVertexGradient> (),transform.FindChild ("BackgroundCamera/HoriLine3").GetComponent<FourVertexGradient> ()};
			}
			return m_HoriLines;
		}
	}
	public FourVertexGradient[] cachedVertLines {
		get {
			if (m_VertLines == null) {
				m_VertLines = new FourVertexGradient[]{transform.FindChild ("BackgroundCamera/VertLine1").GetComponent<FourVertexGradient> (),transform.FindChild ("BackgroundCamera/VertLine2").GetComponent<FourVertexGradient> (),transform.FindChild ("BackgroundCamera/VertLine3").GetComponent<FourVertexGradient> ()};
			}
			return m_VertLines;
		}
	}
	public tk2dTextMesh[] cachedGameInformation {
		get {
			if (m_GameInformation == null) {
				m_GameInformation = new tk2dTextMesh[]{gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information1").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information2").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information3").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information4").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information5").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information6").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information7").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information8").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information9").GetComponent<tk2dTextMesh> (),gameUI.transform.FindChild ("PauseMenu/PauseMenuBacking/GameMode/Information10").GetComponent<tk2dTextMesh> ()};
			}
			return m_GameInformation;
		}
	}
	public tk2dGuiElement[] cachedHowToPlayAssets {
		get {
			if (m_HowToPlayAssets == null) {
				m_HowToPlayAssets = gameUI.transform.FindChild ("ControllerHelp").GetComponentsInChildren<tk2dGuiElement> ();
			}
			return m_HowToPlayAssets;
		}
	}
	public Transform cachedSelectTracksTranform {
		get {
			if (m_SelectTracksTransform == null) {
				m_SelectTracksTransform = gameUI.transform.FindChild ("SelectTracksOptions").transform;
			}
			return m_SelectTracksTransform;
		}
	}
	public tk2dSprite cachedMiddleButton {
		get {
			if (m_BlueButton == null) {
				m_BlueButton = gameUI.transform.FindChild ("ResultScreen/ResultsBacking/ButtonBlue").GetComponent<tk2dSprite> ();
			}
			return m_BlueButton;
		}
	}
	public tk2dTextMesh cachedMiddleButtonText {
		get {
			if (m_TextBlueButton == null) {
				m_TextBlueButton = cachedMiddleButton.cachedTransform.FindChild ("BlueText").GetComponent<tk2dTextMesh> ();
			}
			return m_TextBlueButton;
		}
	}
	public tk2dSprite cachedLeftButton {
		get {
			if (m_YellowButton == null) {
				m_YellowButton = gameUI.transform.FindChild ("ResultScreen/ResultsBacking/ButtonYellow").GetComponent<tk2dSprite> ();
			}
			return m_YellowButton;
		}
	}
	public tk2dTextMesh cachedLeftButtonText {
		get {
			if (m_TextYellowButton == null) {
				m_TextYellowButton = cachedLeftButton.cachedTransform.FindChild ("YellowText").GetComponent<tk2dTextMesh> ();
			}
			return m_TextYellowButton;
		}
	}
	public tk2dSprite cachedRightButton {
		get {
			if (m_RedButton == null) {
				m_RedButton = gameUI.transform.FindChild ("ResultScreen/ResultsBacking/ButtonRed").GetComponent<tk2dSprite> ();
			}
			return m_RedButton;
		}
	}
	public tk2dTextMesh cachedRightButtonText {
		get {
			if (m_TextRedButton == null) {
				m_TextRedButton = cachedRightButton.cachedTransform.FindChild ("RedText").GetComponent<tk2dTextMesh> ();
			}
			return m_TextRedButton;
		}
	}
	#endregion
	#endregion
}
