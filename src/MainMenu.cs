/*
 * Runs the front-end menu scene as a state machine keyed on GameManager.Current.gameStatus. Update
 * polls the controllers each frame and sends button and stick input to a handler chosen by that
 * status. The handlers start coroutines that slide button groups off and on screen, and only then
 * write the next status. Start prepares the enums, attributes and stored profiles. The first
 * button press runs a chain of coroutines that reads the track lists, builds the track buttons and
 * brings in the main menu. OptionSelected and BackPressed then route each choice to a sub-screen,
 * and choosing a ship or the level editor loads another scene additively, after which this object
 * destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using LitJson;
using System.Text;

/// <summary>
/// Also acts as the OUYA gamer info listener; Start registers it and the three OuyaFetchGamerInfo
/// methods below are the callbacks that receive the result of the fetch started in ShowLoading.
/// </summary>
public class MainMenu : MonoBehaviour, OuyaSDK.IFetchGamerInfoListener
{	
	/// <summary>
	/// Every OuyaButton value, filled from the enum in Start. The join loop in Update and the
	/// multiplayer lobby loop over it so that a release of any button on any controller is noticed.
	/// </summary>
	private List<OuyaButton> listOfButtons = new List<OuyaButton>();
	
	//GameObjects to be used to access multi-player functionalities
	public OuyaPlayer observedPlayer;											
	
	//These will be used to check the amount of controllers present, and detect when a new player has joined
	public int controllerCount;									
	
	//A reference to the players object
	public FourVertexGradient playerObject;

	//List of transforms that help the system position the players
	public List<Transform> teamsPositions;	
	
	//Cached Assets List
	private List<KeyValuePair<tk2dGuiElement, float>> mainMenuButtonsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	/// <summary>
	/// Each ...WithYPos list pairs a button with the resting local Y it had when
	/// coAnimateMainMenuOptions ran. The slide coroutines match a pair to a button by transform
	/// name and ease between that Y and 900, so renaming a button in the scene stops it sliding
	/// back into place.
	/// </summary>
	private List<KeyValuePair<tk2dGuiElement, float>> playOptionsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	/// <summary>
	/// Public, so its contents come from the scene; coGoToNextOptions makes it the navigation list
	/// whenever the play options screen is entered and selects its element 0 first, so it must hold
	/// at least one button.
	/// </summary>
	public List<tk2dGuiElement> playOptions = new List<tk2dGuiElement>();
	private List<KeyValuePair<tk2dGuiElement, float>> difficultiesOptionsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	/// <summary>
	/// The plain button lists are the navigation order for one screen each;
	/// coAnimateMainMenuOptions sorts them with m_MenuButtonsComparer, and currentButtonsList
	/// points at whichever belongs to the screen on show.
	/// </summary>
	private List<tk2dGuiElement> difficultiesOptions = new List<tk2dGuiElement>();
	private List<KeyValuePair<tk2dGuiElement, float>> shipsOptionsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	private List<tk2dGuiElement> shipsOptions = new List<tk2dGuiElement>();
	private List<KeyValuePair<tk2dGuiElement, float>> tracksOptionsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	private List<tk2dGuiElement> tracksOptions = new List<tk2dGuiElement>();
	private List<KeyValuePair<tk2dGuiElement, float>> gameModesOptionsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	private List<tk2dGuiElement> gameModesOptions = new List<tk2dGuiElement>();
	private List<KeyValuePair<tk2dGuiElement, float>> toggleOptionsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	private List<tk2dGuiElement> toggleOptions = new List<tk2dGuiElement>();
	/// <summary>
	/// Main menu navigation list, in cachedMenuButtons array order. It is built once in
	/// coAnimateMainMenuOptions and rebuilt without the BuyGame button by BuyGameClosedPressed once
	/// the game is owned.
	/// </summary>
	private List<tk2dGuiElement> menuButtons = new List<tk2dGuiElement>();
	/// <summary>
	/// The list that up and down navigation walk. Navigation starts from IndexOf(currentButton), so
	/// currentButton has to be an item of this list; coGoToNextOptions and coBackFromMenuOption
	/// replace the list on every screen change.
	/// </summary>
	public List<tk2dGuiElement> currentButtonsList = new List<tk2dGuiElement>();
	/// <summary>
	/// Lobby cards for joined players, looked up by a player's index in
	/// GameManager.Current.playersUsed. AddPlayer names each card after that index and sorts the
	/// list with m_SortByName; ResetAllPlayer empties it without destroying the cards.
	/// </summary>
	private List<FourVertexGradient> allPlayersObjects = new List<FourVertexGradient>();
	/// <summary>
	/// Built-in track names read from the tracks text asset. LoadTracks appends to it and does not
	/// clear it, and navigation detects the track screen by looking for element 0 in the first
	/// button's name.
	/// </summary>
	private List<string> allTracks = new List<string>();
	private List<Ships> allAvailableShips = new List<Ships>();
	/// <summary>
	/// The screen that closeOptions slides back to. OptionsPressedMenu and OptionsPressedTracks set
	/// these fields, and every coGoToNextOptions call also overwrites them with the screen being
	/// left.
	/// </summary>
	public List<KeyValuePair<tk2dGuiElement, float>> previousButtonsWithYPos = new List<KeyValuePair<tk2dGuiElement, float>>();
	public List<tk2dGuiElement> previousListOfButtons = new List<tk2dGuiElement>();

	//Cached Transform
	Transform m_Transform;
	/// <summary>
	/// Caches this component's transform on first read. The teardown coroutines destroy the object
	/// through this property.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if(m_Transform == null)
			{
				m_Transform = transform;
			}
			return m_Transform;
		}
	}
	
	//Main Menu Animation cached Items
	tk2dSprite m_PressAnyButtonSprite;
	/// <summary>
	/// Each m_ field from here on is filled the first time its matching cached... property near the
	/// end of the class is read. Other code should read the property, since the field stays null
	/// until that first read.
	/// </summary>
	tk2dSprite m_Logo;
	tk2dSprite m_Rings;
	tk2dSprite m_BlueBackgroundLines;
	
	//Cached Ship
	tk2dGuiElement[] m_Ship;
	
	//Cached Spinning Discs
	tk2dSprite[] m_SpinningDiscs;


	//Cached main menu screens
	Transform m_MainMenuTransform;
	tk2dSprite m_MainMenuBackground;
	tk2dSprite m_OptionsTop;
	tk2dSprite m_OptionsBottom;
	
	//Cached Menu Buttons
	tk2dButton[] m_MenuButtons;
	
	//Cached Credits
	tk2dGuiElement[] m_Credits;

	//Cached Tutorials
	tk2dGuiElement[] m_Tutorials;
	
	//Cached Highscores
	tk2dGuiElement[] m_HighScoresAssets;
	
	//Option Highlight Item
	tk2dSprite m_OptionHighlight;
	
	//Cached vertical rectangle item sets
	tk2dSprite[] m_VerticalRectangleSet;

	//Cached Play Options
	tk2dButton[] m_PlayOptions;
	
	//Cached Difficulty Options
	tk2dButton[] m_DifficultiesOptions;
	
	//Cached Ship Options
	tk2dButton[] m_ShipOptions;
	Transform m_SelectShipsTransform;

	//cached Track Options
	Transform m_SelectTracksTransform;

	//Cached ShipAttributes
	tk2dGuiElement[] m_ShipAttributesAssets;
	
	//Cached TrackAttributes
	tk2dGuiElement[] m_TrackAttributesAssets;
	
	//Cached Ship Title
	tk2dTextMesh m_ShipTitle;
	
	//Cached Ship Icon
	tk2dSprite m_ShipIcon;
	
	//Cached Ship Image
	tk2dSprite m_ShipImage;
	
	//Cached Handling Assets
	tk2dSprite[] m_HandlingAssets;
	
	//Cached Acceleration Assets
	tk2dSprite[] m_AccelerationAssets;
	
	//Cached Speed Assets
	tk2dSprite[] m_SpeedAssets;

	//Cached Tracks list
	tk2dButton[] m_Tracks;
	
	//Empty prefab to load Trackss
	public GameObject trackPrefab;

	//Cached multiplayer instructions
	tk2dTextMesh[] m_MultiplayerInstructionText;
	
	//Cached Track Title
	tk2dTextMesh m_TrackTitle;
	
	//Cached Track Icon
	tk2dSprite m_TrackIcon;
	
	//Cached Track Image
	tk2dSprite m_TrackImage;
	
	//Cached Track Lap Record
	tk2dTextMesh m_TrackLapRecord;

	//Controller Icon while loading
	tk2dSprite m_LoadingController;

	//Cached loading fade
	FourVertexGradient m_BigFade;

	//Cached ship selection number
	tk2dSprite m_PlayerShipSelectionNumber;

	//Cached loading screen items
	tk2dSprite m_LoadingScreenTrack;
	string[] m_HintsAndTips;
	tk2dTextMesh m_HintsAndTipsText;

	//Cached highscore entries
	HighScoreUI[] m_HighScoreTextAssets;

	//Cached game modes
	Transform m_GameModesTransform;
	/// <summary>
	/// coAnimateToLoading sets this to null so that cachedGameModeOptions looks the Race button up
	/// again on its next read.
	/// </summary>
	tk2dButton[] m_GameModeOptions;

	//Cached options and buy game screens
	tk2dGuiElement[] m_OptionsAssets;
	tk2dGuiElement[] m_BuyGameAssets;
	tk2dGuiElement[] m_ToggleOptions;

	//Cached ship animation
	ShipAnimation m_ShipAnimation;

	//Rotate/Scale/Move objects
	public Rotate[] rotatingObjects;

	/// <summary>
	/// Like rotatingObjects, these are enabled in Start and disabled once a race or level editor
	/// load begins, through the Toggle... methods below.
	/// </summary>
	public Scale[] scalingObjects;

	public ObjectRepeator[] repeatingObjects;

	//Current button
	public tk2dGuiElement currentButton;							

	//Reference to the ship prefab
	public ShipManager shipPrefab;
	
	//Visual indicoators and sorting classes
	protected Comparer m_Comparer;
	/// <summary>
	/// Both comparers are created in Start. coAnimateMainMenuOptions sorts with them, so it must
	/// not run before Start has finished.
	/// </summary>
	protected MenuButtonsComparer m_MenuButtonsComparer;
	
	/// <summary>
	/// Index in profileNames of the name last shown by a profile scroll. It is shared by all
	/// players, so it reflects whichever player scrolled last.
	/// </summary>
	public int currentProfileIndex;

	// to control whether the controller device should continuously scan for new controllers
	private bool continuousScan = true;
	
	// how does the dead zone on the analog stick work: radial, axial, or xaxis/yaxis separately
	private DeadzoneType deadzoneType = DeadzoneType.RADIAL;
	
	// the dead zone on the analog stick
	private float deadzone = 0.25f;						

	// at what threshold at we get axis and button events for the trigger press
	private float triggerThreshold = 0.1f;
	
	/// <summary>
	/// Shown and hidden together with the track list by ToggleTrackAssets.
	/// </summary>
	public tk2dSprite uButton;
	public tk2dTextMesh uButtonText;

	/// <summary>
	/// LoadAttributes reads octaneTextAsset. LoadTracks reads octaneTracks when
	/// GameManager.Current.fullGame is 0 and octaneTracksFullGame when it is 1.
	/// </summary>
	public TextAsset octaneTextAsset;
	public TextAsset octaneTracks;
	public TextAsset octaneTracksFullGame;
	
	/// <summary>
	/// Orders allPlayersObjects after each join in AddPlayer.
	/// </summary>
	protected SortByName m_SortByName = new SortByName();
	
	private int previousPlayer = 0;
	public tk2dGuiElement[] previousButtons;
	
	private TouchScreenKeyboard m_Keyboard;
	
	private tk2dSprite[] m_MultiplayerBackground;
	
	/// <summary>
	/// Re-sorts GameManager.Current.playerAndManager after every ready, unready or single-player
	/// registration.
	/// </summary>
	private PlayerManagerAndOuyaPlayerComparer playerManagerComparer;
	
	/// <summary>
	/// Every entry of the leaderboard on show, in server order. The three HighScoreUI panels hold
	/// references into this list, and GoNextData and GoPreviousData find each panel's position with
	/// IndexOf, which compares references.
	/// </summary>
	public List<JsonData> 	currentScoreHighScoreData = new List<JsonData>();
	
	private JsonData 		currentJsonData;
	/// <summary>
	/// One-based index into GameManager.Current.defaultTracks of the leaderboard track on show. For
	/// example, 1 is the first built-in track.
	/// </summary>
	private int 			currentLeaderboardTrackIndex;
	/// <summary>
	/// Stick latch: a push moves the selection once and clears this flag, and the flag is set again
	/// only when the stick reads exactly 0, so a held stick does not repeat.
	/// </summary>
	private bool 			canScroll = true;
	/// <summary>
	/// Stick Y threshold for one menu step. At 0.5, a push to 0.6 moves up one item and a push to
	/// -0.6 moves down one item, while 0.4 does nothing.
	/// </summary>
	public float 			analogueRegister = 0.5f;
	
	/// <summary>
	/// Parameters attached to the analytics events. Start adds the platform entry, and the shown
	/// code adds nothing else.
	/// </summary>
	private Dictionary<string, string> dictionary;
	
	/// <summary>
	/// Number of track buttons built, built-in plus custom. Track navigation stops at index
	/// totalTracks - 1.
	/// </summary>
	public int totalTracks = 0;

	public Tutorial tutorial;

	public tk2dTextMesh errorText;
	
	/// <summary>
	/// Turns every ObjectRepeator on or off. Together with the Rotate and Scale versions below,
	/// Start switches these on and the race and level editor load coroutines switch them off.
	/// </summary>
	void ToggleRepeatingObject(bool on)
	{
		for(int i = 0; i < repeatingObjects.Length; i++)
		{
			repeatingObjects[i].enabled = on;
		}
	}
	
	void ToggleRotatingObjects(bool on)
	{
		for(int i = 0; i < rotatingObjects.Length; i++)
		{
			rotatingObjects[i].enabled = on;
		}
	}
	
	void ToggleScalingObjects(bool on)
	{
		for(int i = 0; i < scalingObjects.Length; i++)
		{
			scalingObjects[i].enabled = on;
		}
	}
	
	/// <summary>
	/// Splits the attribute text into lines, then each line at commas, and appends every piece to
	/// GameManager.Current.info in file order. Empty pieces from blank lines or a trailing newline
	/// are appended as well. Each call appends again, so the list grows with every call.
	/// </summary>
	public void LoadAttributes()
	{
		string[] lines = octaneTextAsset.text.Split('\n');
			
		//Split by comma
		foreach(string line in lines)
		{
			string[] entries = line.Split(',');
			if (entries.Length > 0)
			{
				foreach(string entry in entries)
				{	
					GameManager.Current.info.Add(entry);
				}
			}
		}
	}
	
	/// <summary>
	/// Chooses the trial or full track list by GameManager.Current.fullGame; any other value leaves
	/// a single empty name. Every comma-separated name on every line goes into allTracks and into a
	/// freshly cleared defaultTracks, for example "A,B\nC" gives A, B and C. The method yields one
	/// frame and then starts GetAllTrackScores.
	/// </summary>
	public IEnumerator LoadTracks()
	{
		string[] result = new string[] {string.Empty};
		
		switch(GameManager.Current.fullGame)
		{
			case 0:
					result = octaneTracks.text.Split('\n');
					break;
			case 1:
					result = octaneTracksFullGame.text.Split('\n');
					break;
		}
		
		// Both shared lists are reset here so the names are not stacked on an earlier load.
		// defaultTrackAndScore is only cleared in this method.
		GameManager.Current.defaultTracks.Clear();
		GameManager.Current.defaultTrackAndScore.Clear();

		//Split by comma
		foreach(string s in result)
		{
			string[] entries = s.Split(',');
			if (entries.Length > 0)
			{
				foreach(string entry in entries)
				{	
					allTracks.Add(entry);
					GameManager.Current.defaultTracks.Add(entry);
				}
			}
		}
		yield return 0;
		
		// Not waited on: the loading sequence carries on while the scores are fetched.
		StartCoroutine(GameManager.Current.GetAllTrackScores());
	}
	
	/// <summary>
	/// Instantiates one ShipManager per Ships enum value under the ship selection transform,
	/// stacked 212.5 apart from local Y 420, so the ships sit at 420, 207.5, -5 and so on. shipID
	/// is one-based and feeds sprite names in UpdateAttributes. Start runs this before
	/// coAnimateMainMenuOptions first reads cachedShipOptions, which collects the buttons under the
	/// same transform.
	/// </summary>
	void CreateListOfShips()
	{
		for(int i = 0; i < allAvailableShips.Count; i++)
		{
			ShipManager ship = Instantiate(shipPrefab) as ShipManager;
			ship.transform.parent = cachedSelectShipsTranform;
			ship.transform.localPosition = new Vector3(75, 420 - (212.5f * i), -1);
			ship.name = allAvailableShips[i].ToString();
			ship.shipName = allAvailableShips[i];
			ship.shipID = i+1;
			ship.CorrectDetails();
		}
	}
	
	/// <summary>
	/// Builds one button per built-in track, one per frame, under the track selection transform,
	/// 212.5 apart from local Y 300. Each name is the index followed by the track name, so track
	/// "X" at index 0 is named "0X". ToggleTrackAssets selects the button named "0Hlix", which
	/// exists only when the first listed track is named Hlix. All renderers start hidden, and the
	/// icon uses the one-based "track-N-small" sprite.
	/// </summary>
	IEnumerator CreateListOfTracks()
	{
		for(int i = 0; i < allTracks.Count; i++)
		{
			GameObject trackObject = Instantiate(trackPrefab) as GameObject;
			trackObject.transform.parent = cachedSelectTracksTranform;
			trackObject.transform.localPosition = new Vector3(20, 300 - (212.5f * i), -1);
			trackObject.name = i + allTracks[i].ToString();
			tk2dButton trackButton = trackObject.GetComponent<tk2dButton>();
			tk2dTextMesh trackText = trackObject.transform.FindChild("Track/TrackName").GetComponent<tk2dTextMesh>();
			tk2dSprite trackBacking = trackObject.transform.FindChild("Track/TrackBacking").GetComponent<tk2dSprite>();
			tk2dSprite trackIcon = trackObject.transform.FindChild("Track/Icon").GetComponent<tk2dSprite>();
			
			trackText.text = allTracks[i].ToString();
			trackText.Commit();
			
			trackBacking.cachedRenderer.enabled = trackBacking.enabled = trackButton.cachedRenderer.enabled = trackIcon.cachedRenderer.enabled = trackIcon.enabled = false;
			trackIcon.spriteId = trackIcon.GetSpriteIdByName("track-" + (i+1) + "-small");
			
			// The first button, when it is the one ToggleTrackAssets selects, starts with the
			// highlighted backing.
			if (trackObject.name == "0Hlix")
			{
				trackBacking.spriteId = trackBacking.GetSpriteIdByName("ship-backing-hi");
			}
			
			totalTracks++;
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Asks GameManager to refresh its custom track names, then adds one button per custom track
	/// after the built-in ones. Slot i sits at 420 - 212.5 * (i + allTracks.Count); with 5 built-in
	/// tracks, the first custom track sits at 420 - 1062.5 = -642.5. Every custom button uses the
	/// "track-1" title and small icon sprites. It runs before cachedTracks is first read, so these
	/// buttons are included in it.
	/// </summary>
	public IEnumerator CreateListOfCustomTracks()
	{
		GameManager.Current.UpdateCustomTracks();
		for(int i = 0; i < GameManager.Current.customTrackNames.Count; i++)
		{
			GameObject trackObject = Instantiate(trackPrefab) as GameObject;
			trackObject.transform.parent = cachedSelectTracksTranform;
			trackObject.transform.localPosition = new Vector3(80, 420 - (212.5f * (i + allTracks.Count)), -1);
			trackObject.name = i + GameManager.Current.customTrackNames[i].ToString();
			tk2dSprite trackSprite = trackObject.GetComponent<tk2dSprite>();
			tk2dTextMesh trackText = trackObject.transform.FindChild("Track/TrackName").GetComponent<tk2dTextMesh>();
			trackText.text = GameManager.Current.customTrackNames[i].ToString();
			trackText.Commit();
			trackSprite.spriteId = trackSprite.GetSpriteIdByName("track-1-title");
			tk2dSprite trackBacking = trackObject.transform.FindChild("Track/TrackBacking").GetComponent<tk2dSprite>();
			tk2dSprite trackIcon = trackObject.transform.FindChild("Track/Icon").GetComponent<tk2dSprite>();
			
			trackBacking.cachedRenderer.enabled = trackBacking.enabled = trackSprite.cachedRenderer.enabled = trackIcon.cachedRenderer.enabled = trackIcon.enabled = false;
			trackIcon.spriteId = trackIcon.GetSpriteIdByName("track-1-small");
			
			totalTracks++;
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Plays the clip stored under the key in the SoundManager's sound box. With no SoundManager
	/// present, nothing happens.
	/// </summary>
	void PlaySound(string soundToPlay)
	{
		if(SoundManager.Current)
		{
			SoundManager.Current.PlaySound(SoundManager.Current.cachedSoundBox.GetSoundForKey(soundToPlay));
		}
	}
	
	/// <summary>
	/// Stores the controller count reported by OuyaInput as playersRegistered. When the count has
	/// grown, it shows one message per new joystick name, using indexes from the old count up to
	/// the new count minus one. For example, going from 1 to 3 controllers reports names 1 and 2.
	/// </summary>
	void CheckForNewControllers()
	{
		//Automatically refreshes for new controllers
		int currentCount = OuyaInput.UpdateControllersNew();
		int previousCount = GameManager.Current.playersRegistered;
		GameManager.Current.playersRegistered = currentCount;
		if (previousCount < GameManager.Current.playersRegistered)
		{
			string [] joystickNames = Input.GetJoystickNames();
			Debug.Log("New Player Joined");							  //for debugging purposes
			
			//Ensure that all new controllers have been added...
			for (int i = (GameManager.Current.playersRegistered - previousCount), n = previousCount; n < previousCount + i; n++)
			{
				CustomMessages.Current.ShowMessage(joystickNames[n] + " Added", false, 1f);
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Registered first, before anything can call fetchGamerInfo; OnDestroy removes the
		// registration.
		OuyaSDK.registerFetchGamerInfoListener ( this );
		
		// Input settings come from the fields: continuous scanning, a radial dead zone of 0.25 and
		// a trigger threshold of 0.1.
		OuyaInput.SetContinuousScanning(continuousScan);
		OuyaInput.SetDeadzone(deadzoneType, deadzone);
		OuyaInput.SetTriggerThreshold(triggerThreshold);
		OuyaInput.UpdateControllers();
		
		playerManagerComparer = new PlayerManagerAndOuyaPlayerComparer();

		//Get the ships that are available
		allAvailableShips = Enum.GetValues(typeof(Ships)).Cast<Ships>().ToList();

		//Get all the buttons of the controller
		listOfButtons = Enum.GetValues(typeof(OuyaButton)).Cast<OuyaButton>().ToList();

		//Get a list of all the players for menu controls
		GameManager.Current.playersAvailable = Enum.GetValues(typeof(OuyaPlayer)).Cast<OuyaPlayer>().ToList();
		// none is not a controller, so it is removed before the join and lobby loops go over this
		// list.
		GameManager.Current.playersAvailable.Remove(OuyaPlayer.none);
		
		//For sorting out the order of assets
		m_Comparer = new Comparer();
		// Created here, before coAnimateMainMenuOptions needs them for sorting.
		m_MenuButtonsComparer = new MenuButtonsComparer();
		
		// get the objects to obey the main menu state
		ToggleScalingObjects(true);
		ToggleRotatingObjects(true);
		ToggleRepeatingObject(true);
		
		LoadAttributes();
		
		dictionary = new Dictionary<string, string>();
		dictionary.Add("Platform", "OUYA");

		// First run: with no FirstLoad key, SavePlayerProfiles writes GameManager's current
		// profile names, reloads them and sets FirstLoad to 1.
		if(PlayerPrefs.GetInt("FirstLoad", 0) < 1)
		{
			SavePlayerProfiles();
		}

		// Starts with an empty lobby and reloads the profiles from PlayerPrefs, which fills
		// allPlayers before anyone joins.
		ResetAllPlayer();

		CreateListOfShips();
		
		// In the trial build, a notice is shown through TimeKeeper with the arguments 5 and false.
		if(GameManager.Current.fullGame == 0)
		{
			TimeKeeper.Current.TurnOn("Free Version", 5f, false);
		}
	}
	
	void OnDestroy()
	{
		// Matches the registration in Start, so the callbacks are not sent to a destroyed menu.
		OuyaSDK.unregisterFetchGamerInfoListener ( this );
	}
	
	/// <summary>
	/// Shows the stored API error text over the big fade. When nothing is stored, it shows "Error".
	/// </summary>
	void ShowErrorMessage()
	{
		string message = PlayerPrefs.GetString("APIERROR", "Error");
		errorText.text = message;
		errorText.Commit();
		cachedBigFade.cachedRenderer.enabled = errorText.cachedRenderer.enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The controller state is refreshed before any button or axis query below.
		OuyaInput.UpdateControllers();

		if(GameManager.Current.gameStatus == 0)												//This will be used to get a player that wants to play
		{
			// Status 0 waits for any button on any controller. A release on observedPlayer goes
			// first; otherwise the first available player who released the button becomes
			// observedPlayer. Setting status 1 makes the next pass of the outer loop break, so
			// ShowLoading runs only once.
			foreach(OuyaButton button in listOfButtons)
			{
				if(GameManager.Current.gameStatus == 1)
				{
					break;
				}
				
				if(OuyaInput.GetButtonUp(button, observedPlayer))
				{
					ShowLoading();
					GameManager.Current.gameStatus = 1;
				}
				else
				{
					foreach(OuyaPlayer player in GameManager.Current.playersAvailable)
					{
						if(OuyaInput.GetButtonUp(button, player))
						{
							Debug.Log("Player: " + player + " is now controlling the menu " + button.ToString());
							ShowLoading();
							observedPlayer = player;
							GameManager.Current.gameStatus = 1;
							break;
						}
					}
				}
			}
		}
		
		// The statuses handled below are 2 (menu navigation), 4 (credits), 5 (leaderboard), 6
		// (options) and 7 (buy screen). Statuses 1, 3 and -1 match no branch, so menu input is
		// ignored during transitions, the multiplayer lobby and loading.
		if(observedPlayer != OuyaPlayer.none)
		{
			if(GameManager.Current.gameStatus == 2)											//This will do the main menu
			{
				//If the player has pressed a button on the hijacked controller
				if(OuyaInput.GetButtonUp(OuyaButton.DOWN, observedPlayer))
				{
					//Navigate thought the main menu
					NavigateMenuDown();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.UP, observedPlayer))
				{
					//Navigate thought the main menu
					NavigateMenuUp();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.O, observedPlayer))
				{
					OptionSelected();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.A, observedPlayer))
				{
					// A opens the options overlay only while a track button is selected; on every
					// other screen it does nothing here.
					if(currentButton.GetComponent<TrackManager>())
					{
						OptionsPressedTracks();
					}
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.Y, observedPlayer))
				{
					BackPressed();
				}
				else if((OuyaInput.GetAxis(OuyaAxis.LS_Y, observedPlayer) >= analogueRegister))
				{
					// The first stick step clears canScroll. Only an axis reading of exactly 0
					// sets it again, so a stick resting slightly off centre blocks further stick
					// steps, while the buttons still work.
					if(canScroll)
					{
						canScroll = false;
						//Navigate thought the main menu
						NavigateMenuUp();
					}
				}
				else if((OuyaInput.GetAxis(OuyaAxis.LS_Y, observedPlayer) <= -analogueRegister))
				{
					if(canScroll)
					{
						canScroll = false;
						//Navigate thought the main menu
						NavigateMenuDown();
					}
				}
				else if(OuyaInput.GetAxis(OuyaAxis.LS_Y, observedPlayer) == 0)
				{
					canScroll = true;
				}
			}
			else if(GameManager.Current.gameStatus == 4)										//Credits
			{
				//If the player has pressed a button on the hijacked controller
				if(OuyaInput.GetButtonUp(OuyaButton.O, observedPlayer))
				{
					OptionSelected();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.Y, observedPlayer))
				{
					BackPressed();
				}
			}
			else if(GameManager.Current.gameStatus == 5)
			{
				if(OuyaInput.GetButtonUp(OuyaButton.O, observedPlayer))
				{
					OptionSelected();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.Y, observedPlayer))
				{
					BackPressed();
				}
				
				// The leaderboard keys are not chained to the O and Y branch above, so one frame
				// can both act and page. R1 and L1 change the track and fetch again, and the d-pad
				// rotates the three panels through the fetched entries.
				if(OuyaInput.GetButtonUp(OuyaButton.R1, observedPlayer))
				{
					GoNextTrack();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.L1, observedPlayer))
				{
					GoPreviousTrack();
				}
				
				if(OuyaInput.GetButtonUp(OuyaButton.DPAD_RIGHT, observedPlayer))
				{
					GoNextData();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.DPAD_LEFT, observedPlayer))
				{
					GoPreviousData();
				}
			}
			else if(GameManager.Current.gameStatus == 6)										//Options
			{
				//If the player has pressed a button on the hijacked controller
				if(OuyaInput.GetButtonUp(OuyaButton.DOWN, observedPlayer))
				{
					//Navigate thought the main menu
					NavigateOptionsDown();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.UP, observedPlayer))
				{
					//Navigate thought the main menu
					NavigateOptionsUp();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.O, observedPlayer))
				{
					ToggleOption();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.Y, observedPlayer))
				{
					OptionsClosePressed();
				}
				else if((OuyaInput.GetAxis(OuyaAxis.LS_Y, observedPlayer) >= analogueRegister) && canScroll)
				{
					canScroll = false;
					NavigateOptionsUp();
				}
				else if((OuyaInput.GetAxis(OuyaAxis.LS_Y, observedPlayer) <= -analogueRegister) && canScroll)
				{
					canScroll = false;
					NavigateOptionsDown();
				}
				else if(OuyaInput.GetAxis(OuyaAxis.LS_Y, observedPlayer) == 0)
				{
					canScroll = true;
				}
			}
			else if(GameManager.Current.gameStatus == 7)
			{
				//If the player has pressed a button on the hijacked controller
				if(OuyaInput.GetButtonUp(OuyaButton.O, observedPlayer))
				{
					// On the buy screen, O starts the purchase and Y closes the screen.
					BuyGame();
				}
				else if(OuyaInput.GetButtonUp(OuyaButton.Y, observedPlayer))
				{
					BuyGameClosedPressed();
				}
			}
		}
	}
	
	/// <summary>
	/// Hides the press-any-button prompt, starts the intro animation chain and asks the OUYA SDK
	/// for the gamer name. Until a callback replaces it, the name text shows one of two
	/// placeholders, chosen by whether IAP initialisation has completed.
	/// </summary>
	void ShowLoading()
	{
		PlaySound("OptionSelected");
		cachedPressAnyButtonSprite.cachedRenderer.enabled = cachedPressAnyButtonSprite.enabled = false;
		StartCoroutine(coAnimateToLoading());

		GameManager.Current.gamerIDTextMesh.text = OuyaSDK.isIAPInitComplete() ? "GETTING NAME" : "SolvoFen" ;
		GameManager.Current.gamerIDTextMesh.Commit ();
		OuyaSDK.fetchGamerInfo();
	}

	/// <summary>
	/// Shows the username, stores it under PlayerUsername, sets it as the analytics user ID and
	/// logs an event.
	/// </summary>
	public void OuyaFetchGamerInfoOnSuccess (string gamerID, string username)
	{
		Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString() );
		GameManager.Current.gamerIDTextMesh.text = username;
		GameManager.Current.gamerIDTextMesh.Commit ();
		PlayerPrefs.SetString("PlayerUsername", username);
		PlayerPrefs.Save ();
		
		FlurryAndroid.setUserID(username);					//Should be unique username , not sensitive data
		FlurryAndroid.logEvent("Got Gamer Info", dictionary, false);
	}

	/// <summary>
	/// Shows the last stored name, or "---" when none is stored, then stores "---".
	/// coSinglePlayerPressed treats "---" as having no name and fetches one through GameManager
	/// before registering.
	/// </summary>
	public void OuyaFetchGamerInfoOnFailure (int errorCode, string errorMessage)
	{
		Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString() );
		GameManager.Current.gamerIDTextMesh.text = PlayerPrefs.GetString("PlayerUsername", "---");
		GameManager.Current.gamerIDTextMesh.Commit ();
		
		PlayerPrefs.SetString("PlayerUsername", "---");
		PlayerPrefs.Save ();
		FlurryAndroid.logEvent("Failed Fetching Gamer Info", dictionary, false);
	}

	/// <summary>
	/// Only logs, so the placeholder name stays on screen.
	/// </summary>
	public void OuyaFetchGamerInfoOnCancel ()
	{
		Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString() );
	}

	
	/// <summary>
	/// Intro sequence started by ShowLoading. It clears every team's ship controllers and waits for
	/// the IAP receipt coroutine. Over one second it then turns the rings from 0 to 90 degrees,
	/// moves them to x -888 and moves the logo from x 140 to -350. Next it swaps the ship sprites
	/// from orange to blue and fades in the loading label. Last it loads and builds the track
	/// buttons and starts coAnimateToMainMenu. The status stays 1 throughout, so Update ignores
	/// menu input.
	/// </summary>
	IEnumerator coAnimateToLoading()
	{
		foreach(TeamManager team in GameManager.Current.listOfTeams)
		{
			team.shipControllers.Clear();
		}
			
		// Everything below waits for the receipt coroutine to finish.
		yield return (StartCoroutine(IAP.Current.coGettingReciept()));
		
		float t = 0;
		float duration = 1f;
		while(t < duration)
		{
			t += Time.deltaTime;
			// t is clamped so that the last frame eases exactly to the end value. With deltaTime
			// 0.4, t runs 0.4, 0.8 and then 1.0, and the loop exits after the frame that drew the
			// final pose.
			if( t >= duration)
			{
				t = duration;
			}
			
			float rotateValForRings = tk2dEasing.Ease(0f, 90f, t/duration);
			float endXPosForRings = tk2dEasing.Ease(0f, -888f, t/duration);
			float endXPosLogo = tk2dEasing.Ease(140f, -350f, t/duration);

			cachedRings.cachedTransform.localEulerAngles = new Vector3(0f, 0f, rotateValForRings);

			cachedRings.cachedTransform.localPosition = new Vector3(endXPosForRings, cachedRings.cachedTransform.localPosition.y, cachedRings.cachedTransform.localPosition.z);

			cachedLogo.cachedTransform.localPosition = new Vector3(endXPosLogo, cachedLogo.cachedTransform.localPosition.y, cachedLogo.cachedTransform.localPosition.z);
			
			yield return 0;
		}
		
		ChangeShipColour("orange", "blue");
		
		cachedPressAnyButtonSprite.color = new Color(cachedPressAnyButtonSprite.color.r, cachedPressAnyButtonSprite.color.g, cachedPressAnyButtonSprite.color.b, 0f);

		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.GetSpriteIdByName("loading-name");
		
		cachedPressAnyButtonSprite.enabled = cachedPressAnyButtonSprite.cachedRenderer.enabled = true;
		
		cachedPressAnyButtonSprite.cachedTransform.localPosition = new Vector3(730f, 0, 0f);
		
		t = 0;
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}

			float val = tk2dEasing.Ease(0f, 1f, t/duration);
			
			cachedPressAnyButtonSprite.color = new Color(cachedPressAnyButtonSprite.color.r, cachedPressAnyButtonSprite.color.g, cachedPressAnyButtonSprite.color.b, val);
			
			yield return 0;
		}
		
		//Initialise the Game First
		
		m_GameModeOptions = null;
		// LoadTracks must finish before CreateListOfTracks, which reads allTracks. Custom tracks
		// are added after the built-in ones so that their slots follow on from allTracks.Count.
		yield return StartCoroutine(LoadTracks());
		yield return StartCoroutine(CreateListOfTracks());
		
		if(GameManager.Current.fullGame == 1)
		{
			yield return StartCoroutine(CreateListOfCustomTracks());
		}
		
		StartCoroutine(coAnimateToMainMenu());
	}
	
	/// <summary>
	/// For every ship part, takes the name of its current sprite definition, replaces oldColour
	/// with newColour and switches to the sprite with the new name. For example, "a-orange-b"
	/// becomes "a-blue-b". A name without oldColour maps back to itself.
	/// </summary>
	void ChangeShipColour(string oldColour, string newColour)
	{
		foreach(tk2dGuiElement sprite in cachedShipParts)
		{
			string spriteName = sprite.cachedSprite.collection.spriteDefinitions[sprite.cachedSprite.spriteId].name;
			string newSpriteName = spriteName.Replace(oldColour, newColour);
			sprite.cachedSprite.spriteId = sprite.cachedSprite.GetSpriteIdByName(newSpriteName);
		}
	}
	
	/// <summary>
	/// Over one second, slides the main menu in from x 4000 to 0 while fading its background in and
	/// the loading label and ship parts out. It then hides the ship, makes the shared label sprite
	/// show "main-menu-title" at y -100 at full alpha, and waits for coAnimateMainMenuOptions.
	/// </summary>
	IEnumerator coAnimateToMainMenu()
	{
		float t = 0;
		float duration = 1f;
		
		cachedMainMenuBackground.cachedRenderer.enabled = cachedMainMenuBackground.enabled = true;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}
			
			float alpha = tk2dEasing.Ease(1f, 0f, t/duration);
			float alpha2 = tk2dEasing.Ease(0f, 1f, t/duration);
			float mainMenuXPos = tk2dEasing.Ease(4000f, 0f, t/duration);

			cachedMainMenuTransform.localPosition = new Vector3(mainMenuXPos, cachedMainMenuTransform.localPosition.y, cachedMainMenuTransform.localPosition.z);

			cachedMainMenuBackground.color = new Color(cachedMainMenuBackground.color.r, cachedMainMenuBackground.color.g, cachedMainMenuBackground.color.b, alpha2);
			
			cachedPressAnyButtonSprite.color = new Color(cachedPressAnyButtonSprite.color.r, cachedPressAnyButtonSprite.color.g, cachedPressAnyButtonSprite.color.b, alpha);
			
			foreach(tk2dGuiElement element in cachedShipParts)
			{
				element.cachedSprite.color = new Color(element.cachedSprite.color.r, element.cachedSprite.color.g, element.cachedSprite.color.b, alpha);
			}
			
			yield return 0;
		}
		
		foreach(tk2dGuiElement element in cachedShipParts)
		{
			element.cachedSprite.cachedRenderer.enabled = element.cachedSprite.enabled = false;
		}
		
		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.GetSpriteIdByName("main-menu-title");
		
		cachedPressAnyButtonSprite.cachedTransform.localPosition = new Vector3(0, -100f, cachedPressAnyButtonSprite.cachedTransform.localPosition.z);
		
		cachedPressAnyButtonSprite.color = new Color(cachedPressAnyButtonSprite.color.r, cachedPressAnyButtonSprite.color.g, cachedPressAnyButtonSprite.color.b, 1f);
		
		yield return StartCoroutine(coAnimateMainMenuOptions());
	}
	
	/// <summary>
	/// Slides the top bar down from y 2000 to 475 and the bottom bar up from -2000 to -70. It then
	/// records every button group's resting Y and fills the navigation lists. These lists are
	/// appended to, not cleared, so this must run only once.
	/// </summary>
	IEnumerator coAnimateMainMenuOptions()
	{
		cachedOptionsTop.cachedRenderer.enabled = cachedOptionsBottom.enabled = cachedOptionsTop.enabled = cachedOptionsBottom.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 1f;
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}
			
			float optionsBottomYPos = tk2dEasing.Ease(-2000, -70f, t/duration);
			float optionsTopYPos = tk2dEasing.Ease(2000, 475f, t/duration);

			cachedOptionsTop.cachedTransform.localPosition = new Vector3(cachedOptionsTop.cachedTransform.localPosition.x, optionsTopYPos, cachedOptionsTop.cachedTransform.localPosition.z);

			cachedOptionsBottom.cachedTransform.localPosition = new Vector3(cachedOptionsBottom.cachedTransform.localPosition.x, optionsBottomYPos, cachedOptionsBottom.cachedTransform.localPosition.z);
			
			yield return 0;
		}
		
		//This will display the buttons on the screen and sort them
		foreach(tk2dButton butt in cachedMenuButtons)
		{
			// BuyGame is left out only when the trial is over and the build is the full game; in
			// that case the TimeKeeper notice is turned off too. In every other case all seven
			// buttons are added.
			if(!TimeKeeper.Current.trialOver)
			{
				mainMenuButtonsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
				menuButtons.Add(butt);
			}
			else if(GameManager.Current.fullGame == 1)
			{
				if(butt.cachedTransform.name != "BuyGame")
				{
					mainMenuButtonsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
					menuButtons.Add(butt);
				}
				TimeKeeper.Current.TurnOff();
			}
			else
			{
				mainMenuButtonsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
				menuButtons.Add(butt);
			}
		}
		
		mainMenuButtonsWithYPos.Sort(m_Comparer);
		
		foreach(tk2dButton butt in cachedPlayOptions)
		{
			playOptionsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
		}
		
		playOptionsWithYPos.Sort(m_Comparer);
		
		foreach(tk2dButton butt in cachedDifficultiesOptions)
		{
			difficultiesOptionsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
			difficultiesOptions.Add(butt);
		}
		
		difficultiesOptionsWithYPos.Sort(m_Comparer);
		difficultiesOptions.Sort(m_MenuButtonsComparer);
		
		foreach(tk2dButton butt in cachedShipOptions)
		{
			shipsOptionsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
			shipsOptions.Add(butt);
		}
		
		shipsOptionsWithYPos.Sort(m_Comparer);
		shipsOptions.Sort(m_MenuButtonsComparer);
		
		foreach(tk2dButton butt in cachedTracks)
		{
			tracksOptionsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
			tracksOptions.Add(butt);
		}
		
		tracksOptionsWithYPos.Sort(m_Comparer);
		tracksOptions.Sort(m_MenuButtonsComparer);
		
		foreach(tk2dButton butt in cachedGameModeOptions)
		{
			gameModesOptionsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(butt.cachedButton, butt.cachedTransform.localPosition.y));
			gameModesOptions.Add(butt);
		}
		
		gameModesOptionsWithYPos.Sort(m_Comparer);
		gameModesOptions.Sort(m_MenuButtonsComparer);
		
		foreach(tk2dTextMesh textMesh in cachedToggleOptions)
		{
			toggleOptionsWithYPos.Add(new KeyValuePair<tk2dGuiElement, float>(textMesh, textMesh.cachedTransform.localPosition.y));
			toggleOptions.Add(textMesh);
		}
		
		// Main menu navigation follows the array order of cachedMenuButtons: Play, Highscores,
		// Credits, Options, Tutorial, LevelEditor, then BuyGame when it was kept.
		currentButtonsList = menuButtons; 
		
		yield return new WaitForSeconds(0.5f);
		
		StartCoroutine(coAnimateMenuButtons());
	}
	
	/// <summary>
	/// Drops each main menu button from y 900 to its recorded Y. With a dur of 0.01, one frame at
	/// 60 fps (deltaTime about 0.017) already passes it, so each button lands in a single frame,
	/// one button per frame. A button missing from mainMenuButtonsWithYPos stays hidden. The method
	/// ends by setting status 2, which hands input to Update.
	/// </summary>
	IEnumerator coAnimateMenuButtons()
	{
		foreach(tk2dButton button in cachedMenuButtons)
		{
			foreach(var kvp in mainMenuButtonsWithYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					button.cachedRenderer.enabled = button.cachedSprite.enabled = true;
					
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(900, kvp.Value, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);
						yield return 0;
					}
				}
			}
		}
		
		// Index 0 of cachedMenuButtons is Play, the first item selected.
		currentButton = cachedMenuButtons[0];
		
		foreach(tk2dSprite sprite in cachedVerticalRectangleSets)
		{
			sprite.cachedRenderer.enabled = sprite.enabled = true;
		}
		
		cachedOptionHighlight.cachedRenderer.enabled = cachedOptionHighlight.enabled = true;
		
		GameManager.Current.gameStatus = 2;
		
		// A timed event; coLoadingGame ends it once the race scene has loaded.
		FlurryAndroid.logEvent("In Main Menu", dictionary, true);

		yield return 0;
	}
	
	/// <summary>
	/// Handles O. Track and game mode buttons are recognised by their component, and every other
	/// button by its GameObject name. A name with no case below does nothing, so renaming a button
	/// in the scene disconnects its action.
	/// </summary>
	void OptionSelected()
	{
		PlaySound("OptionSelected");
		AnimateMenuItems();
		
		if(currentButton.GetComponent<TrackManager>())
		{
			TrackOptionSelected();
		}
		else if(currentButton.GetComponent<GameModeManager>())
		{
			GameModeSelected();
		}
		else
		{
			switch(currentButton.name)
			{
				// Status 1 blocks input until coGoToNextOptions sets status 2 at the end of the
				// slide.
				case "Play":
					//Play Option have been Selected
					GameManager.Current.gameStatus = 1;
					PlayPressed();
					break;
				case "Highscores":
					//Load Highscores
					HighScoresPressed();
					break;			
				case "Credits":
					CreditsPressed();
					break;
				case "Options":
					OptionsPressedMenu();
					break;			
				case "Tutorial":
					StartCoroutine(TutorialsPressed());
					break;			
				case "LevelEditor":
					// Only the full build opens the editor; the trial shows a notice and logs the
					// locked attempt.
					if(GameManager.Current.fullGame == 1)
					{
						LoadLevelEditor();
						FlurryAndroid.logEvent("Level Editor Pressed", dictionary, false);
					}
					else
					{
						TimeKeeper.Current.TurnOn("Buy Full Version\nTo Access this part.", 5f, false);
						FlurryAndroid.logEvent("Level Editor Locked", dictionary, false);
					}
					break;
				case "BuyGame":
					Debug.Log("Show Buy Screen");
					BuyGamePressed();
					break;
					
					//Play Options
				case "SinglePlayer":
					GameManager.Current.multiplayer = false;
					SinglePlayerPressed();
					FlurryAndroid.logEvent("Single Player Pressed", dictionary, false);
					break;
				case "Multiplayer":
					GameManager.Current.multiplayer = true;
					MultiplayerPressed();
					FlurryAndroid.logEvent("Multiplayer Pressed", dictionary, false);
					break;
					
				case "Easy":
				case "Medium":
				case "Hard":
					DifficultyOptionSelected();
					FlurryAndroid.logEvent("Difficulty Selected", dictionary, false);
					break;
					//Ship Options			
				case "Nostro":
				case "Cammo":
				case "Kica":
				case "Ginno":
					ShipOptionSelected();
					break;
					
				default:
					break;
			}
		}
	}
	
	/// <summary>
	/// Handles Y using the same dispatch as OptionSelected. Each screen's button names lead to its
	/// close or back handler, and Play or unknown names do nothing.
	/// </summary>
	void BackPressed()
	{
		PlaySound("OptionSelected");
		AnimateMenuItems();
		
		if(currentButton.GetComponent<TrackManager>())
		{
			TrackOptionBackPressed();
		}
		else if(currentButton.GetComponent<GameModeManager>())
		{
			GameModeBackPressed();
		}
		else
		{
			switch(currentButton.name)
			{
				case "Play":
					break;
				case "Highscores":
					//Highscores Close Pressed
					HighscoresClosePressed();
					break;			
				case "Credits":
					CreditsClosePressed();
					break;
				case "Options":
					OptionsClosePressed();
					break;
				case "SinglePlayer":
				case "Multiplayer":
					PlayOptionsBackPressed();
					break;
				case "Easy":
				case "Medium":
				case "Hard":
					DifficultyOptionBackPressed();
					break;
				case "Nostro":
				case "Cammo":
				case "Kica":
				case "Ginno":
					StartCoroutine(ShipOptionBackPressed());
					break;
				default:
					break;
			}
		}
	}
	
	void AnimateItem(tk2dSprite sprite, float duration, int repeat)
	{
		StartCoroutine(coFlicker(sprite, duration, repeat));
	}
	
	void AnimateMenuItems()
	{
		StartCoroutine(coFlicker(cachedOptionHighlight, 0.1f, 1));
		StartCoroutine(coFlicker(cachedMainMenuBackground, 0.1f, 2));
	}
	
	void AnimateHighlight()
	{
		StartCoroutine(coFlicker(cachedOptionHighlight, 0.1f, 1));
	}

	/// <summary>
	/// Fades the sprite's alpha from 1 to 0 and back to 1, taking dur seconds each way, and repeats
	/// this repeat times. AnimateMenuItems uses 0.1 s per half, which comes to about 0.2 s for the
	/// highlight and 0.4 s for the background. Alpha ends at 1 whatever it was before.
	/// </summary>
	IEnumerator coFlicker(tk2dSprite sprite, float dur, int repeat)
	{
		float t = 0;
		for(int i = 0; i < repeat; i++)
		{
			t = 0;
			
			while(t < dur)
			{
				t += Time.deltaTime;
				if( t >= dur)
				{
					t = dur;
				}
				
				float val = tk2dEasing.Ease(1f, 0f, t/dur);
				
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, val);
				yield return 0;
			}
			
			t = 0;
			
			while(t < dur)
			{
				t += Time.deltaTime;
				if( t >= dur)
				{
					t = dur;
				}
				
				float val = tk2dEasing.Ease(0f, 1f, t/dur);
				
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, val);
				yield return 0;
			}
		}
	}
	
	/// <summary>
	/// Swaps a button group for a panel that has no navigation, such as the leaderboard, credits,
	/// tutorial or buy screen. It locks input with status -1, hides each current button while
	/// easing it to y 900, and shows every panel element and its children. With animate set, it
	/// places panel j at y 0 and eases it to j * -250, so panel 1 ends at -250. currentButton and
	/// currentButtonsList are left alone, so BackPressed still dispatches on the button that opened
	/// the panel.
	/// </summary>
	IEnumerator coGoToMenuOption(tk2dGuiElement[] currentButtons, List<KeyValuePair<tk2dGuiElement, float>> currentButtonsYPos,  tk2dGuiElement[] menuOptions, string title, int gameStatus, bool animate)
	{
		GameManager.Current.gameStatus = -1;
		
		cachedOptionHighlight.cachedRenderer.enabled = cachedOptionHighlight.enabled = false;
		
		// foreach casts each element to tk2dButton, so every element of currentButtons must be
		// one.
		foreach(tk2dButton button in currentButtons)
		{
			foreach(var kvp in currentButtonsYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					button.cachedRenderer.enabled = button.cachedSprite.enabled = false;
					
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(kvp.Value, 900, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);
						
						button.cachedRenderer.enabled = button.cachedSprite.enabled = false;
						yield return 0;
					}
				}
			}
		}
		
		for(int j = 0; j < menuOptions.Length; j++)
		{
			menuOptions[j].cachedRenderer.enabled = true;

			tk2dGuiElement[] element = menuOptions[j].GetComponentsInChildren<tk2dGuiElement>();
			for(int i = 0; i < element.Length; i++)
			{
				element[i].cachedRenderer.enabled = true;
			}
			
			if(animate)
			{
				menuOptions[j].cachedTransform.localPosition = new Vector3(menuOptions[j].cachedTransform.localPosition.x, 0, menuOptions[j].cachedTransform.localPosition.z);
				
				float t = 0;
				float dur = 0.01f;
				while(t < dur)
				{
					t += Time.deltaTime;
					if( t >= dur)
					{
						t = dur;
					}
					
					float val = tk2dEasing.Ease(0f, j*-250, t/dur);
					
					menuOptions[j].cachedTransform.localPosition = new Vector3(menuOptions[j].cachedTransform.localPosition.x, val, menuOptions[j].cachedTransform.localPosition.z);

					yield return 0;
				}
			}
		}
		
		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.cachedSprite.GetSpriteIdByName(title);
		
		GameManager.Current.gameStatus = gameStatus;
	}
	
	/// <summary>
	/// The reverse of coGoToMenuOption. With animate set, it eases panel j from j * -200 to 0; it
	/// then hides the panel and its children and drops the buttons from 900 back to their recorded
	/// Y. After that it reattaches the highlight 25 units below currentButton and restores
	/// nextButtonsList as the navigation list, the title and the status, in that order.
	/// </summary>
	IEnumerator coBackFromMenuOption(tk2dGuiElement[] menuOptions, tk2dGuiElement[] currentButtons, List<KeyValuePair<tk2dGuiElement, float>> currentButtonsYPos, string title, int gameStatus, List<tk2dGuiElement> nextButtonsList, bool animate)
	{
		GameManager.Current.gameStatus = -1;

		cachedOptionHighlight.cachedRenderer.enabled = cachedOptionHighlight.enabled = false;
		
		for(int j = 0; j < menuOptions.Length; j++)
		{
			float t = 0;
			float dur = 0.01f;
			if(animate)
			{
				while(t < dur)
				{
					t += Time.deltaTime;
					if( t >= dur)
					{
						t = dur;
					}
					
					float val = tk2dEasing.Ease(j*-200, 0f, t/dur);
					
					menuOptions[j].cachedTransform.localPosition = new Vector3(menuOptions[j].cachedTransform.localPosition.x, val, menuOptions[j].cachedTransform.localPosition.z);
					yield return 0;
				}
			}
			
			menuOptions[j].cachedRenderer.enabled = false;
			
			tk2dGuiElement[] element = menuOptions[j].GetComponentsInChildren<tk2dGuiElement>();
			for(int i = 0; i < element.Length; i++)
			{
				element[i].cachedRenderer.enabled = false;
			}
		}
		
		foreach(tk2dGuiElement button in currentButtons)
		{
			foreach(var kvp in currentButtonsYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					button.cachedRenderer.enabled = true;
					
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(900, kvp.Value, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);
						button.cachedRenderer.enabled = true;
						yield return 0;
					}
				}
			}
		}
		
		// coGoToMenuOption did not change currentButton, so the highlight returns to the button
		// that opened the panel.
		cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
		
		cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
		
		cachedOptionHighlight.cachedRenderer.enabled = true;
		
		currentButtonsList = nextButtonsList;
		
		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.cachedSprite.GetSpriteIdByName(title);
		
		GameManager.Current.gameStatus = gameStatus;
	}
	
	/// <summary>
	/// Opens the leaderboard on track 1. The fetch and the panel slide run as separate coroutines,
	/// so the panel can appear before its data does.
	/// </summary>
	void HighScoresPressed()
	{
		FlurryAndroid.logEvent("Highscore View", dictionary, true);
		cachedBigFade.cachedRenderer.enabled = true;
		
		currentLeaderboardTrackIndex = 1;
		
		StartCoroutine(GetDataForTrack(currentLeaderboardTrackIndex));
		
		StartCoroutine(coGoToMenuOption(cachedMenuButtons, mainMenuButtonsWithYPos, cachedHighscoresAssets, "high-scores-title", 5, true));
	}
	
	// GET OC-TANE PROFILE AND LEADERBOARD
	IEnumerator GetDataForTrack(int trackID)
	{
		// Waits for GameManager's API call for the one-based track ID, then parses
		// GameManager.Current.textFromServer. The first three entries of the "leaderboard" array
		// fill the three panels, and every entry is kept for paging. The title reads
		// currentLeaderboardTrackIndex rather than trackID, so callers pass the two as equal
		// values.
		yield return StartCoroutine(GameManager.Current.APICalls.GetLeaderboard(trackID, 3, 10));

		Debug.Log("Getting leaderboard" + GameManager.Current.textFromServer);
		
		// LitJson throws on text that is not JSON. This call sits outside the try below, so such
		// text ends the coroutine with the panels not yet cleared.
		JsonData jsonData = JsonMapper.ToObject(GameManager.Current.textFromServer);
		
		//Empty out the panel
		EmptyAllLeaderboardEntries();
		
		// The title is rebuilt from the fixed prefix plus the upper-cased name at
		// defaultTracks[index - 1]; with index 1, it shows the first built-in track.
		tk2dTextMesh highscoresTitle = cachedHighscoresAssets[0].cachedTransform.FindChild("HighscoresTitle").GetComponent<tk2dTextMesh>();
		
		highscoresTitle.text = "OC-TANE: LEADERBOARD - ";
		highscoresTitle.Commit();

		highscoresTitle.text += GameManager.Current.defaultTracks[currentLeaderboardTrackIndex - 1].ToString().ToUpper();
		highscoresTitle.Commit();
		
		try
		{
			// An empty JSON object or array is reported as an error. A missing key such as
			// "leaderboard", "rank" or "lapTimes" raises KeyNotFoundException, which is caught
			// below.
			if(jsonData.Count > 0)
			{
				JsonData data = jsonData["leaderboard"];
				Debug.Log(data.Count + " Score Available");
				
				// Cleared only after "leaderboard" has been read, so a response without that key
				// keeps the previous track's entries in the list while the panels are blank.
				currentScoreHighScoreData.Clear();
				
				if(data.Count > 0)
				{
					for(int i = 0; i < data.Count; i++)
					{
						currentScoreHighScoreData.Add(data[i]);
						
						//setting up information for the assets
						if(i < cachedHighScoreTextAssets.Length)
						{
							cachedHighScoreTextAssets[i].rank 		= data[i]["rank"].ToString();
							cachedHighScoreTextAssets[i].playerName = data[i]["profileName"].ToString();
							cachedHighScoreTextAssets[i].shipID 	= data[i]["ship"].ToString();
							cachedHighScoreTextAssets[i].track 		= data[i]["trackID"].ToString();
							cachedHighScoreTextAssets[i].date 		= data[i]["dateTime"].ToString();
							// Removes the first 10 characters of dateTime, so a value shaped like
							// "YYYY-MM-DD hh:mm:ss" leaves " hh:mm:ss" with its leading space. A
							// string shorter than 10 characters throws
							// ArgumentOutOfRangeException, which this catch does not handle.
							cachedHighScoreTextAssets[i].time 		= data[i]["dateTime"].ToString().Remove(0, 10);
							cachedHighScoreTextAssets[i].lap1 		= data[i]["lapTimes"][0]["time"].ToString();
							cachedHighScoreTextAssets[i].lap2 		= data[i]["lapTimes"][1]["time"].ToString();
							cachedHighScoreTextAssets[i].lap3 		= data[i]["lapTimes"][2]["time"].ToString();
							cachedHighScoreTextAssets[i].overallTime = data[i]["totalTime"].ToString();
							cachedHighScoreTextAssets[i].currentJsonData = data[i];
				
							cachedHighScoreTextAssets[i].UpdateDetails();
						}
					}
				}
				else
				{
					EmptyAllLeaderboardEntries();
				}
			}
			else
			{
				Debug.Log("ERROR");
				CustomMessages.Current.ShowMessage("ERROR: Json data count was less than 1", false, 2f);
				FlurryAndroid.onError("Json Error", "Json data count was less than 1", "MainMenu.cs");
			}
		}
		catch(KeyNotFoundException) 
		{
			Debug.Log("ERROR" );
			CustomMessages.Current.ShowMessage("ERROR: Key not found", false, 2f);
			FlurryAndroid.onError("Json Error", "ERROR: Key not found", "MainMenu.cs");
		}
	}
	
	/// <summary>
	/// Blanks the text of all three panels through UpdateDetails. It leaves each panel's
	/// currentJsonData as it was.
	/// </summary>
	void EmptyAllLeaderboardEntries()
	{
		for(int i = 0; i < cachedHighScoreTextAssets.Length; i++)
		{
			cachedHighScoreTextAssets[i].rank 		= string.Empty;
			cachedHighScoreTextAssets[i].playerName = string.Empty;
			cachedHighScoreTextAssets[i].shipID 	= string.Empty;
			cachedHighScoreTextAssets[i].track 		= string.Empty;
			cachedHighScoreTextAssets[i].date 		= string.Empty;
			cachedHighScoreTextAssets[i].time 		= string.Empty;
			cachedHighScoreTextAssets[i].lap1 		= string.Empty;
			cachedHighScoreTextAssets[i].lap2 		= string.Empty;
			cachedHighScoreTextAssets[i].lap3 		= string.Empty;
			cachedHighScoreTextAssets[i].overallTime = string.Empty;
			
			cachedHighScoreTextAssets[i].UpdateDetails();
		}
		
		// Only panels 1 and 2 get FadeOutAssets, with 0.75 and 0.5; panel 0 stays as it is.
		cachedHighScoreTextAssets[1].FadeOutAssets(0.75f);
		cachedHighScoreTextAssets[2].FadeOutAssets(0.5f);
	}
	
	/// <summary>
	/// For example, with 6 built-in tracks, index 3 goes to 4 and index 6 wraps to 1. Only
	/// defaultTracks is counted, so custom tracks have no leaderboard page.
	/// </summary>
	void GoNextTrack()
	{
		PlaySound("OptionHighlighted");
		// Forward paging wraps from the last built-in track back to 1.
		if(currentLeaderboardTrackIndex < GameManager.Current.defaultTracks.Count)
		{
			currentLeaderboardTrackIndex = currentLeaderboardTrackIndex + 1;
		}
		else
		{
			currentLeaderboardTrackIndex = 1;
		}
		
		StartCoroutine(GetDataForTrack(currentLeaderboardTrackIndex));
	}
	
	void GoPreviousTrack()
	{
		PlaySound("OptionHighlighted");
		if(currentLeaderboardTrackIndex > 1)
		{
			currentLeaderboardTrackIndex = currentLeaderboardTrackIndex - 1;
		}
		else
		{
			// Backward paging from 1 wraps to the last built-in track.
			currentLeaderboardTrackIndex = GameManager.Current.defaultTracks.Count;
		}
		
		StartCoroutine(GetDataForTrack(currentLeaderboardTrackIndex));
	}
	
	/// <summary>
	/// Moves each of the three panels to the entry after the one it shows, wrapping at the end.
	/// With 5 entries, panels showing 0, 1, 2 move to 1, 2, 3, and panels showing 3, 4, 0 move to
	/// 4, 0, 1. A panel whose entry is not in the list (IndexOf gives -1) jumps to entry 0. With
	/// fewer than two entries, nothing happens and no sound plays.
	/// </summary>
	void GoNextData()
	{
		if(currentScoreHighScoreData.Count > 1)
		{
			PlaySound("OptionHighlighted");
		
			int dataIndex = currentScoreHighScoreData.IndexOf(cachedHighScoreTextAssets[0].currentJsonData);
			if(dataIndex + 1 == currentScoreHighScoreData.Count)
			{
				dataIndex = 0;
			}
			else
			{
				dataIndex = dataIndex + 1;
			}
			cachedHighScoreTextAssets[0].currentJsonData = currentScoreHighScoreData[dataIndex];
			cachedHighScoreTextAssets[0].GetDetails();
			
			dataIndex = currentScoreHighScoreData.IndexOf(cachedHighScoreTextAssets[1].currentJsonData);
			if(dataIndex + 1 == currentScoreHighScoreData.Count)
			{
				dataIndex = 0;
			}
			else
			{
				dataIndex = dataIndex + 1;
			}
			cachedHighScoreTextAssets[1].currentJsonData = currentScoreHighScoreData[dataIndex];
			cachedHighScoreTextAssets[1].GetDetails();
			
			dataIndex = currentScoreHighScoreData.IndexOf(cachedHighScoreTextAssets[2].currentJsonData);
			if(dataIndex + 1 == currentScoreHighScoreData.Count)
			{
				dataIndex = 0;
			}
			else
			{
				dataIndex = dataIndex + 1;
			}
			cachedHighScoreTextAssets[2].currentJsonData = currentScoreHighScoreData[dataIndex];
			cachedHighScoreTextAssets[2].GetDetails();
		}
	}
	
	/// <summary>
	/// Moves each panel back one entry, wrapping from entry 0 to the last one. With 5 entries,
	/// panels showing 0, 1, 2 become 4, 0, 1.
	/// </summary>
	void GoPreviousData()
	{
		if(currentScoreHighScoreData.Count > 1)
		{
			PlaySound("OptionHighlighted");
			
			int dataIndex = currentScoreHighScoreData.IndexOf(cachedHighScoreTextAssets[0].currentJsonData);
			if(dataIndex - 1 == -1)
			{
				dataIndex = currentScoreHighScoreData.Count -1;
			}
			else
			{
				dataIndex = dataIndex - 1;
			}
			cachedHighScoreTextAssets[0].currentJsonData = currentScoreHighScoreData[dataIndex];
			cachedHighScoreTextAssets[0].GetDetails();
			
			dataIndex = currentScoreHighScoreData.IndexOf(cachedHighScoreTextAssets[1].currentJsonData);
			if(dataIndex - 1 == -1)
			{
				dataIndex = currentScoreHighScoreData.Count -1;
			}
			else
			{
				dataIndex = dataIndex - 1;
			}
			cachedHighScoreTextAssets[1].currentJsonData = currentScoreHighScoreData[dataIndex];
			cachedHighScoreTextAssets[1].GetDetails();
			
			dataIndex = currentScoreHighScoreData.IndexOf(cachedHighScoreTextAssets[2].currentJsonData);
			if(dataIndex - 1 == -1)
			{
				dataIndex = currentScoreHighScoreData.Count -1;
			}
			else
			{
				dataIndex = dataIndex- 1;
			}
			cachedHighScoreTextAssets[2].currentJsonData = currentScoreHighScoreData[dataIndex];
			cachedHighScoreTextAssets[2].GetDetails();
		}
	}
	
	void GoToWebPage()
	{
	}
	
	/// <summary>
	/// Slides the leaderboard panel back up and the main menu in, with status 2 at the end, and
	/// ends the timed event started in HighScoresPressed.
	/// </summary>
	void HighscoresClosePressed()
	{
		StartCoroutine(coBackFromMenuOption(cachedHighscoresAssets, cachedMenuButtons, mainMenuButtonsWithYPos, "main-menu-title", 2, menuButtons, true));
		
		cachedBigFade.cachedRenderer.enabled = false;
		
		FlurryAndroid.endTimedEvent("Highscore View");
	}
	
	/// <summary>
	/// Credits use status 4, where Update handles only O and Y. The panel appears without sliding.
	/// </summary>
	void CreditsPressed()
	{
		FlurryAndroid.logEvent("Credits View", dictionary, true);
		cachedBigFade.cachedRenderer.enabled = true;
		StartCoroutine(coGoToMenuOption(cachedMenuButtons, mainMenuButtonsWithYPos, cachedCreditsOptions, "credits-title", 4, false));
	}
	
	void CreditsClosePressed()
	{
		cachedBigFade.cachedRenderer.enabled = false;
		StartCoroutine(coBackFromMenuOption(cachedCreditsOptions, cachedMenuButtons, mainMenuButtonsWithYPos, "main-menu-title", 2, menuButtons, false));
		
		FlurryAndroid.endTimedEvent("Credits View");
	}
	
	/// <summary>
	/// Opens the options overlay from the main menu. It refreshes the toggle colours, shows the
	/// options screen, colours the first toggle's text yellow as the selection and records the main
	/// menu as the place to return to. coGoToNextOptions then makes the toggle rows the navigation
	/// list and sets status 6. The leaderboard index is reset to 1 as well.
	/// </summary>
	void OptionsPressedMenu()
	{
		FlurryAndroid.logEvent("Options View", dictionary, true);
		cachedBigFade.cachedRenderer.enabled = true;
		
		currentLeaderboardTrackIndex = 1;
		
		CheckOptionsState();
		
		foreach(tk2dGuiElement element in cachedOptionsAssets)
		{
			element.cachedRenderer.enabled = true;
		}
		
		cachedToggleOptions[0].cachedText.color = Color.yellow;
		cachedToggleOptions[0].cachedText.Commit();
		
		// coGoToNextOptions writes the same three values again before closeOptions reads them.
		previousButtons = cachedMenuButtons;
		previousButtonsWithYPos = mainMenuButtonsWithYPos;
		previousListOfButtons = menuButtons;
		
		StartCoroutine(coGoToNextOptions(cachedMenuButtons, mainMenuButtonsWithYPos, cachedToggleOptions, toggleOptionsWithYPos, "high-scores-title", 6, toggleOptions));
	}
	
	/// <summary>
	/// The same overlay, opened with A from the track list; closing it returns to the tracks.
	/// </summary>
	void OptionsPressedTracks()
	{
		cachedBigFade.cachedRenderer.enabled = true;
		
		currentLeaderboardTrackIndex = 1;
		
		CheckOptionsState();
		
		foreach(tk2dGuiElement element in cachedOptionsAssets)
		{
			element.cachedRenderer.enabled = true;
		}
		
		cachedToggleOptions[0].cachedText.color = Color.yellow;
		cachedToggleOptions[0].cachedText.Commit();
		
		previousButtons = cachedTracks;
		previousButtonsWithYPos = tracksOptionsWithYPos;
		previousListOfButtons = tracksOptions;
		
		StartCoroutine(coGoToNextOptions(cachedTracks, tracksOptionsWithYPos, cachedToggleOptions, toggleOptionsWithYPos, "high-scores-title", 6, toggleOptions));
		
		// StartCoroutine runs the slide only up to its first yield, so this call comes mid-slide.
		// It selects the first track and shows the track list; when the slide ends, currentButton
		// becomes the first toggle row again.
		ToggleTrackAssets(true);
	}
	
	/// <summary>
	/// Has GameManager refresh its option flags, then colours each row's "Toggle" child, matched by
	/// GameObject name: red when the flag is off and one fixed RGB colour when it is on. A row
	/// whose name has no case keeps its colour.
	/// </summary>
	void CheckOptionsState()
	{
		GameManager.Current.CheckOptionsState();
		
		foreach(tk2dGuiElement element in cachedToggleOptions)
		{
			tk2dSprite toggle = element.cachedTransform.FindChild("Toggle").GetComponent<tk2dSprite>();
			
			switch(element.transform.name)
			{
				case "OptionsBoosts":
					if(!GameManager.Current.boosts)
					{
						toggle.color = Color.red;
					}
					else
					{
						toggle.color = new Color(0.60784316f, 0.98039216f, 0f);
					}
					break;
					
				case "OptionsShield":
					if(!GameManager.Current.shields)
					{
						toggle.color = Color.red;
					}
					else
					{
						toggle.color = new Color(0.60784316f, 0.98039216f, 0f);
					}
					break;
					
				case "OptionsBumps":
					if(!GameManager.Current.bumps)
					{
						toggle.color = Color.red;
					}
					else
					{
						toggle.color = new Color(0.60784316f, 0.98039216f, 0f);
					}
					break;
					
				case "OptionsEMPS":
					if(!GameManager.Current.emps)
					{
						toggle.color = Color.red;
					}
					else
					{
						toggle.color = new Color(0.60784316f, 0.98039216f, 0f);
					}
					break;
					
				case "OptionsMines":
					if(!GameManager.Current.mines)
					{
						toggle.color = Color.red;
					}
					else
					{
						toggle.color = new Color(0.60784316f, 0.98039216f, 0f);
					}
					break;
					
				case "OptionsSlws":
					if(!GameManager.Current.slows)
					{
						toggle.color = Color.red;
					}
					else
					{
						toggle.color = new Color(0.60784316f, 0.98039216f, 0f);
					}
					break;				
			}
		}
	}
	
	/// <summary>
	/// Flips the PlayerPrefs int stored under the selected row's GameObject name; a missing key
	/// counts as 1. The value 1 becomes 0 and any other value becomes 1, and each change is logged.
	/// The prefs are saved, and CheckOptionsState then asks GameManager to refresh its flags and
	/// recolours the rows.
	/// </summary>
	void ToggleOption()
	{
		PlaySound("OptionSelected");
		int currentState = PlayerPrefs.GetInt(currentButton.cachedTransform.name, 1);
		
		if(currentState == 1)
		{
			currentState = 0;
			PlayerPrefs.SetInt(currentButton.cachedTransform.name, currentState);
			
			FlurryAndroid.logEvent(currentButton.cachedTransform.name + " Turned Off", dictionary, false);
		}
		else
		{
			currentState = 1;
			PlayerPrefs.SetInt(currentButton.cachedTransform.name, currentState);
			
			FlurryAndroid.logEvent(currentButton.cachedTransform.name + " Turned On", dictionary, false);
		}
		
		PlayerPrefs.Save();
		
		CheckOptionsState();
	}
	
	/// <summary>
	/// Moves the yellow text selection one row down and stops at the last row without wrapping. The
	/// status drops to 1 during the change and is set to 6 afterwards, so this belongs to the
	/// options screen only.
	/// </summary>
	void NavigateOptionsDown()
	{
		GameManager.Current.gameStatus = 1;
		PlaySound("OptionHighlighted");
		int currentMenuItemIndex = currentButtonsList.IndexOf(currentButton);
		
		currentMenuItemIndex = currentMenuItemIndex + 1;
		
		tk2dTextMesh tmpTextMesh = currentButton.cachedText;
		
		if(currentMenuItemIndex <= currentButtonsList.Count - 1)
		{
			tmpTextMesh.color = Color.white;
			tmpTextMesh. Commit();
			
			currentButton = currentButtonsList[currentMenuItemIndex];
			tmpTextMesh = currentButton.cachedText;
			
			tmpTextMesh.color = Color.yellow;
			tmpTextMesh. Commit();
		}
		GameManager.Current.gameStatus = 6;
	}
	
	/// <summary>
	/// Moves one row up and stops at row 0 without wrapping.
	/// </summary>
	void NavigateOptionsUp()
	{
		GameManager.Current.gameStatus = 1;
		PlaySound("OptionHighlighted");
		int currentMenuItemIndex = currentButtonsList.IndexOf(currentButton);
		
		currentMenuItemIndex--;
		
		tk2dTextMesh tmpTextMesh = currentButton.cachedText;
		
		if(currentMenuItemIndex >= 0)
		{
			tmpTextMesh.color = Color.white;
			tmpTextMesh. Commit();
			
			currentButton = currentButtonsList[currentMenuItemIndex];
			tmpTextMesh = currentButton.cachedText;
			
			tmpTextMesh.color = Color.yellow;
			tmpTextMesh. Commit();
		}
		GameManager.Current.gameStatus = 6;
	}
	
	void OptionsClosePressed()
	{
		FlurryAndroid.endTimedEvent("Options View");
		
		StartCoroutine(closeOptions());
	}
	
	/// <summary>
	/// Slides the toggle rows out and the recorded previous screen back in; coGoToNextOptions sets
	/// status 2 when it finishes. Afterwards the fade and the options screen are hidden and the row
	/// text goes back to white before status 2 is set again.
	/// </summary>
	IEnumerator closeOptions()
	{
		GameManager.Current.gameStatus = 1;
		
		yield return StartCoroutine(coGoToNextOptions(cachedToggleOptions, toggleOptionsWithYPos, previousButtons, previousButtonsWithYPos, "main-menu-title", 2, previousListOfButtons));
		
		cachedBigFade.cachedRenderer.enabled = false;
		
		foreach(tk2dGuiElement element in cachedToggleOptions)
		{
			if(element.cachedText)
			{
				element.cachedText.color = Color.white;
				element.cachedText.Commit();
			}
		}
		
		foreach(tk2dGuiElement element in cachedOptionsAssets)
		{
			element.cachedRenderer.enabled = false;
		}
		
		GameManager.Current.gameStatus = 2;
	}
	
	/// <summary>
	/// Shows the tutorial panel with status -1, so Update ignores input while the Tutorial
	/// component runs. The tutorial is given observedPlayer and started only after the panel is
	/// shown.
	/// </summary>
	IEnumerator TutorialsPressed()
	{
		FlurryAndroid.logEvent("Tutorial View", dictionary, true);
		cachedBigFade.cachedRenderer.enabled = true;
		
		yield return StartCoroutine(coGoToMenuOption(cachedMenuButtons, mainMenuButtonsWithYPos, cachedTutorialsOptions, "credits-title", -1, false));
		
		tutorial.observedPlayer = observedPlayer;
		
		tutorial.StartTutorial();
	}
	
	/// <summary>
	/// Public and not called from this class. It hides the fade and slides the main menu back with
	/// status 2.
	/// </summary>
	public void TutorialsClosedPressed()
	{
		cachedBigFade.cachedRenderer.enabled = false;
		StartCoroutine(coBackFromMenuOption(cachedTutorialsOptions, cachedMenuButtons, mainMenuButtonsWithYPos, "main-menu-title", 2, menuButtons, false));
		
		FlurryAndroid.endTimedEvent("Tutorial View");
	}
	
	/// <summary>
	/// Shows the buy screen and records the main menu as the previous screen. Status 7 sends O to
	/// BuyGame and Y to BuyGameClosedPressed.
	/// </summary>
	void BuyGamePressed()
	{
		FlurryAndroid.logEvent("Buy Game View", dictionary, true);
		
		cachedBigFade.cachedRenderer.enabled = true;
		
		foreach(tk2dGuiElement element in cachedBuyGameAssets)
		{
			element.cachedRenderer.enabled = true;
		}
		
		previousButtons = cachedMenuButtons;
		previousButtonsWithYPos = mainMenuButtonsWithYPos;
		previousListOfButtons = menuButtons;
		
		StartCoroutine(coGoToMenuOption(cachedMenuButtons, mainMenuButtonsWithYPos, cachedBuyGameAssets, "buy-game-title", 7, false));
	}
	
	/// <summary>
	/// Starts a purchase when the build is the trial (fullGame 0) or when the stored FullGame flag
	/// is 0, and a missing flag also reads as 0. When both say the game is owned, nothing happens
	/// apart from the log event.
	/// </summary>
	void BuyGame()
	{
		FlurryAndroid.logEvent("Buy Game Pressed", dictionary, false);
		
		if(GameManager.Current.fullGame == 0)
		{
			StartCoroutine(coBuyGame());
		}
		else if(PlayerPrefs.GetInt("FullGame") == 0)
		{
			StartCoroutine(coBuyGame());
		}
	}
	
	/// <summary>
	/// Sets status -1, which blocks input while the purchase and then the receipt check run in that
	/// order. It returns to status 7 so that the player can close the screen.
	/// </summary>
	IEnumerator coBuyGame()
	{
		Debug.Log("Buying Game");
		FlurryAndroid.logEvent("Buying Game", dictionary, true);
		
		GameManager.Current.gameStatus = -1;
		
		yield return StartCoroutine(IAP.Current.StartPurchase());
		yield return StartCoroutine(IAP.Current.coGettingReciept());
		
		FlurryAndroid.endTimedEvent("Buying Game");
		
		GameManager.Current.gameStatus = 7;
	}
	
	/// <summary>
	/// When both the build and the stored FullGame flag say owned, BuyGame is removed from the
	/// navigation list and from its Y pair so that it does not slide back in, and a notice is
	/// shown.
	/// </summary>
	void BuyGameClosedPressed()
	{
		if(GameManager.Current.fullGame == 1 && PlayerPrefs.GetInt("FullGame") == 1)
		{
			menuButtons.Clear();
			
			foreach(tk2dButton butt in cachedMenuButtons)
			{
				if(butt.cachedTransform.name != "BuyGame")
				{
					menuButtons.Add(butt);
				}
			}
			
			foreach(KeyValuePair<tk2dGuiElement, float> kvp in mainMenuButtonsWithYPos)
			{
				if(kvp.Key.cachedTransform.name == "BuyGame")
				{
					mainMenuButtonsWithYPos.Remove(kvp);
					// The loop breaks right after Remove, because modifying a List during foreach
					// throws on the next step.
					break;
				}
			}
			
			TimeKeeper.Current.TurnOn("Full Version", 3f, true);
		}
		
		StartCoroutine(coBackFromMenuOption(cachedBuyGameAssets, cachedMenuButtons, mainMenuButtonsWithYPos, "main-menu-title", 2, menuButtons, false));
		
		cachedBigFade.cachedRenderer.enabled = false;
		
		foreach(tk2dGuiElement element in cachedBuyGameAssets)
		{
			element.cachedRenderer.enabled = false;
		}
		
		FlurryAndroid.endTimedEvent("Buy Game View");
	}
	
	/// <summary>
	/// Slides the main menu out and the single player and multiplayer choices in. OptionSelected
	/// already set status 1, and the slide ends with status 2.
	/// </summary>
	void PlayPressed()
	{
		FlurryAndroid.logEvent("Play Pressed", dictionary, true);
		StartCoroutine(coGoToNextOptions(cachedMenuButtons, mainMenuButtonsWithYPos, cachedPlayOptions, playOptionsWithYPos, "players-title", 2, playOptions));
	}
	
	void PlayOptionsBackPressed()
	{
		ResetAllPlayer();
		
		StartCoroutine(coGoToNextOptions(cachedPlayOptions, playOptionsWithYPos, cachedMenuButtons, mainMenuButtonsWithYPos, "main-menu-title", 2, menuButtons));
		
		FlurryAndroid.endTimedEvent("Play Pressed");
	}
	
	void SinglePlayerPressed()
	{
		StartCoroutine(coSinglePlayerPressed());
	}
	
	/// <summary>
	/// Registers observedPlayer as the only player. It adds the player to playersUsed and takes the
	/// PlayerManager at the same index in allPlayers, which holds the profiles loaded from
	/// PlayerPrefs. If that manager is not ready, it is marked ready with the gamer name, the first
	/// colour and the first team, and the controller and manager pair is added. The method then
	/// moves to the track list.
	/// </summary>
	IEnumerator coSinglePlayerPressed()
	{
		GameManager.Current.playersUsed.Add(observedPlayer);
		Debug.Log("Reading Player");
		
		int playerIndex = GameManager.Current.playersUsed.IndexOf(observedPlayer);
		
		PlaySound("OptionSelected");
		
		// playersUsed and allPlayers are matched by index, so the first player uses the first
		// stored profile.
		PlayerManager currentPlayerManager = GameManager.Current.allPlayers[playerIndex];
		
		Debug.Log(observedPlayer + ", is ready: " + currentPlayerManager.isReady);
		//If the player has not been registered then register it
		if(!currentPlayerManager.isReady)
		{
			currentPlayerManager.isReady = true;
			
			// "---" means the gamer info fetch failed, so GetUserName is waited on first and the
			// text is read again afterwards.
			if(GameManager.Current.gamerIDTextMesh.text != "---")
			{
				currentPlayerManager.playerName = GameManager.Current.gamerIDTextMesh.text;
			}
			else
			{
				yield return GameManager.Current.StartCoroutine(GameManager.Current.GetUserName());
				currentPlayerManager.playerName = GameManager.Current.gamerIDTextMesh.text;
			}
			
			currentPlayerManager.controllerName = "Default";
			currentPlayerManager.playerColour = GameManager.Current.availableColours[0];
			currentPlayerManager.teamManager = GameManager.Current.listOfTeams[0];
			currentPlayerManager.playerPosition = playerIndex;
			
			GameManager.Current.allPlayers[playerIndex] = currentPlayerManager;
			
			GameManager.Current.playerAndManager.Add(new KeyValuePair<OuyaPlayer, PlayerManager>(observedPlayer, currentPlayerManager));
		}
		
		GameManager.Current.playerAndManager.Sort(playerManagerComparer);
		Debug.Log("PlayerAndManager Count = " + GameManager.Current.playerAndManager.Count);
		
		StartCoroutine(coLoadTrackOptions());
		
		yield return 0;
	}
	
	IEnumerator coLoadTrackOptions()
	{
		yield return StartCoroutine(coGoToNextOptions(cachedPlayOptions, playOptionsWithYPos, cachedTracks, tracksOptionsWithYPos, "race-track-title", 2 , tracksOptions));
		
		ToggleTrackAssets(true);
	}
	
	void MultiplayerPressed()
	{
		StartCoroutine(coCheckControllers());
	}
	
	/// <summary>
	/// Opens the multiplayer lobby. Status 3 has no branch in Update, so only coWaitForInput reads
	/// input here. It shows the lobby backgrounds and starts their MenuAnimations or shows their
	/// GUI elements, turns on the fade, waits for coWaitForInput(A) and then moves to the track
	/// list.
	/// </summary>
	IEnumerator coCheckControllers()
	{
		GameManager.Current.gameStatus = 3;
		foreach(tk2dSprite sprite in cachedMultiplayerBackgroundAssets)
		{
			sprite.cachedRenderer.enabled = true;
			foreach(Transform trans in sprite.GetComponentsInChildren<Transform>())
			{
				if(trans.GetComponent<MenuAnimations>())
				{
					trans.GetComponent<MenuAnimations>().ManualStart();
				}
				else if(trans.GetComponent<tk2dGuiElement>())
				{
					trans.GetComponent<tk2dGuiElement>().cachedRenderer.enabled = true;
				}
			}
		}
		
		cachedBigFade.cachedRenderer.enabled = true;
		
		yield return StartCoroutine(coWaitForInput(OuyaButton.A));
		
		StartCoroutine(MultiplayersSelectShips());
	}
	
	/// <summary>
	/// Lobby loop, one pass per frame. observedPlayer joins first, and after 0.2 s each frame
	/// checks the given button on observedPlayer. Otherwise, each joined player's released buttons
	/// act on their own card. Before a player is ready, up and down scroll the profiles, O readies,
	/// U opens the profile keyboard and the d-pad changes team; once ready, only Y unreadies. Any
	/// controller that has not joined yet joins by releasing any button.
	/// </summary>
	IEnumerator coWaitForInput(OuyaButton button)
	{
		foreach(tk2dTextMesh textMesh in cachedMultiplayerInstructionText)
		{
			textMesh.cachedRenderer.enabled = true;
		}
		
		StartCoroutine(AddPlayer(observedPlayer));
		yield return new WaitForSeconds(0.2f);
		
		bool stop = false;
		while(!stop)
		{
			if(OuyaInput.GetButtonDown(button, observedPlayer))
			{
				Debug.Log("Players Used Count = " + GameManager.Current.playersUsed.Count + ", playerAndManager Count = " + GameManager.Current.playerAndManager.Count + ", All Players Count: " + GameManager.Current.allPlayers.Count);
				//If the players are in the same Amount then you have passed it
				if(GameManager.Current.playersUsed.Count == GameManager.Current.playerAndManager.Count)
				{
					PlaySound("OptionSelected");
					stop = true;
					FlurryAndroid.logEvent(GameManager.Current.playersUsed.Count + " Player Game", dictionary, false);
					foreach(FourVertexGradient playerObject in allPlayersObjects)
					{
						DestroyObject(playerObject.gameObject);
					}
					
					foreach(tk2dTextMesh textMesh in cachedMultiplayerInstructionText)
					{
						textMesh.cachedRenderer.enabled = false;
					}
				}
			}
			else
			{
				foreach(OuyaPlayer player in GameManager.Current.playersUsed)
				{
					foreach(OuyaButton playerButton in listOfButtons)
					{
						if(OuyaInput.GetButtonUp(playerButton, player))
						{
							int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
							PlayerManager manager = GameManager.Current.allPlayers[playerIndex];
							if(!manager.isReady)
							{
								switch(playerButton)
								{
									case OuyaButton.UP:
										if(GameManager.Current.allPlayers.Count > 0)
										{
											ScrollThroughPlayerProfilesUp(player);
										}
										break;
										
									case OuyaButton.DOWN:
										if(GameManager.Current.allPlayers.Count > 0)
										{
											ScrollThroughPlayerProfilesDown(player);
										}
										break;
										
									case OuyaButton.O:
										PlayerReady(player);
										break;
										
									case OuyaButton.A:
										break;
										
									case OuyaButton.MENU:
										break;
										
									case OuyaButton.L1:
										break;
										
									case OuyaButton.R1:
										break;
										
									case OuyaButton.U:
										CreateNewProfile();
										break;
	
									case OuyaButton.DPAD_LEFT:
										MoveTeamsLeft(player);
										break;
										
									case OuyaButton.DPAD_RIGHT:
										MoveTeamsRight(player);
										break;
								}
							}
							else
							{
								switch(playerButton)
								{
									case OuyaButton.Y:
										PlayerNotReady(player);
										break;
								}
							}
						}
						
						// Only a fully pushed stick, reading exactly -1 or 1, scrolls profiles
						// here, unlike the ±0.5 threshold that Update uses.
						if(OuyaInput.GetAxis(OuyaAxis.LS_Y, player) == -1)
						{
							int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
							PlayerManager manager = GameManager.Current.allPlayers[playerIndex];
							
							if(!manager.isReady)
							{
								if(GameManager.Current.allPlayers.Count > 0)
								{
									ScrollThroughPlayerProfilesDown(player);
								}
							}
						}
						else if(OuyaInput.GetAxis(OuyaAxis.LS_Y, player) == 1)
						{
							int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
							PlayerManager manager = GameManager.Current.allPlayers[playerIndex];
							
							if(!manager.isReady)
							{
								if(GameManager.Current.allPlayers.Count > 0)
								{
									ScrollThroughPlayerProfilesUp(player);
								}
							}
						}
					}
				}
				
				//Add a Player when they are availalbe
				foreach(OuyaPlayer player in GameManager.Current.playersAvailable)
				{
					//All Buttons
					foreach(OuyaButton playerButton in listOfButtons)
					{
						if(OuyaInput.GetButtonUp(playerButton, player))
						{
							Debug.Log("Player: " + player.ToString() + " pressed the " + playerButton.ToString() + " button!");
							
							// This check stops a controller that has already joined from being
							// added twice.
							if(!GameManager.Current.playersUsed.Exists(element => element == player))
							{
								PlaySound("OptionSelected");
								StartCoroutine(AddPlayer(player));
							}
						}
					}
				}
			
			}
			
			//This will make sure we don't have any player in both arrays
			foreach(OuyaPlayer player in GameManager.Current.playersUsed)
			{
				// Joined players are removed after the loops rather than inside the foreach over
				// playersAvailable, because removing from a List while enumerating it throws.
				// ResetAllPlayer fills the list again.
				GameManager.Current.playersAvailable.Remove(player);
			}
			
			if(stop)
			{
				yield return 0;
				break;
			}
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Marks the player's profile ready, using the name shown on their card. A name missing from
	/// profileNames, because another player took it, gets the player index appended, so "Pilot" for
	/// player 2 becomes "Pilot 2". The card colour and the team slot the card sits under are
	/// recorded, and " (r)" and "Ready!" are shown. The name is removed from profileNames so that
	/// others cannot scroll to it, and the pair is added for the ready count.
	/// </summary>
	void PlayerReady(OuyaPlayer player)
	{
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		PlaySound("OptionSelected");
		FourVertexGradient playerObject = allPlayersObjects[playerIndex];
		tk2dTextMesh playerName = allPlayersObjects[playerIndex].cachedTransform.FindChild("PlayerName").GetComponent<tk2dTextMesh>();
		tk2dTextMesh helperText = allPlayersObjects[playerIndex].cachedTransform.FindChild("HelperText").GetComponent<tk2dTextMesh>();
		int teamIndex = teamsPositions.IndexOf(allPlayersObjects[playerIndex].cachedTransform.parent);
		
		//See if the player exists
		int playerPositionInfo = 0;
		foreach(PlayerManager manager in GameManager.Current.allPlayers)
		{
			Debug.Log(manager.playerName + " , " + playerName.text);
			if(manager.playerName == playerName.text)
			{
				playerPositionInfo = GameManager.Current.allPlayers.IndexOf(manager);
				break;
			}
			
			Debug.Log("Doesnt Exist");
		}

		PlayerManager currentPlayerManager = GameManager.Current.allPlayers[playerIndex];
		
		Debug.Log(player.ToString() + ", is ready: " + currentPlayerManager.isReady + " , " + playerPositionInfo);
		//If the player has not been registered then register it
		if(!currentPlayerManager.isReady)
		{
			currentPlayerManager.isReady = true;
			
			// Exists compares names exactly, including case.
			if(!GameManager.Current.profileNames.Exists(element => element == playerName.text))
			{
				currentPlayerManager.playerName = playerName.text + " " + playerIndex.ToString();
			}
			else
			{
				currentPlayerManager.playerName = playerName.text;
			}
			
			currentPlayerManager.playerColour = playerObject.color;
			currentPlayerManager.teamManager = GameManager.Current.listOfTeams[teamIndex];
			playerName.text = currentPlayerManager.playerName + " (r)";
			helperText.text = "Ready!";
			currentPlayerManager.playerPosition = playerIndex;
			
			playerName.Commit();
			helperText.Commit();
			
			GameManager.Current.allPlayers[playerIndex] = currentPlayerManager;
			GameManager.Current.profileNames.Remove(currentPlayerManager.playerName);
			
			GameManager.Current.playerAndManager.Add(new KeyValuePair<OuyaPlayer, PlayerManager>(player, currentPlayerManager));
		}
		
		GameManager.Current.playerAndManager.Sort(playerManagerComparer);
	}
	
	/// <summary>
	/// Undoes PlayerReady: it strips " (r)" from the card name, clears the team, puts the name back
	/// into profileNames and removes the pair. The pair to remove is built before the manager's
	/// fields change.
	/// </summary>
	void PlayerNotReady(OuyaPlayer player)
	{
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		FourVertexGradient playerObject = allPlayersObjects[playerIndex];
		tk2dTextMesh playerName = allPlayersObjects[playerIndex].cachedTransform.FindChild("PlayerName").GetComponent<tk2dTextMesh>();
		tk2dTextMesh helperText = allPlayersObjects[playerIndex].cachedTransform.FindChild("HelperText").GetComponent<tk2dTextMesh>();
		
		PlayerManager currentPlayerManager = GameManager.Current.allPlayers[playerIndex];
		
		KeyValuePair<OuyaPlayer, PlayerManager> tobeRemoved = new KeyValuePair<OuyaPlayer, PlayerManager>();
		
		if(currentPlayerManager.isReady)
		{
			tobeRemoved = new KeyValuePair<OuyaPlayer, PlayerManager>(player, currentPlayerManager);
			currentPlayerManager.isReady = false;
			currentPlayerManager.playerName = playerName.text.Replace(" (r)", string.Empty);
			currentPlayerManager.playerColour = playerObject.color;
			currentPlayerManager.teamManager = null;
			playerName.text = currentPlayerManager.playerName + string.Empty;
			helperText.text = "Press O to get ready";
			
			helperText.Commit();
			playerName.Commit();
			
			GameManager.Current.allPlayers[playerIndex] = currentPlayerManager;
			GameManager.Current.profileNames.Add(currentPlayerManager.playerName);
			
			GameManager.Current.playerAndManager.Remove(tobeRemoved);
		}
		GameManager.Current.playerAndManager.Sort(playerManagerComparer);
	}
	
	/// <summary>
	/// Shows the previous profile name on the player's card, wrapping at the start. With 4 names,
	/// index 0 steps to -1 and wraps to 3, and index 2 becomes 1.
	/// </summary>
	void ScrollThroughPlayerProfilesUp(OuyaPlayer player)
	{
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		PlaySound("OptionHighlighted");
		tk2dTextMesh playerName = allPlayersObjects[playerIndex].cachedTransform.FindChild("PlayerName").GetComponent<tk2dTextMesh>();
		currentProfileIndex = GameManager.Current.profileNames.IndexOf(playerName.text);
		currentProfileIndex--;
		if(currentProfileIndex < 0)
		{
			playerName.text = GameManager.Current.profileNames[currentProfileIndex + GameManager.Current.profileNames.Count];
			playerName.Commit();
			currentProfileIndex += GameManager.Current.profileNames.Count;
		}
		else
		{
			playerName.text = GameManager.Current.profileNames[currentProfileIndex];
			playerName.Commit();
		}
		
		Debug.Log("Current Profile index is " + currentProfileIndex);
		
	}
	
	/// <summary>
	/// Steps to the next profile name, wrapping past the end. A name missing from the list, as one
	/// another player took when getting ready, steps to the first name.
	/// </summary>
	void ScrollThroughPlayerProfilesDown(OuyaPlayer player)
	{
		PlaySound("OptionHighlighted");
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		tk2dTextMesh playerName = allPlayersObjects[playerIndex].cachedTransform.FindChild("PlayerName").GetComponent<tk2dTextMesh>();
		currentProfileIndex = GameManager.Current.profileNames.IndexOf(playerName.text);
		// With 4 names, index 3 steps to 4 and wraps to 0, and index 1 becomes 2.
		currentProfileIndex++;
		if(currentProfileIndex >= GameManager.Current.profileNames.Count)
		{
			playerName.text = GameManager.Current.profileNames[currentProfileIndex - GameManager.Current.profileNames.Count];
			playerName.Commit();
			currentProfileIndex -= GameManager.Current.profileNames.Count;
		}
		else if (currentProfileIndex >= 0)
		{
			playerName.text = GameManager.Current.profileNames[currentProfileIndex];
			playerName.Commit();
		}
	}
	
	void CreateNewProfile()
	{
		FlurryAndroid.logEvent("Creating New Profile", dictionary, false);
		StartCoroutine(coCreateNewProfile("New Profile"));
	}

	/// <summary>
	/// Opens the platform keyboard filled with the given text and waits one frame at a time until
	/// it closes. A name not yet in profileNames, compared without case, is added and then saved
	/// and reloaded through SavePlayerProfiles. A clash reopens the keyboard with the name plus
	/// "1", so "Pilot" becomes "Pilot1".
	/// </summary>
	IEnumerator coCreateNewProfile(string placeHolderText)
	{
		m_Keyboard = TouchScreenKeyboard.Open( placeHolderText,
		                                      TouchScreenKeyboardType.Default,
		                                      false,
		                                      false,
		                                      false,
		                                      false,
		                                      "Please Enter Profile Name");
		
		while(m_Keyboard.active)
		{
			yield return 0;
		}
		
		string newProfileName = m_Keyboard.text;
		
		// The comparison ignores case, so "pilot" counts as a clash with "Pilot".
		if(!GameManager.Current.profileNames.Exists(element => element.ToUpper() == newProfileName.ToUpper()))
		{
			GameManager.Current.profileNames.Add(newProfileName);
			SavePlayerProfiles();
		}
		else
		{
			StartCoroutine(coCreateNewProfile(newProfileName + "1"));
		}
	}
	
	/// <summary>
	/// Rebuilds allPlayers and profileNames from the PlayerPrefs "Profiles" string. Pieces split at
	/// '*' that are empty are skipped, and each remaining piece may hold several comma-separated
	/// names. So "A*B*" gives A and B, and "A,B*C*" gives A, B and C. Each name gets a new
	/// PlayerManager that holds only its name, which keeps allPlayers aligned index for index with
	/// profileNames.
	/// </summary>
	void GetAllProfiles()
	{
		GameManager.Current.allPlayers.Clear();
		GameManager.Current.profileNames.Clear();
		
		string storedProfiles = PlayerPrefs.GetString("Profiles", string.Empty);
		
		Debug.Log(storedProfiles );
		
		//First split into the portions to seperate the profiles into seperate sections
		string[] split = storedProfiles.Split('*');
		for(int i = 0; i < split.Length; i++)
		{
			if(split[i].ToString().Length > 0)
			{
				//Split into the perameter we require
				string[] secondarySplit = split[i].ToString().Split(("," [0]));
				for(int j = 0; j < secondarySplit.Length; j++)
				{
					//Set the profile into a manager
					PlayerManager playerManager = new PlayerManager();
					playerManager.playerName = secondarySplit[j].ToString();
					
					//Add it to the profile list
					GameManager.Current.allPlayers.Add(playerManager);
					GameManager.Current.profileNames.Add(secondarySplit[j]);
				}
			}
		}
	}
	
	/// <summary>
	/// Writes every profile name followed by '*', so A and B become "A*B*", then reloads both lists
	/// from that string and sets FirstLoad. A name containing ',' or '*' comes back as separate
	/// names.
	/// </summary>
	void SavePlayerProfiles()
	{
		string dataValue = string.Empty;
		
		for(int i = 0; i < GameManager.Current.profileNames.Count; i++)
		{
			dataValue += GameManager.Current.profileNames[i].ToString() + "*";
		}
		
		Debug.Log(dataValue );
		
		PlayerPrefs.SetString("Profiles", dataValue);
		
		GetAllProfiles();
		
		PlayerPrefs.SetInt("FirstLoad", 1);
	}
	
	/// <summary>
	/// Maps a Color to a sprite name prefix by its ToString text, which prints each channel with
	/// three decimals. Only the eight listed strings match, for example (1, 0.647, 0, 1) gives
	/// "orange", and anything else gives "wrong".
	/// </summary>
	public string GetColourString(Color colorToConvert)
	{
		string colour = colorToConvert.ToString();
		switch(colour)
		{
			case "RGBA(1.000, 0.000, 0.000, 1.000)":
				return "red";	
			case "RGBA(1.000, 0.647, 0.000, 1.000)":
				return "orange";		
			case "RGBA(1.000, 1.000, 0.000, 1.000)":
				return "yellow";		
			case "RGBA(0.000, 0.000, 1.000, 1.000)":
				return "blue";		
			case "RGBA(0.000, 0.502, 0.000, 1.000)":
				return "green";	
			case "RGBA(0.251, 0.878, 0.816, 1.000)":
				return "turquoise";
			case "RGBA(0.502, 0.000, 0.502, 1.000)":
				return "purple";	
			case "RGBA(1.000, 0.753, 0.796, 1.000)":
				return "pink";	
			default:
				return "wrong";	
		}
	}
	
	/// <summary>
	/// Adds a controller to the lobby while fewer than GameManager.Current.maxPlayers have joined.
	/// When no card exists yet for the player's index, it instantiates one under MultiplayScreen,
	/// names it after the index and uses that index for both its colour and its circle sprite, so
	/// index 2 gets availableColours[2] and "&lt;colour&gt;-circle". The card shows the name of the
	/// profile at the same index in allPlayers.
	/// </summary>
	IEnumerator AddPlayer(OuyaPlayer player)
	{
		if (GameManager.Current.playersUsed.Count < GameManager.Current.maxPlayers)
		{
			//Register player in stack
			GameManager.Current.playersUsed.Add(player);					//Add to the order of players
			int index = GameManager.Current.playersUsed.IndexOf(player);	//Get the index of the player	

			CustomMessages.Current.ShowMessage(OuyaInput.GetControllerName(player) + " Added!", false, 1f);
	
			FlurryAndroid.logEvent(OuyaInput.GetControllerName(player), dictionary, false);

			int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
			int fourVertexIndex = 0;
			
			// A card already exists for this index only when an earlier join in the same lobby
			// created it, since ResetAllPlayer empties the list.
			if(playerIndex > allPlayersObjects.Count - 1)
			{
				FourVertexGradient multiplayerObj = Instantiate(playerObject) as FourVertexGradient;
				tk2dTextMesh playerName = multiplayerObj.cachedTransform.FindChild("PlayerName").GetComponent<tk2dTextMesh>();
				tk2dSprite playerColour =  multiplayerObj.cachedTransform.FindChild("PlayerColour").GetComponent<tk2dSprite>();

				multiplayerObj.cachedTransform.parent = cachedOptionsBottom.cachedTransform.FindChild("MultiplayScreen").transform;
				multiplayerObj.transform.name = playerIndex.ToString();
				
				multiplayerObj.cachedRenderer.enabled = false;
				SetColour(multiplayerObj);
				
				int colourIndex = 0;

				// The card's name is the player index, so this parses back to that index.
				int.TryParse(multiplayerObj.cachedTransform.name,out colourIndex);

				playerColour.spriteId = playerColour.GetSpriteIdByName(GetColourString(GameManager.Current.availableColours[colourIndex]) + "-circle");

				if(!allPlayersObjects.Exists(element => element.name == multiplayerObj.name))
				{
					allPlayersObjects.Add(multiplayerObj);
					fourVertexIndex = allPlayersObjects.IndexOf(multiplayerObj);
				}

				playerName.text = GameManager.Current.allPlayers[fourVertexIndex].playerName.ToString();
				playerName.Commit();
			}
			
			yield return 0;

			allPlayersObjects.Sort(m_SortByName);

			// Lays the card out at x -500 + 350 * index, so index 2 gives x 200. localPosition is
			// set while the card is still under MultiplayScreen, and assigning parent afterwards
			// keeps that world position while moving it under teamsPositions[index], the team slot
			// that matches the join order.
			allPlayersObjects[fourVertexIndex].cachedTransform.localPosition = new Vector3(-500f + (350f*fourVertexIndex), 310f, -200f);
			allPlayersObjects[fourVertexIndex].cachedTransform.parent = teamsPositions[index];
		}
		else
		{
			CustomMessages.Current.ShowMessage("Max Players Added!!", false, 2f);
			FlurryAndroid.logEvent("Max Players Added", dictionary, false);
		}
	}

	/// <summary>
	/// Colours the card from availableColours, using its name as the index; a name that is not a
	/// number parses as 0.
	/// </summary>
	void SetColour(FourVertexGradient multiplayerObj)
	{
		int colourIndex = 0;

		int.TryParse(multiplayerObj.cachedTransform.name,out colourIndex);

		multiplayerObj.color = GameManager.Current.availableColours[colourIndex];
	}
	
	/// <summary>
	/// Closes the lobby: it hides the backgrounds and stops their animations, hides the fade,
	/// records the active controller count as both the available and playing counts, then slides to
	/// the track list and shows it.
	/// </summary>
	IEnumerator MultiplayersSelectShips()
	{
		foreach(tk2dSprite sprite in cachedMultiplayerBackgroundAssets)
		{
			sprite.cachedRenderer.enabled = false;
			foreach(Transform trans in sprite.GetComponentsInChildren<Transform>())
			{
				if(trans.GetComponent<MenuAnimations>())
				{
					trans.GetComponent<MenuAnimations>().ManualStop();
				}
				else if(trans.GetComponent<tk2dGuiElement>())
				{
					trans.GetComponent<tk2dGuiElement>().cachedRenderer.enabled = false;
				}
			}
		}
		
		cachedBigFade.cachedRenderer.enabled = false;
		
		int previousCount = controllerCount;
		
		GameManager.Current.numberOfPlayersAvailable = OuyaInput.playerControllersActive;
		GameManager.Current.numberOfPlayersPlaying = OuyaInput.playerControllersActive;
		
		controllerCount = GameManager.Current.numberOfPlayersAvailable;
		if (previousCount < controllerCount)
		{
			Debug.Log("There are " + controllerCount + " controllers connected");
		}
		
		yield return StartCoroutine(coGoToNextOptions(cachedPlayOptions, playOptionsWithYPos, cachedTracks, tracksOptionsWithYPos, "race-track-title", 2 , tracksOptions));
		
		ToggleTrackAssets(true);
	}
	
	/// <summary>
	/// Moves the player's card one team slot to the left; a card in slot 0 stays put. The card is
	/// placed below the slot's existing cards at y 310 - 155 * count, so with 2 cards already there
	/// it goes to y 0. It takes the first card's x, or x -500 + 350 * slot when the slot is empty.
	/// </summary>
	void MoveTeamsLeft(OuyaPlayer player)
	{
		Debug.Log("GOING LEFT");
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		Debug.Log(playerIndex + " ***");
		int teamIndex = teamsPositions.IndexOf(allPlayersObjects[playerIndex].cachedTransform.parent);
		Debug.Log(teamIndex + " **");
		teamIndex--;
		Transform previousParentPosition = allPlayersObjects[playerIndex].cachedTransform.parent;
		if(teamIndex > -1)
		{
			//Get the amount of childs on the position
			int numberOfPlayersInPosition = teamsPositions[teamIndex].GetChildCount();
			Debug.Log("There are " + numberOfPlayersInPosition + " players in " + teamsPositions[teamIndex].name + " already!");
			if(numberOfPlayersInPosition > 0)
			{
				allPlayersObjects[playerIndex].cachedTransform.localPosition = new Vector3(teamsPositions[teamIndex].GetChild(0).transform.localPosition.x, 310f - (155*numberOfPlayersInPosition), -200f);
			}
			else
			{
				allPlayersObjects[playerIndex].cachedTransform.localPosition = new Vector3(-500f + (350f*teamIndex), 310f - (155*numberOfPlayersInPosition), -200f);
			}
			allPlayersObjects[playerIndex].cachedTransform.parent = teamsPositions[teamIndex];
		}
		
		// Restacks the children of the slot the card came from from y 310 down in child order,
		// closing the gap it left; when the card did not move, this restacks its own slot.
		for(int i = 0; i < previousParentPosition.GetChildCount(); i++)
		{
			previousParentPosition.GetChild(i).transform.localPosition = new Vector3(previousParentPosition.GetChild(i).transform.localPosition.x, 310f - (155*i), previousParentPosition.GetChild(i).transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Mirror of MoveTeamsLeft. The card stops at the last slot, teamsPositions.Count - 1, and
	/// empty slots use x -500 + 350 * slot, so slot 3 is at x 550.
	/// </summary>
	void MoveTeamsRight(OuyaPlayer player)
	{
		Debug.Log("GOING RIGHT");
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		Debug.Log(playerIndex + " ***");
		int teamIndex = teamsPositions.IndexOf(allPlayersObjects[playerIndex].cachedTransform.parent);
		Debug.Log(teamIndex + " **");
		teamIndex++;
		Transform previousParentPosition = allPlayersObjects[playerIndex].cachedTransform.parent;
		if(teamIndex < teamsPositions.Count)
		{
			//Get the amount of childs on the position
			int numberOfPlayersInPosition = teamsPositions[teamIndex].GetChildCount();
			Debug.Log("There are " + numberOfPlayersInPosition + " players in " + teamsPositions[teamIndex].name + " already!");
			if(numberOfPlayersInPosition > 0)
			{
				allPlayersObjects[playerIndex].cachedTransform.localPosition = new Vector3(teamsPositions[teamIndex].GetChild(0).transform.localPosition.x, 310f - (155*numberOfPlayersInPosition), -200f);
			}
			else
			{
				allPlayersObjects[playerIndex].cachedTransform.localPosition = new Vector3(-500f + (350f*teamIndex), 310f - (155*numberOfPlayersInPosition), -200f);
			}
			allPlayersObjects[playerIndex].cachedTransform.parent = teamsPositions[teamIndex];
		}
		
		for(int i = 0; i < previousParentPosition.GetChildCount(); i++)
		{
			previousParentPosition.GetChild(i).transform.localPosition = new Vector3(previousParentPosition.GetChild(i).transform.localPosition.x, 310f - (155*i), previousParentPosition.GetChild(i).transform.localPosition.z);
		}
	}
	
	void DifficultyOptionSelected()
	{
		StartCoroutine(coDifficultySelected());
	}
	
	/// <summary>
	/// Sets the mode to Race, slides from the difficulty buttons to the track list and then shows
	/// and selects the tracks.
	/// </summary>
	IEnumerator coDifficultySelected()
	{
		GameManager.Current.gameStatus = 1;
		
		GameManager.Current.gameModeToPlay = GameModes.Race;
		
		yield return StartCoroutine(coGoToNextOptions(cachedDifficultiesOptions, difficultiesOptionsWithYPos, cachedTracks, tracksOptionsWithYPos, "game-modes-title", 2 , tracksOptions));
		
		ToggleTrackAssets(true);
	}
	
	void DifficultyOptionBackPressed()
	{
		ResetAllPlayer();
		
		StartCoroutine(coGoToNextOptions(cachedDifficultiesOptions, difficultiesOptionsWithYPos, cachedPlayOptions, playOptionsWithYPos, "players-title", 2, playOptions));
	}
	
	/// <summary>
	/// Starts the ship choice coroutine and flickers the BeginRace sprite; status 1 then keeps
	/// Update out of the menu until the scene loads.
	/// </summary>
	void ShipOptionSelected()
	{
		StartCoroutine(coShipSelected());
		
		AnimateItem(cachedShipAttributesAssets[0].cachedTransform.FindChild("BeginRace").GetComponent<tk2dSprite>(), 0.1f, 1);
		
		GameManager.Current.gameStatus = 1;
	}
	
	/// <summary>
	/// Redraws the ship panel for currentButton. It hides all 15 bars of each stat, then shows the
	/// first N, where N is the ship's handling, acceleration or speed; handling 7 lights bars 1 to
	/// 7. Sprite names come from the one-based shipID, so ship 2 uses "large-ship-icon-2",
	/// "2-cockpit" and the two wing sprites.
	/// </summary>
	void UpdateAttributes()
	{
		ShipManager tmpShip = currentButton.GetComponent<ShipManager>();
		
		foreach(tk2dSprite sprite in cachedAccelerationAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		}
		
		foreach(tk2dSprite sprite in cachedHandlingAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		}
		
		foreach(tk2dSprite sprite in cachedSpeedAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		}
		
		// A stat value above 15 would index past the 15 cached bars.
		for(int i = 0; i < tmpShip.handling; i++)
		{
			cachedHandlingAssets[i].color = new Color(cachedHandlingAssets[i].color.r, cachedHandlingAssets[i].color.g, cachedHandlingAssets[i].color.b, 1f);
		}
		
		for(int i = 0; i < tmpShip.acceleration; i++)
		{
			cachedAccelerationAssets[i].color = new Color(cachedAccelerationAssets[i].color.r, cachedAccelerationAssets[i].color.g, cachedAccelerationAssets[i].color.b, 1f);
		}
		
		for(int i = 0; i < tmpShip.speed; i++)
		{
			cachedSpeedAssets[i].color = new Color(cachedSpeedAssets[i].color.r, cachedSpeedAssets[i].color.g, cachedSpeedAssets[i].color.b, 1f);
		}
		
		cachedShipIcon.spriteId = cachedShipIcon.GetSpriteIdByName("large-ship-icon-" + tmpShip.shipID);
		
		cachedShipTitle.text = tmpShip.shipName.ToString();
		cachedShipTitle.Commit();
		
		if(!cachedShipAnimation.enabled)
		{
			cachedShipAnimation.enabled = true;
		}
		cachedShipAnimation.cachedCockpit.spriteId = cachedShipAnimation.cachedCockpit.GetSpriteIdByName(tmpShip.shipID + "-cockpit");
		cachedShipAnimation.cachedBackWing.spriteId = cachedShipAnimation.cachedBackWing.GetSpriteIdByName(tmpShip.shipID + "-right-wing");
		cachedShipAnimation.cachedFrontWing.spriteId = cachedShipAnimation.cachedFrontWing.GetSpriteIdByName(tmpShip.shipID + "-left-wing");
		
		PlaySound("SelectShip");
	}
	
	/// <summary>
	/// Stores the chosen ShipManager on GameManager, hides the stat bars and the ship panel, logs
	/// the ship, plays the start sound and runs coLoadGame.
	/// </summary>
	IEnumerator coShipSelected()
	{
		ShipManager tmpShip = currentButton.GetComponent<ShipManager>();
		
		GameManager.Current.shipType = tmpShip;
	
		foreach(tk2dSprite sprite in cachedAccelerationAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		}
		
		foreach(tk2dSprite sprite in cachedHandlingAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		}
		
		foreach(tk2dSprite sprite in cachedSpeedAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		}
		
		foreach(tk2dGuiElement element in cachedShipAttributesAssets)
		{
			if(element.cachedRenderer)
			{
				element.cachedRenderer.enabled = false;
			}
		}
		
		ToggleShipAssets(false);
		
		FlurryAndroid.logEvent(GameManager.Current.shipType.shipName.ToString() + "Ship Selected", dictionary, false);
		
		PlaySound("StartRace");
		
		yield return StartCoroutine(coLoadGame());
	}
	
	IEnumerator ShipOptionBackPressed()
	{
		ToggleShipAssets(false);
		
		yield return StartCoroutine(coGoToNextOptions(cachedShipOptions, shipsOptionsWithYPos, cachedTracks, tracksOptionsWithYPos, "race-track-title", 2, tracksOptions));
		
		ToggleTrackAssets(true);
	}
	
	/// <summary>
	/// Copies the mode from the selected button's GameModeManager, logs it, hides the mode buttons
	/// and moves to the track list.
	/// </summary>
	void GameModeSelected()
	{
		GameModeManager tmpGameModeManager = currentButton.GetComponent<GameModeManager>();
		
		GameManager.Current.gameModeToPlay = tmpGameModeManager.gameMode;
		
		FlurryAndroid.logEvent(GameManager.Current.gameModeToPlay.ToString() + " Game Mode Selected", dictionary, false);
		
		
		StartCoroutine(coGameModeSelected());
	}
	
	IEnumerator coGameModeSelected()
	{
		//Loads up the final page
		ToggleGameModeAssets(false);
		yield return StartCoroutine(coGoToNextOptions(cachedGameModeOptions, gameModesOptionsWithYPos, cachedTracks, tracksOptionsWithYPos, "race-track-title", 2, tracksOptions));
		
		if(GameManager.Current.fullGame == 0)
		{
			TimeKeeper.Current.TurnOn("Buy Full Version\nTo Get all tracks.", 5f, false);
		}
		
		ToggleTrackAssets(true);
	}
	
	void GameModeBackPressed()
	{
		ToggleGameModeAssets(false);
		
		if(!GameManager.Current.multiplayer)
		{
			ResetAllPlayer();
			StartCoroutine(coGoToNextOptions(cachedGameModeOptions, gameModesOptionsWithYPos, cachedPlayOptions, playOptionsWithYPos, "players-title", 2, playOptions));
			
		}
		else
		{
			ResetAllPlayer();
			StartCoroutine(coGoToNextOptions(cachedGameModeOptions, gameModesOptionsWithYPos, cachedPlayOptions, playOptionsWithYPos, "players-title", 2, playOptions));
		}
	}
	
	/// <summary>
	/// The label text of the selected track becomes the level to load, so built-in and custom
	/// tracks are chosen the same way. The mode is set to Race.
	/// </summary>
	void TrackOptionSelected()
	{
		GameManager.Current.gameModeToPlay = GameModes.Race;
		
		//Replace Track Labels
		TrackManager tmpTrackManager = currentButton.GetComponent<TrackManager>();
		
		string levelToLoad = tmpTrackManager.cachedName.text;
		
		GameManager.Current.levelToLoad = levelToLoad;
		
		AnimateItem(cachedTrackAttributesAssets[0].cachedTransform.FindChild("BeginRace").GetComponent<tk2dSprite>(), 0.1f, 1);
		
		StartCoroutine(coTrackSelected());
	}

	/// <summary>
	/// Hides the track panel and shows the ship panel with all bars opaque, then slides to the ship
	/// list. ToggleShipAssets(true) selects the first ship and redraws the bars for it.
	/// </summary>
	IEnumerator coTrackSelected()
	{
		ToggleTrackAssets(false);
		
		FlurryAndroid.logEvent(GameManager.Current.levelToLoad + " Track Selected", dictionary, false);
		
		foreach(tk2dSprite sprite in cachedAccelerationAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
		}
		
		foreach(tk2dSprite sprite in cachedHandlingAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
		}
		
		foreach(tk2dSprite sprite in cachedSpeedAssets)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
		}

		foreach(tk2dGuiElement element in cachedShipAttributesAssets)
		{
			if(element.cachedRenderer)
			{
				element.cachedRenderer.enabled = true;
			}
		}
		
		yield return StartCoroutine(coGoToNextOptions(cachedTracks, tracksOptionsWithYPos, cachedShipOptions, shipsOptionsWithYPos, "your-ship-title", 2, shipsOptions));
		
		ToggleShipAssets(true);
	}
	
	/// <summary>
	/// Fills the track panel for currentButton. For a name found in defaultTracks it shows the
	/// title and the image "track-(index + 1)", where index is the button's position in
	/// tracksOptions. It also shows GameManager's record time divided by 1000 with the holder's
	/// name, or an invitation when the record is 0.
	/// </summary>
	void UpdateTrackAttributes()
	{
		int index = tracksOptions.IndexOf(currentButton);
		
		TrackManager tmpTrack = currentButton.GetComponent<TrackManager>();
		
		foreach(string trackName in GameManager.Current.defaultTracks)
		{
			if(trackName.Equals(tmpTrack.cachedName.text))
			{
				float bestLap = GameManager.Current.GetTrackRecords(tmpTrack.cachedName.text);
				
				// For example, 83456 becomes 83.456, which the "0.00" format shows as 83.46.
				bestLap = bestLap / 1000;
				
				string recordHolderGamerName = GameManager.Current.GetTrackRecordPlayerName(tmpTrack.cachedName.text);
				
				cachedTrackTitle.text = tmpTrack.cachedName.text;
				cachedTrackTitle.Commit();
				
				// The built-in image name is one-based, so index 0 looks up "track-1"; the race adds
				// "-small" to it.
				cachedTrackImage.spriteId = cachedTrackImage.GetSpriteIdByName("track-" + (index + 1));
				
				if(index > allTracks.Count - GameManager.Current.customTrackNames.Count)
				{
					cachedTrackImage.spriteId = cachedTrackImage.GetSpriteIdByName("track-1");
				}
				
				cachedLoadingScreenTrack.spriteId = cachedTrackImage.spriteId;
				
				if(bestLap == 0)
				{
					cachedTrackLapRecord.text = "Be the first to set a Record!";
				}
				else
				{
					cachedTrackLapRecord.text = "Track Lap Record: " + bestLap.ToString("0.00") + " by " + recordHolderGamerName;
				}
				cachedTrackLapRecord.Commit();
				
				break;
			}
			// These lines run for every default name that does not match. A later match overwrites
			// them and breaks, so only a name absent from defaultTracks keeps "Custom Track" and
			// the "track-1" image.
			cachedTrackTitle.text = tmpTrack.cachedName.text;
			cachedTrackTitle.Commit();
			cachedTrackImage.spriteId = cachedTrackImage.GetSpriteIdByName("track-1");
			cachedLoadingScreenTrack.spriteId = cachedTrackImage.spriteId;
			cachedTrackLapRecord.text = "Custom Track";
			cachedTrackLapRecord.Commit();
		}
	}
	
	/// <summary>
	/// Slides the ship buttons to y 900 while hiding them, hides the ship panel and turns the
	/// shared label sprite into the loading label at (45, -200). It then sets status 1 and starts
	/// the scene load.
	/// </summary>
	IEnumerator coLoadGame()
	{
		//Loads the new scene and plays the game
		cachedOptionHighlight.cachedRenderer.enabled = false;
		
		foreach(tk2dButton button in cachedShipOptions)
		{
			foreach(var kvp in shipsOptionsWithYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(kvp.Value, 900, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);
						
						button.cachedRenderer.enabled = false;
						yield return 0;
					}
				}
			}
		}
		
		ToggleShipAssets(false);
		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.cachedSprite.GetSpriteIdByName("loading-name");
		cachedPressAnyButtonSprite.cachedTransform.localPosition = new Vector3(45, -200f, cachedPressAnyButtonSprite.cachedTransform.localPosition.z);
		
		GameManager.Current.gameStatus = 1;
		
		StartCoroutine(coLoadingGame());
	}
	
	/// <summary>
	/// Slides the menu out to x 4000 over one second while fading its background, then loads
	/// MainGame additively and waits for it. It shows a random hint with the loading track image;
	/// the integer Random.Range excludes its upper bound, so any of the four hints can appear.
	/// After a 2 s wait it hands observedPlayer to RaceMaster and starts the fade-out.
	/// </summary>
	IEnumerator coLoadingGame()
	{
		float t = 0;
		float duration = 1f;
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}
			
			float alpha = tk2dEasing.Ease(1f, 0f, t/duration);
			float mainMenuXPos = tk2dEasing.Ease(0f, 4000f, t/duration);

			cachedMainMenuTransform.localPosition = new Vector3(mainMenuXPos, cachedMainMenuTransform.localPosition.y, cachedMainMenuTransform.localPosition.z);

			cachedMainMenuBackground.color = new Color(cachedMainMenuBackground.color.r, cachedMainMenuBackground.color.g, cachedMainMenuBackground.color.b, alpha);
			
			yield return 0;
		}
		
		cachedMainMenuBackground.cachedRenderer.enabled = false;
		
		//Load game
		yield return Application.LoadLevelAdditiveAsync("MainGame");
		
		FlurryAndroid.endTimedEvent("In Main Menu");
		
		// RaceMaster.Current is read only after the additive load has completed.
		cachedHintsAndTipsText.text = cachedHintsAndTips[UnityEngine.Random.Range(0,cachedHintsAndTips.Length)];
		cachedHintsAndTipsText.Commit();
		cachedHintsAndTipsText.cachedTransform.parent.GetComponent<tk2dTextMesh>().cachedRenderer.enabled = cachedLoadingScreenTrack.cachedRenderer.enabled = cachedHintsAndTipsText.cachedRenderer.enabled = true;
		yield return new WaitForSeconds(2f);
		
		RaceMaster.Current.observedPlayer = observedPlayer;
		
		StartCoroutine(coAnimateLoadingScreenOut());
	}
	
	/// <summary>
	/// Stops the background animations and the TimeKeeper notice, then fades the big fade in over
	/// 1.5 s. It passes the loading image's sprite name to GameManager and waits for RaceMaster to
	/// load the track.
	/// </summary>
	IEnumerator coAnimateLoadingScreenOut()
	{
		ToggleScalingObjects(false);
		ToggleRepeatingObject(false);
		ToggleRotatingObjects(false);
		TimeKeeper.Current.TurnOff();
		
		cachedBigFade.cachedRenderer.enabled = true;
		cachedBigFade.cachedTransform.localPosition = new Vector3(-4000f, 0f, -100f);
		
		float t = 0;
		float duration = 1.5f;
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}
			
			float val = tk2dEasing.Ease(0f, 1f, t/duration);
			
			cachedBigFade.color = new Color(cachedBigFade.color.r, cachedBigFade.color.g, cachedBigFade.color.b, val);
			
			yield return 0;
		}
		
		// Read from the sprite definition, so the race gets the same image the track panel showed:
		// "track-N" for built-in tracks and "track-1" for custom ones.
		GameManager.Current.trackImageString = cachedLoadingScreenTrack.collection.spriteDefinitions[cachedLoadingScreenTrack.spriteId].name;
		yield return StartCoroutine(RaceMaster.Current.coLoadTrack(true));

		// Destroying this object also stops its running coroutines, so this teardown has to come
		// last.
		Destroy(cachedMainMenuTransform.gameObject);
		Destroy(cachedTransform.gameObject);
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Locks input with status -1, moves the message box parent up to y 5000, out of view, and
	/// starts the editor load.
	/// </summary>
	void LoadLevelEditor()
	{
		GameManager.Current.gameStatus = -1;
		
		CustomMessages.Current.messageBoxParent.localPosition = new Vector3(0, 5000, 0);
		
		StartCoroutine(coLoadLevelEditor());
	}
	
	/// <summary>
	/// Slides the main menu buttons to y 900 while hiding them, shows the loading label at (45,
	/// -200) and starts the scene load.
	/// </summary>
	IEnumerator coLoadLevelEditor()
	{
		//Loads the new scene and plays the level editor
		cachedOptionHighlight.cachedRenderer.enabled = false;
		
		foreach(tk2dButton button in cachedMenuButtons)
		{
			foreach(var kvp in mainMenuButtonsWithYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(kvp.Value, 900, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);
						
						button.cachedRenderer.enabled = false;
						yield return 0;
					}
				}
			}
		}
		
		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.cachedSprite.GetSpriteIdByName("loading-name");
		cachedPressAnyButtonSprite.cachedTransform.localPosition = new Vector3(45, -200f, cachedPressAnyButtonSprite.cachedTransform.localPosition.z);
		
		StartCoroutine(coLoadingLevelEditor());
	}
	
	/// <summary>
	/// Slides the menu out over one second, stops the background animations and loads LevelEditor
	/// additively. After a 1 s wait it passes observedPlayer to TrackCreator and fades out.
	/// </summary>
	IEnumerator coLoadingLevelEditor()
	{
		float t = 0;
		float duration = 1f;
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}
			
			float alpha = tk2dEasing.Ease(1f, 0f, t/duration);
			float mainMenuXPos = tk2dEasing.Ease(0f, 4000f, t/duration);

			cachedMainMenuTransform.localPosition = new Vector3(mainMenuXPos, cachedMainMenuTransform.localPosition.y, cachedMainMenuTransform.localPosition.z);
			
			cachedMainMenuBackground.color = new Color(cachedMainMenuBackground.color.r, cachedMainMenuBackground.color.g, cachedMainMenuBackground.color.b, alpha);
			
			yield return 0;
		}
		
		cachedMainMenuBackground.cachedRenderer.enabled = false;
		ToggleScalingObjects(false);
		ToggleRepeatingObject(false);
		ToggleRotatingObjects(false);
		
		//Load the Level Editor
		yield return Application.LoadLevelAdditiveAsync("LevelEditor");
		
		yield return new WaitForSeconds(1);
		
		TrackCreator.Current.observedPlayer = observedPlayer;
		
		StartCoroutine(coAnimateLoadingScreenOutToLevelEditor());
	}
	
	/// <summary>
	/// A 0.1 s fade-in, one more frame, then the same teardown as the race path, without any track
	/// load.
	/// </summary>
	IEnumerator coAnimateLoadingScreenOutToLevelEditor()
	{
		cachedBigFade.cachedRenderer.enabled = true;
		cachedBigFade.cachedTransform.localPosition = new Vector3(-4000f, 0f, -100f);
		
		float t = 0;
		float duration = 0.1f;
		while(t < duration)
		{
			t += Time.deltaTime;
			if( t >= duration)
			{
				t = duration;
			}
			
			float val = tk2dEasing.Ease(0f, 1f, t/duration);
			cachedBigFade.color = new Color(cachedBigFade.color.r, cachedBigFade.color.g, cachedBigFade.color.b, val);
			
			yield return 0;
		}
		
		yield return 0;
		
		Destroy(cachedMainMenuTransform.gameObject);
		Destroy(cachedTransform.gameObject);
		
		Resources.UnloadUnusedAssets();
	}
	
	void TrackOptionBackPressed()
	{
		ToggleTrackAssets(false);
		
		if(!GameManager.Current.multiplayer)
		{			
			ResetAllPlayer();
			StartCoroutine(coGoToNextOptions(cachedTracks, tracksOptionsWithYPos, cachedPlayOptions, playOptionsWithYPos, "players-title", 2, playOptions));
		}
		else
		{
			ResetAllPlayer();
			StartCoroutine(coGoToNextOptions(cachedTracks, tracksOptionsWithYPos, cachedPlayOptions, playOptionsWithYPos, "players-title", 2, playOptions));
		}
	}
	
	/// <summary>
	/// On: selects the scene object named "Nostro", shows the ship panel and every ship button,
	/// puts the highlight 25 units below the selection, starts its backing animation and redraws
	/// the stats. Off: stops the ship animation and hides the panel and the buttons.
	/// </summary>
	void ToggleShipAssets(bool on)
	{
		if(on)
		{
			currentButton = GameObject.Find("Nostro").GetComponent<tk2dButton>();
			
			foreach(tk2dGuiElement element in cachedShipAttributesAssets)
			{
				if(element.cachedRenderer)
				{
					element.cachedRenderer.enabled = on;
				}
			}
			
			foreach(tk2dButton button in cachedShipOptions)
			{
				button.GetComponent<ShipManager>().ToggleRenderers(on);
			}
			
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
			
			cachedOptionHighlight.cachedRenderer.enabled = on;
			
			currentButton.GetComponent<ShipManager>().cachedBacking.GetComponent<MenuAnimations>().ManualStart();
			
			UpdateAttributes();
		}
		else
		{
			cachedShipAnimation.animate = false;
			
			foreach(tk2dGuiElement element in cachedShipAttributesAssets)
			{
				if(element.cachedRenderer)
				{
					element.cachedRenderer.enabled = on;
				}
			}
			
			foreach(tk2dButton button in cachedShipOptions)
			{
				button.GetComponent<ShipManager>().ToggleRenderers(on);
			}
		}
	}
	
	/// <summary>
	/// On: selects the track button named "0Hlix", highlights it, starts its backing animation,
	/// fills the panel and, in the trial, shows the buy notice. Off: sets currentButton's backing
	/// to the low sprite and stops it, so currentButton must still be a track button at that point.
	/// Both ways, every track button and the U prompt follow the flag.
	/// </summary>
	void ToggleTrackAssets(bool on)
	{
		foreach(tk2dGuiElement element in cachedTrackAttributesAssets)
		{
			if(element.cachedRenderer)
			{
				element.cachedRenderer.enabled = on;
			}
		}
		
		if(on)
		{
			currentButton = GameObject.Find("0Hlix").GetComponent<tk2dButton>();
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
			
			cachedOptionHighlight.cachedRenderer.enabled = on;
			
			TrackManager tmpTrack = currentButton.GetComponent<TrackManager>();
			tmpTrack.cachedBacking.spriteId = tmpTrack.cachedBacking.GetSpriteIdByName("ship-backing-hi");
			tmpTrack.cachedBacking.GetComponent<MenuAnimations>().ManualStart();
			
			UpdateTrackAttributes();
			
			if(GameManager.Current.fullGame == 0)
			{
				TimeKeeper.Current.TurnOn("Buy Full Version\nTo Get all tracks.", 5f, false);
			}
		}
		else
		{
			TrackManager tmpTrack = currentButton.GetComponent<TrackManager>();
			tmpTrack.cachedBacking.spriteId = tmpTrack.cachedBacking.GetSpriteIdByName("ship-backing-lo");
			tmpTrack.cachedBacking.GetComponent<MenuAnimations>().ManualStop();
		}
		
		foreach(tk2dButton button in cachedTracks)
		{
			button.GetComponent<TrackManager>().ToggleRenderers(on);
		}
		
		uButton.cachedRenderer.enabled = uButtonText.cachedRenderer.enabled = on;
		
	}
	
	/// <summary>
	/// On: selects Race and moves the highlight under it. Both ways, every mode button's renderers
	/// follow the flag.
	/// </summary>
	void ToggleGameModeAssets(bool on)
	{
		if(on)
		{
			currentButton = cachedSelectGameModesTranform.FindChild("Race").GetComponent<tk2dButton>();
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
			
			cachedOptionHighlight.cachedRenderer.enabled = on;
		}
		
		foreach(tk2dButton button in cachedGameModeOptions)
		{
			button.GetComponent<GameModeManager>().ToggleRenderers(on);
		}
	}
	
	/// <summary>
	/// Clears the lobby. It drops the card references without destroying the cards, fills
	/// playersAvailable with every controller except none, un-readies each used player, and clears
	/// the used, pair and score lists. Last, it reloads the profiles from PlayerPrefs, which
	/// rebuilds allPlayers.
	/// </summary>
	void ResetAllPlayer()
	{
		allPlayersObjects.Clear();
		GameManager.Current.playersAvailable = Enum.GetValues(typeof(OuyaPlayer)).Cast<OuyaPlayer>().ToList();
		GameManager.Current.playersAvailable.Remove(OuyaPlayer.none);

		foreach(OuyaPlayer player in GameManager.Current.playersUsed)
		{
			PlayerReset(player);
		}
		
		GameManager.Current.playersUsed.Clear();
		GameManager.Current.playerAndManager.Clear();
		GameManager.Current.playerManagerAndScore.Clear();

		GetAllProfiles();
	}
	
	/// <summary>
	/// When the player's profile is ready, this clears the flag, drops the player's pair and moves
	/// the profile to the end of allPlayers. It is called while looping over playersUsed, so the
	/// indexes still follow the join order.
	/// </summary>
	void PlayerReset(OuyaPlayer player)
	{
		int playerIndex = GameManager.Current.playersUsed.IndexOf(player);
		PlayerManager tmpPlayerManager = GameManager.Current.allPlayers[playerIndex];
		if(tmpPlayerManager.isReady)
		{
			tmpPlayerManager.isReady = false;
			GameManager.Current.playerAndManager.Remove(new KeyValuePair<OuyaPlayer, PlayerManager>(player, tmpPlayerManager));
			GameManager.Current.allPlayers.RemoveAt(playerIndex);
			GameManager.Current.allPlayers.Add(tmpPlayerManager);
		}
	}
	
	/// <summary>
	/// The screen change used by most navigable menus. It slides the current buttons to y 900 and
	/// hides them, then slides the next ones from 900 to their recorded Y. It shows their
	/// renderers, except for track and game mode buttons, whose visibility the Toggle...Assets
	/// methods control. Finally it sets the title and selects the first item of nextButtonsList,
	/// which must not be empty, and sets the status it was given.
	/// </summary>
	IEnumerator coGoToNextOptions(tk2dGuiElement[] currentButtons, List<KeyValuePair<tk2dGuiElement, float>> currentButtonsYPos, tk2dGuiElement[] nextButtons, List<KeyValuePair<tk2dGuiElement, float>> nextButtonsYPos, string title, int gameStatus, List<tk2dGuiElement> nextButtonsList)
	{
		GameManager.Current.gameStatus = -1;
		
		previousButtons = currentButtons;
		previousButtonsWithYPos = currentButtonsYPos;
		previousListOfButtons = currentButtonsList;
		
		cachedOptionHighlight.cachedRenderer.enabled = false;
		
		// Statuses -1 and 1 both have no branch in Update, so input is blocked either way until
		// the end of the method.
		GameManager.Current.gameStatus = 1;

		foreach(tk2dGuiElement button in currentButtons)
		{
			foreach(var kvp in currentButtonsYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					button.cachedRenderer.enabled = true;
					
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(kvp.Value, 900, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);
						
						button.cachedRenderer.enabled = false;
						yield return 0;
					}
				}
			}
		}

		foreach(tk2dGuiElement button in nextButtons)
		{
			foreach(var kvp in nextButtonsYPos)
			{
				if(button.transform.name == kvp.Key.cachedTransform.name)
				{
					// Track and game mode buttons stay hidden here; ToggleTrackAssets and
					// ToggleGameModeAssets show them after the slide.
					if(button.GetComponent<TrackManager>() == null && button.GetComponent<GameModeManager>() == null)
					{
						button.cachedRenderer.enabled = true;
					}
					float t = 0;
					float dur = 0.01f;
					while(t < dur)
					{
						t += Time.deltaTime;
						if( t >= dur)
						{
							t = dur;
						}
						
						float val = tk2dEasing.Ease(900, kvp.Value, t/dur);
						button.cachedTransform.localPosition = new Vector3(button.cachedTransform.localPosition.x, val, button.cachedTransform.localPosition.z);

						yield return 0;
					}
				}
			}
		}
		
		cachedPressAnyButtonSprite.spriteId = cachedPressAnyButtonSprite.cachedSprite.GetSpriteIdByName(title);
		
		currentButtonsList = nextButtonsList;
		currentButton = currentButtonsList[0];

		// Toggle rows have no button component, so the options screen gets no highlight sprite and
		// shows the selection as yellow text instead.
		if(currentButton.cachedButton)
		{
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
			cachedOptionHighlight.cachedRenderer.enabled = true;
		}
		
		GameManager.Current.gameStatus = gameStatus;
	}

	/// <summary>
	/// Moves the selection one item down without wrapping. The screen is told apart by the first
	/// item's name: a list starting with "Nostro" is the ship list, one whose first name contains
	/// the first built-in track name is the track list, and anything else is a plain list.
	/// </summary>
	void NavigateMenuDown()
	{
		GameManager.Current.gameStatus = -1;
		PlaySound("OptionHighlighted");
		AnimateHighlight();
		int currentMenuItemIndex = currentButtonsList.IndexOf(currentButton);
		
		// Because this is a Contains check on a name, a plain list whose first button name
		// contains "Nostro" or the first track name would be treated as that screen.
		if(currentButtonsList[0].cachedTransform.name.Contains("Nostro"))
		{
			ShipManager tmpShip = currentButton.GetComponent<ShipManager>();
			
			currentMenuItemIndex = currentMenuItemIndex + 1;
			
			// The ship list is capped at index 3, that is four ships. Every ship flickers and the
			// stats are redrawn even when the selection stays at the last ship.
			if(currentMenuItemIndex <= 3)
			{
				tmpShip.cachedBacking.spriteId = tmpShip.cachedBacking.GetSpriteIdByName("ship-backing-lo");
				tmpShip.cachedBacking.GetComponent<MenuAnimations>().ManualStop();
				
				currentButton = shipsOptions[currentMenuItemIndex];
				
				tmpShip = currentButton.GetComponent<ShipManager>();
				tmpShip.cachedBacking.spriteId = tmpShip.cachedBacking.GetSpriteIdByName("ship-backing-hi");
				tmpShip.cachedBacking.GetComponent<MenuAnimations>().ManualStart();
			}
			
			foreach(tk2dButton button in currentButtonsList)
			{
				ShipManager tmpShipAnim = button.GetComponent<ShipManager>();
				AnimateItem(tmpShipAnim.cachedBacking, 0.1f, 1);
				AnimateItem(tmpShipAnim.cachedShip, 0.1f, 1);
				AnimateItem(tmpShipAnim.cachedIcon, 0.1f, 1);
				AnimateItem(tmpShipAnim.cachedName, 0.1f, 1);
			}
			
			UpdateAttributes();
			
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
		}
		else if(currentButtonsList[0].cachedTransform.name.Contains(allTracks[0].ToString()))
		{
			TrackManager tmpTrack = currentButton.GetComponent<TrackManager>();
			
			currentMenuItemIndex = currentMenuItemIndex + 1;
			
			// The cap totalTracks - 1 counts built-in and custom tracks. The track being left has
			// its renderers turned off and its backing lowered, and the new selection's backing is
			// raised.
			if(currentMenuItemIndex <= totalTracks - 1)
			{
				tmpTrack.ToggleRenderers(false);
				
				tmpTrack.cachedBacking.spriteId = tmpTrack.cachedBacking.GetSpriteIdByName("ship-backing-lo");
				tmpTrack.cachedBacking.GetComponent<MenuAnimations>().ManualStop();
				
				currentButton = tracksOptions[currentMenuItemIndex];
				
				tmpTrack = currentButton.GetComponent<TrackManager>();
				
				tmpTrack.cachedBacking.spriteId = tmpTrack.cachedBacking.GetSpriteIdByName("ship-backing-hi");
				tmpTrack.cachedBacking.GetComponent<MenuAnimations>().ManualStart();
				
				foreach(tk2dButton button in currentButtonsList)
				{
					// The whole column moves up by the 212.5 spacing each step, so the selected
					// track takes the place of the previous one; after two steps every button has
					// moved up 425.
					button.cachedTransform.localPosition += new Vector3(0, 212.5f, 0);
					TrackManager tmpTrackAnim = button.GetComponent<TrackManager>();
					AnimateItem(tmpTrackAnim.cachedBacking, 0.1f, 1);
					AnimateItem(tmpTrackAnim.cachedTrack, 0.1f, 1);
				}
			}
		
			UpdateTrackAttributes();
		
			
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
		}
		else
		{
			currentMenuItemIndex = currentMenuItemIndex + 1;
			
			if(currentMenuItemIndex <= currentButtonsList.Count - 1)
			{
				currentButton = currentButtonsList[currentMenuItemIndex];
				cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
				cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
			}
		}
		
		// Status returns to 2, the only status in which Update calls this.
		GameManager.Current.gameStatus = 2;
	}

	/// <summary>
	/// Mirror of NavigateMenuDown: it stops at index 0, and in the track list the column moves down
	/// by 212.5 while the newly selected track's renderers are turned back on.
	/// </summary>
	void NavigateMenuUp()
	{
		GameManager.Current.gameStatus = -1;
		PlaySound("OptionHighlighted");
		AnimateHighlight();
		
		int currentMenuItemIndex = currentButtonsList.IndexOf(currentButton);
		
		if(currentButtonsList[0].cachedTransform.name.Contains("Nostro"))
		{
			ShipManager tmpShip = currentButton.GetComponent<ShipManager>();
			
			currentMenuItemIndex = currentMenuItemIndex - 1;
			
			if(currentMenuItemIndex >= 0)
			{
				tmpShip.cachedBacking.spriteId = tmpShip.cachedBacking.GetSpriteIdByName("ship-backing-lo");
				tmpShip.cachedBacking.GetComponent<MenuAnimations>().ManualStop();
				
				currentButton = shipsOptions[currentMenuItemIndex];
				
				tmpShip = currentButton.GetComponent<ShipManager>();
				tmpShip.cachedBacking.spriteId = tmpShip.cachedBacking.GetSpriteIdByName("ship-backing-hi");
				tmpShip.cachedBacking.GetComponent<MenuAnimations>().ManualStart();
			}
			
			foreach(tk2dButton button in currentButtonsList)
			{
				ShipManager tmpShipAnim = button.GetComponent<ShipManager>();
				AnimateItem(tmpShipAnim.cachedBacking, 0.1f, 1);
				AnimateItem(tmpShipAnim.cachedShip, 0.1f, 1);
				AnimateItem(tmpShipAnim.cachedIcon, 0.1f, 1);
				AnimateItem(tmpShipAnim.cachedName, 0.1f, 1);
			}
			
			UpdateAttributes();
			
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
		}
		else if(currentButtonsList[0].cachedTransform.name.Contains(allTracks[0].ToString()))
		{
			TrackManager tmpTrack = currentButton.GetComponent<TrackManager>();
			
			currentMenuItemIndex = currentMenuItemIndex - 1;
			
			if(currentMenuItemIndex >= 0)
			{
				tmpTrack.cachedBacking.spriteId = tmpTrack.cachedBacking.GetSpriteIdByName("ship-backing-lo");
				tmpTrack.cachedBacking.GetComponent<MenuAnimations>().ManualStop();
					
				currentButton = tracksOptions[currentMenuItemIndex];
				
				tmpTrack = currentButton.GetComponent<TrackManager>();
				// Track renderers that were turned off while scrolling down are shown again here
				// as the selection returns to them.
				tmpTrack.ToggleRenderers(true);
				
				tmpTrack.cachedBacking.spriteId = tmpTrack.cachedBacking.GetSpriteIdByName("ship-backing-hi");
				tmpTrack.cachedBacking.GetComponent<MenuAnimations>().ManualStart();
				
				foreach(tk2dButton button in currentButtonsList)
				{
					button.cachedTransform.localPosition -= new Vector3(0, 212.5f, 0);
					TrackManager tmpTrackAnim = button.GetComponent<TrackManager>();
					AnimateItem(tmpTrackAnim.cachedBacking, 0.1f, 1);
					AnimateItem(tmpTrackAnim.cachedTrack, 0.1f, 1);
				}
			}
			
			UpdateTrackAttributes();
		
			
			cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
			cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
		}
		else
		{
			currentMenuItemIndex = currentMenuItemIndex - 1;
			
			if(currentMenuItemIndex >= 0)
			{
				currentButton = currentButtonsList[currentMenuItemIndex];
				cachedOptionHighlight.cachedTransform.parent = currentButton.cachedTransform;
				cachedOptionHighlight.cachedTransform.localPosition = new Vector3(cachedOptionHighlight.cachedTransform.localPosition.x, -25f, cachedOptionHighlight.cachedTransform.localPosition.z);
			}
		}
		
		GameManager.Current.gameStatus = 2;
	}

	//Cached scene objects, looked up on first use
	public tk2dSprite cachedLoadingScreenTrack
	{
		get
		{
			if(m_LoadingScreenTrack == null)
			{
				// These paths are relative to the MainMenu object. A missing child makes FindChild
				// return null, and the GetComponent call on it then throws.
				m_LoadingScreenTrack = cachedMainMenuTransform.FindChild("LoadingScreen/Track").GetComponent<tk2dSprite>();
			}
			return m_LoadingScreenTrack;
		}
	}

	public tk2dTextMesh cachedHintsAndTipsText
	{
		get
		{
			if(m_HintsAndTipsText == null)
			{
				m_HintsAndTipsText = cachedMainMenuTransform.FindChild("LoadingScreen/HintsAndTipsTitle/HintsAndTips").GetComponent<tk2dTextMesh>();
			}
			return m_HintsAndTipsText;
		}
	}

	public string[] cachedHintsAndTips
	{
		get
		{
			if(m_HintsAndTips == null)
			{
				// Built once; coLoadingGame picks one of these hints at random.
				m_HintsAndTips = new string[]
				{
					"Did you know.. You can turn off certain assets on the track from the Menu.",
					"Try to time your start to get a BOOST!!",
					"You should really try creating your own track!",
					"Press the shoot button when you have the ammo to shoot your opponents!"
				};
			}
			return m_HintsAndTips;
		}
	}

	public tk2dSprite cachedPlayerSelectionNumber
	{
		get
		{
			if(m_PlayerShipSelectionNumber == null)
			{
				m_PlayerShipSelectionNumber = cachedSelectShipsTranform.FindChild("Player1").GetComponent<tk2dSprite>();
			}
			return m_PlayerShipSelectionNumber;
		}
	}

	/// <summary>
	/// A single fade shared by every overlay: each screen turns its renderer on and its close path
	/// turns it off, and the load coroutines also move it to x -4000 and fade it in.
	/// </summary>
	public FourVertexGradient cachedBigFade
	{
		get
		{
			if(m_BigFade == null)
			{
				m_BigFade = cachedMainMenuTransform.FindChild("MainMenuBacking/BigFade").GetComponent<FourVertexGradient>();
			}
			return m_BigFade;
		}
	}

	public tk2dSprite cachedBlueBackgroundLines
	{
		get
		{
			if(m_BlueBackgroundLines == null)
			{
				m_BlueBackgroundLines = cachedTransform.FindChild("BlueBackgroundLines").GetComponent<tk2dSprite>();
			}
			return m_BlueBackgroundLines;
		}
	}

	public tk2dSprite cachedPressAnyButtonSprite
	{
		get
		{
			if(m_PressAnyButtonSprite == null)
			{
				// This sprite is the press-any-button prompt, the loading label and every screen
				// title; the coroutines swap its sprite by name and move it.
				m_PressAnyButtonSprite = cachedTransform.FindChild("BlueBackgroundLines/GameLogo/PressAnyButton").GetComponent<tk2dSprite>();
			}
			return m_PressAnyButtonSprite;
		}
	}

	public tk2dSprite cachedLogo
	{
		get
		{
			if(m_Logo == null)
			{
				m_Logo = cachedTransform.FindChild("BlueBackgroundLines/GameLogo").GetComponent<tk2dSprite>();
			}
			return m_Logo;
		}
	}

	public tk2dSprite cachedRings
	{
		get
		{
			if(m_Rings == null)
			{
				m_Rings = cachedTransform.FindChild("Rings").GetComponent<tk2dSprite>();
			}
			return m_Rings;
		}
	}

	/// <summary>
	/// Every GUI element under Ship/ShipBody, used by the intro colour swap and fade-out.
	/// </summary>
	public tk2dGuiElement[] cachedShipParts
	{
		get
		{
			if(m_Ship == null)
			{
				m_Ship = cachedTransform.FindChild("Ship/ShipBody").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_Ship;
		}
	}

	public tk2dSprite cachedLoadingController
	{
		get
		{
			if(m_LoadingController == null)
			{
				m_LoadingController = cachedMainMenuTransform.FindChild("MainMenuBacking/LoadingController").GetComponent<tk2dSprite>();
			}
			return m_LoadingController;
		}
	}

	public tk2dSprite[] cachedSpinningDiscs
	{
		get
		{
			if(m_SpinningDiscs == null)
			{
				m_SpinningDiscs = new tk2dSprite[]
				{
					cachedTransform.FindChild("BlueBackgroundLines/SpinningDisc1").GetComponent<tk2dSprite>(),
					cachedTransform.FindChild("BlueBackgroundLines/SpinningDisc2").GetComponent<tk2dSprite>(),
					cachedTransform.FindChild("BlueBackgroundLines/SpinningDisc3").GetComponent<tk2dSprite>()
				};
			}
			return m_SpinningDiscs;
		}
	}

	/// <summary>
	/// Found by name with GameObject.Find, which returns only active objects. Most of the other
	/// lookups start from this transform.
	/// </summary>
	public Transform cachedMainMenuTransform
	{
		get
		{
			if(m_MainMenuTransform == null)
			{
				m_MainMenuTransform = GameObject.Find("MainMenu").transform;
			}
			return m_MainMenuTransform;
		}
	}

	public tk2dSprite cachedMainMenuBackground
	{
		get
		{
			if(m_MainMenuBackground == null)
			{
				m_MainMenuBackground = cachedMainMenuTransform.FindChild("MainMenuBacking").GetComponent<tk2dSprite>();
			}
			return m_MainMenuBackground;
		}
	}

	public tk2dSprite[] cachedMultiplayerBackgroundAssets
	{
		get
		{
			if(m_MultiplayerBackground == null)
			{
				m_MultiplayerBackground = new tk2dSprite[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("MultiplayScreen/MultiplayerBackground").GetComponent<tk2dSprite>(),
					cachedOptionsBottom.cachedTransform.FindChild("MultiplayScreen/SidePanelLeft").GetComponent<tk2dSprite>(),
					cachedOptionsBottom.cachedTransform.FindChild("MultiplayScreen/SidePanelRight").GetComponent<tk2dSprite>()
				};
			}
			return m_MultiplayerBackground;
		}
	}

	public tk2dSprite cachedOptionsTop
	{
		get
		{
			if(m_OptionsTop == null)
			{
				m_OptionsTop = cachedMainMenuTransform.FindChild("MainMenuBacking/MenuOptions/Options_Top").GetComponent<tk2dSprite>();
			}
			return m_OptionsTop;
		}
	}

	public tk2dSprite cachedOptionsBottom
	{
		get
		{
			if(m_OptionsBottom == null)
			{
				m_OptionsBottom = cachedMainMenuTransform.FindChild("MainMenuBacking/MenuOptions/Options_Bottom").GetComponent<tk2dSprite>();
			}
			return m_OptionsBottom;
		}
	}

	public tk2dSprite[] cachedVerticalRectangleSets
	{
		get
		{
			if(m_VerticalRectangleSet == null)
			{
				m_VerticalRectangleSet = new tk2dSprite[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("Vertical-Rectangle-SetRight").GetComponent<tk2dSprite>(),
					cachedOptionsBottom.cachedTransform.FindChild("Vertical-Rectangle-SetLeft").GetComponent<tk2dSprite>()
				};
			}
			return m_VerticalRectangleSet;
		}
	}

	public tk2dSprite cachedOptionHighlight
	{
		get
		{
			if(m_OptionHighlight == null)
			{
				// Found under the Play button but reparented to whichever button is selected,
				// always at local y -25. Keeping the reference means it can still be reached after
				// the path no longer points to it.
				m_OptionHighlight = cachedOptionsBottom.cachedTransform.FindChild("Buttons/Play/Highlight").GetComponent<tk2dSprite>();
			}
			return m_OptionHighlight;
		}
	}

	/// <summary>
	/// Exactly three panels; the paging and clearing methods index 0 to 2 directly.
	/// </summary>
	public HighScoreUI[] cachedHighScoreTextAssets
	{
		get
		{
			if(m_HighScoreTextAssets == null)
			{
				m_HighScoreTextAssets = new HighScoreUI[]
				{
					cachedHighscoresAssets[0].cachedTransform.FindChild("HighscoresObject1").GetComponent<HighScoreUI>(),
					cachedHighscoresAssets[0].cachedTransform.FindChild("HighscoresObject2").GetComponent<HighScoreUI>(),
					cachedHighscoresAssets[0].cachedTransform.FindChild("HighscoresObject3").GetComponent<HighScoreUI>()
				};
			}
			return m_HighScoreTextAssets;
		}
	}

	public tk2dGuiElement[] cachedHighscoresAssets
	{
		get
		{
			if(m_HighScoresAssets == null)
			{
				m_HighScoresAssets = new tk2dGuiElement[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("Highscores/HighscoresBacking").GetComponent<tk2dGuiElement>()
				};
			}
			return m_HighScoresAssets;
		}
	}

	public tk2dGuiElement[] cachedCreditsOptions
	{
		get
		{
			if(m_Credits == null)
			{
				m_Credits = cachedOptionsBottom.cachedTransform.FindChild("CreditsTODO").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_Credits;
		}
	}

	public tk2dGuiElement[] cachedTutorialsOptions
	{
		get
		{
			if(m_Tutorials == null)
			{
				m_Tutorials = cachedOptionsBottom.cachedTransform.FindChild("Tutorial").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_Tutorials;
		}
	}

	/// <summary>
	/// This order is the main menu's navigation order, and index 0, Play, is the first item
	/// selected.
	/// </summary>
	public tk2dButton[] cachedMenuButtons
	{
		get
		{
			if(m_MenuButtons == null)
			{
				m_MenuButtons = new tk2dButton[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/Play").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/Highscores").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/Credits").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/Options").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/Tutorial").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/LevelEditor").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("Buttons/BuyGame").GetComponent<tk2dButton>()
				};
			}
			return m_MenuButtons;
		}
	}

	/// <summary>
	/// Array order here only affects the slide; navigation on this screen uses the playOptions
	/// list.
	/// </summary>
	public tk2dButton[] cachedPlayOptions
	{
		get
		{
			if(m_PlayOptions == null)
			{
				m_PlayOptions = new tk2dButton[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("PlayOptions/Multiplayer").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("PlayOptions/SinglePlayer").GetComponent<tk2dButton>()
				};
			}
			return m_PlayOptions;
		}
	}

	public Transform cachedSelectShipsTranform
	{
		get
		{
			if(m_SelectShipsTransform == null)
			{
				m_SelectShipsTransform = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions").transform;
			}
			return m_SelectShipsTransform;
		}
	}

	public Transform cachedSelectTracksTranform
	{
		get
		{
			if(m_SelectTracksTransform == null)
			{
				m_SelectTracksTransform = cachedOptionsBottom.cachedTransform.FindChild("SelectTracksOptions").transform;
			}
			return m_SelectTracksTransform;
		}
	}

	public Transform cachedSelectGameModesTranform
	{
		get
		{
			if(m_GameModesTransform == null)
			{
				m_GameModesTransform = cachedOptionsBottom.cachedTransform.FindChild("SelectGameModes").transform;
			}
			return m_GameModesTransform;
		}
	}

	public tk2dButton[] cachedDifficultiesOptions
	{
		get
		{
			if(m_DifficultiesOptions == null)
			{
				m_DifficultiesOptions = new tk2dButton[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("DifficultyLevels/Hard").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("DifficultyLevels/Medium").GetComponent<tk2dButton>(),
					cachedOptionsBottom.cachedTransform.FindChild("DifficultyLevels/Easy").GetComponent<tk2dButton>()
				};
			}
			return m_DifficultiesOptions;
		}
	}

	/// <summary>
	/// Collected once at first read, so buttons added under this transform later are not included.
	/// </summary>
	public tk2dButton[] cachedShipOptions
	{
		get
		{
			if(m_ShipOptions == null)
			{
				m_ShipOptions = cachedSelectShipsTranform.GetComponentsInChildren<tk2dButton>();
			}
			return m_ShipOptions;
		}
	}

	public tk2dGuiElement[] cachedOptionsAssets
	{
		get
		{
			if(m_OptionsAssets == null)
			{
				m_OptionsAssets = cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_OptionsAssets;
		}
	}

	public tk2dGuiElement[] cachedBuyGameAssets
	{
		get
		{
			if(m_BuyGameAssets == null)
			{
				m_BuyGameAssets = cachedOptionsBottom.cachedTransform.FindChild("BuyGameScreen").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_BuyGameAssets;
		}
	}

	public tk2dGuiElement[] cachedToggleOptions
	{
		get
		{
			if(m_ToggleOptions == null)
			{
				m_ToggleOptions = new tk2dGuiElement[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen/ToggleOptions/OptionsBoosts").GetComponent<tk2dGuiElement>(),
					cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen/ToggleOptions/OptionsShield").GetComponent<tk2dGuiElement>(),
					cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen/ToggleOptions/OptionsEMPS").GetComponent<tk2dGuiElement>(),
					cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen/ToggleOptions/OptionsMines").GetComponent<tk2dGuiElement>(),
					cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen/ToggleOptions/OptionsBumps").GetComponent<tk2dGuiElement>(),
					cachedOptionsBottom.cachedTransform.FindChild("OptionsScreen/ToggleOptions/OptionsSlws").GetComponent<tk2dGuiElement>()
				};
			}
			return m_ToggleOptions;
		}
	}

	/// <summary>
	/// Collected at first read, in coAnimateMainMenuOptions, which runs after the loading sequence
	/// has built every built-in and custom track button.
	/// </summary>
	public tk2dButton[] cachedTracks
	{
		get
		{
			if(m_Tracks == null)
			{
				m_Tracks = cachedSelectTracksTranform.GetComponentsInChildren<tk2dButton>();
			}
			return m_Tracks;
		}
	}

	/// <summary>
	/// Holds only the Race button; coAnimateToLoading sets the field to null so the button is
	/// looked up again.
	/// </summary>
	public tk2dButton[] cachedGameModeOptions
	{
		get
		{
			if(m_GameModeOptions == null)
			{
				m_GameModeOptions = new tk2dButton[]
				{
					cachedSelectGameModesTranform.FindChild("Race").GetComponent<tk2dButton>()
				};
			}
			return m_GameModeOptions;
		}
	}

	public tk2dTextMesh cachedTrackTitle
	{
		get
		{
			if(m_TrackTitle == null)
			{
				m_TrackTitle = cachedOptionsBottom.cachedTransform.FindChild("SelectTracksOptions/TrackAttributes/TrackAttributesBacking/TrackName").GetComponent<tk2dTextMesh>();
			}
			return m_TrackTitle;
		}
	}

	public tk2dSprite cachedTrackIcon
	{
		get
		{
			if(m_TrackIcon == null)
			{
				m_TrackIcon = cachedOptionsBottom.cachedTransform.FindChild("SelectTracksOptions/TrackAttributes/TrackAttributesBacking/TrackIconBacking/TrackIcon").GetComponent<tk2dSprite>();
			}
			return m_TrackIcon;
		}
	}

	public tk2dSprite cachedTrackImage
	{
		get
		{
			if(m_TrackImage == null)
			{
				m_TrackImage = cachedOptionsBottom.cachedTransform.FindChild("SelectTracksOptions/TrackAttributes/TrackAttributesBacking/TrackName/TrackBacking/Track").GetComponent<tk2dSprite>();
			}
			return m_TrackImage;
		}
	}

	public tk2dTextMesh cachedTrackLapRecord
	{
		get
		{
			if(m_TrackLapRecord == null)
			{
				m_TrackLapRecord = cachedOptionsBottom.cachedTransform.FindChild("SelectTracksOptions/TrackAttributes/TrackAttributesBacking/TrackName/TrackBacking/Track/TrackRecord").GetComponent<tk2dTextMesh>();
			}
			return m_TrackLapRecord;
		}
	}

	public tk2dTextMesh cachedShipTitle
	{
		get
		{
			if(m_ShipTitle == null)
			{
				m_ShipTitle = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/ShipName").GetComponent<tk2dTextMesh>();
			}
			return m_ShipTitle;
		}
	}

	public tk2dSprite cachedShipIcon
	{
		get
		{
			if(m_ShipIcon == null)
			{
				m_ShipIcon = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/ShipIconBacking/ShipIcon").GetComponent<tk2dSprite>();
			}
			return m_ShipIcon;
		}
	}

	public tk2dSprite cachedShipImage
	{
		get
		{
			if(m_ShipImage == null)
			{
				m_ShipImage = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/ShipName/Ship").GetComponent<tk2dSprite>();
			}
			return m_ShipImage;
		}
	}

	public ShipAnimation cachedShipAnimation
	{
		get
		{
			if(m_ShipAnimation == null)
			{
				m_ShipAnimation = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/ShipName/ShipAnim").GetComponent<ShipAnimation>();
			}
			return m_ShipAnimation;
		}
	}

	public tk2dGuiElement[] cachedShipAttributesAssets
	{
		get
		{
			if(m_ShipAttributesAssets == null)
			{
				m_ShipAttributesAssets = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_ShipAttributesAssets;
		}
	}

	public tk2dGuiElement[] cachedTrackAttributesAssets
	{
		get
		{
			if(m_TrackAttributesAssets == null)
			{
				m_TrackAttributesAssets = cachedOptionsBottom.cachedTransform.FindChild("SelectTracksOptions/TrackAttributes/TrackAttributesBacking").GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_TrackAttributesAssets;
		}
	}

	/// <summary>
	/// Fifteen bar sprites named 1 to 15 under HandlingBacking; index i holds bar i + 1.
	/// Acceleration and speed below use the same layout.
	/// </summary>
	public tk2dSprite[] cachedHandlingAssets
	{
		get
		{
			if(m_HandlingAssets == null)
			{
				m_HandlingAssets = new tk2dSprite[15];
				for(int i = 0; i < m_HandlingAssets.Length; i++)
				{
					m_HandlingAssets[i] = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/HandlingHeader/HandlingBacking/" + (i + 1)).GetComponent<tk2dSprite>();
				}
			}
			return m_HandlingAssets;
		}
	}

	public tk2dSprite[] cachedAccelerationAssets
	{
		get
		{
			if(m_AccelerationAssets == null)
			{
				m_AccelerationAssets = new tk2dSprite[15];
				for(int i = 0; i < m_AccelerationAssets.Length; i++)
				{
					m_AccelerationAssets[i] = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/AccelerationHeader/AccelerationBacking/" + (i + 1)).GetComponent<tk2dSprite>();
				}
			}
			return m_AccelerationAssets;
		}
	}

	public tk2dSprite[] cachedSpeedAssets
	{
		get
		{
			if(m_SpeedAssets == null)
			{
				m_SpeedAssets = new tk2dSprite[15];
				for(int i = 0; i < m_SpeedAssets.Length; i++)
				{
					m_SpeedAssets[i] = cachedOptionsBottom.cachedTransform.FindChild("SelectShipsOptions/ShipAttributes/ShipAttributesBacking/SpeedHeader/SpeedBacking/" + (i + 1)).GetComponent<tk2dSprite>();
				}
			}
			return m_SpeedAssets;
		}
	}

	public tk2dTextMesh[] cachedMultiplayerInstructionText
	{
		get
		{
			if(m_MultiplayerInstructionText == null)
			{
				m_MultiplayerInstructionText = new tk2dTextMesh[]
				{
					cachedOptionsBottom.cachedTransform.FindChild("MultiplayScreen/MultiplayerInstruction").GetComponent<tk2dTextMesh>(),
					cachedOptionsBottom.cachedTransform.FindChild("MultiplayScreen/MultiplayerInstruction2").GetComponent<tk2dTextMesh>()
				};
			}
			return m_MultiplayerInstructionText;
		}
	}

}
