using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

/// <summary>
/// Holds the state of the whole session: what is being played, by whom, with which options, and
/// what the leaderboard server said. It is made in the first scene, survives every scene load,
/// and starts the receipt check and, for the free game, the trial countdown.
/// </summary>
public class GameManager : MonoBehaviour, OuyaSDK.IFetchGamerInfoListener
{
	#region Variables
	static GameManager s_Inst = null;

	public static GameManager Current
	{
		get
		{
			if(s_Inst == null)
			{
				Debug.Log("Error! No Existing Game Manager!");
			}
			return s_Inst;
		}
	}

	//Game state: MainMenu.cs and GameStatus.cs give the values
	public int gameStatus = 0;
	//1 once the full game is bought, set by the receipt check and the purchase
	public int fullGame = 0;
	public bool multiplayer;
	public bool pause;
	public bool inEditor;
	public bool generateTrackCollectibles = true;

	//Track pick-ups switched on in the options (PlayerPrefs, read by CheckOptionsState)
	public bool boosts = true;
	public bool shields = true;
	public bool emps = true;
	public bool mines = true;
	public bool bumps = true;
	public bool slows = true;

	public GameModes gameModeToPlay = GameModes.Race;
	//The leaderboard's one-based track id of levelToLoad; 0 for a custom track
	public int levelIndex;
	//The one-based id of the chosen ship
	public int shipID;
	public int numberOfLaps = 3;
	public int maxPlayers = 4;
	public int numberOfPlayersAvailable;
	public int numberOfPlayersPlaying;
	public int playersRegistered;
	//Best time on the track in seconds, 0 when there is none; goes with the global best ghost
	public float previousGlobalBest;
	public string trackImageString = string.Empty;
	//The last answer of the leaderboard server, "ERROR" when it could not be had
	public string textFromServer = string.Empty;
	public GameObject startPiece;
	public tk2dTextMesh gamerIDTextMesh;

	//Ship stats, three per ship (handling, acceleration, speed), from the ship data file
	public List<string> info = new List<string>();
	//Built-in track names; index i is leaderboard track i + 1 and data group i of defaultTracksArray
	public List<string> defaultTracks = new List<string>();
	//Four text assets per built-in track: layout, waypoints, on-track assets, collectibles
	public TextAsset[] defaultTracksArray = new TextAsset[0];
	//Per built-in track, the top leaderboard entry
	public List<KeyValuePair<string, JsonData>> defaultTrackAndScore = new List<KeyValuePair<string, JsonData>>();
	public List<string> customTrackNames = new List<string>();

	//Players
	public List<PlayerManager> allPlayers = new List<PlayerManager>();
	public List<string> profileNames = new List<string>();
	public List<OuyaPlayer> playersAvailable = new List<OuyaPlayer>();
	public List<OuyaPlayer> playersUsed = new List<OuyaPlayer>();
	public List<KeyValuePair<OuyaPlayer, PlayerManager>> playerAndManager = new List<KeyValuePair<OuyaPlayer, PlayerManager>>();
	public List<KeyValuePair<PlayerManager, int>> playerManagerAndScore = new List<KeyValuePair<PlayerManager, int>>();
	//One team per team slot of the join screen; a single player plays for team 0
	public List<TeamManager> listOfTeams = new List<TeamManager>()
	{
		new TeamManager() { teamName = "Team 1" },
		new TeamManager() { teamName = "Team 2" },
		new TeamManager() { teamName = "Team 3" },
		new TeamManager() { teamName = "Team 4" }
	};

	//Race
	public List<ShipController> shipController = new List<ShipController>();
	public List<KeyValuePair<PlayerManager, float>> lapTimes = new List<KeyValuePair<PlayerManager, float>>();
	//Lap times of this race by player name, in seconds
	public List<KeyValuePair<string, float>> bestLapTimeForTrack = new List<KeyValuePair<string, float>>();
	//The lines of the pause menu, oldest first
	public List<string> gameStats = new List<string>();
	public List<Vector3> globalBestGhostPosList = new List<Vector3>();
	public List<Vector3> globalBestGhostRotList = new List<Vector3>();

	//Player colours in ShipColors order, as MainMenu.GetColourString names them
	public List<Color> availableColours = new List<Color>()
	{
		new Color(1f, 0f, 0f),
		new Color(1f, 165f/255f, 0f),
		new Color(1f, 1f, 0f),
		new Color(0f, 0f, 1f),
		new Color(0f, 128f/255f, 0f),
		new Color(64f/255f, 224f/255f, 208f/255f),
		new Color(128f/255f, 0f, 128f/255f),
		new Color(1f, 192f/255f, 203f/255f)
	};
	//A built track is tinted with one of these, picked at random
	public Color[] choiceOfTrackColours = new Color[] { Color.white };

	//Every kind of track asset, collectible and weapon, in declaration order
	public List<OnTrackAssets> onTrackAssetList = new List<OnTrackAssets>((OnTrackAssets[])System.Enum.GetValues(typeof(OnTrackAssets)));
	public List<TrackCollectibles> trackCollectiblesList = new List<TrackCollectibles>((TrackCollectibles[])System.Enum.GetValues(typeof(TrackCollectibles)));
	public List<Weapons> allWeapons = new List<Weapons>((Weapons[])System.Enum.GetValues(typeof(Weapons)));

	//The pause menu has ten lines for messages
	const int maxGameStats = 10;
	//Seconds GetUserName waits for the gamer info
	const float userNameTimeOut = 5f;

	string m_LevelToLoad = string.Empty;
	ShipManager m_ShipType;
	TestAPICalls m_APICalls;
	bool m_GettingUserName;
	string m_FetchedUserName;
	//The track the ghost lists belong to
	string m_GhostTrack;
	int m_ScoresRequest;
	#endregion Variables

	/// <summary>
	/// The track to race, by name. Setting it also sets levelIndex.
	/// </summary>
	public string levelToLoad
	{
		get
		{
			return m_LevelToLoad;
		}
		set
		{
			m_LevelToLoad = value;
			levelIndex = defaultTracks.IndexOf(value) + 1;
		}
	}

	/// <summary>
	/// The chosen ship's card. Setting it also sets shipID.
	/// </summary>
	public ShipManager shipType
	{
		get
		{
			return m_ShipType;
		}
		set
		{
			m_ShipType = value;
			if((object)value != null)
			{
				shipID = value.shipID;
			}
		}
	}

	/// <summary>
	/// The leaderboard client on this object, added on first use when the object has none.
	/// </summary>
	public TestAPICalls APICalls
	{
		get
		{
			if(m_APICalls == null)
			{
				m_APICalls = GetComponent<TestAPICalls>();
				if(m_APICalls == null)
				{
					m_APICalls = gameObject.AddComponent<TestAPICalls>();
				}
			}
			return m_APICalls;
		}
	}

	#region Awake, Start and Destroy
	void Awake ()
	{
		// A scene loaded again brings its own copy; the first one, which holds the session, stays
		// while its object lives.
		if(s_Inst != null && s_Inst != this && s_Inst.gameObject != null)
		{
			Destroy(gameObject);
			return;
		}
		s_Inst = this;
		DontDestroyOnLoad(gameObject);
		OuyaSDK.registerFetchGamerInfoListener(this);

		CheckOptionsState();
		UpdateCustomTracks();
	}

	void Start ()
	{
		if(s_Inst == this)
		{
			StartCoroutine(coStartUp());
		}
	}

	void OnDestroy ()
	{
		if(s_Inst == this)
		{
			OuyaSDK.unregisterFetchGamerInfoListener(this);
			s_Inst = null;
		}
	}

	/// <summary>
	/// Asks for the receipt first, since fullGame decides the rest. A copy that is not the full
	/// game then runs the trial countdown. A trial that ended in an earlier session is over at
	/// once: its seconds are stored as the whole budget, as the countdown stops saving them once it
	/// ends.
	/// </summary>
	IEnumerator coStartUp ()
	{
		if(IAP.Current)
		{
			yield return StartCoroutine(IAP.Current.coGettingRecieptInitial());
		}

		TimeKeeper keeper = TimeKeeper.Current;
		if(keeper)
		{
			if(PlayerPrefs.GetInt("TrialPeriod", 0) == 1)
			{
				keeper.trialOver = true;
			}
			if(fullGame == 0)
			{
				if(keeper.trialOver && PlayerPrefs.GetFloat("SecondsPlayed", 0f) < keeper.totalSeconds)
				{
					PlayerPrefs.SetFloat("SecondsPlayed", keeper.totalSeconds);
					PlayerPrefs.Save();
				}
				keeper.enabled = true;
			}
		}
	}
	#endregion Awake, Start and Destroy

	#region Options and Tracks
	/// <summary>
	/// Reads the pick-up options. Each is stored under its toggle's name; a missing key means on.
	/// </summary>
	public void CheckOptionsState ()
	{
		boosts = PlayerPrefs.GetInt("OptionsBoosts", 1) == 1;
		shields = PlayerPrefs.GetInt("OptionsShield", 1) == 1;
		emps = PlayerPrefs.GetInt("OptionsEMPS", 1) == 1;
		mines = PlayerPrefs.GetInt("OptionsMines", 1) == 1;
		bumps = PlayerPrefs.GetInt("OptionsBumps", 1) == 1;
		slows = PlayerPrefs.GetInt("OptionsSlws", 1) == 1;
	}

	/// <summary>
	/// Reloads the custom track names the editor saves as "name*name*...", skipping empty pieces
	/// and repeats.
	/// </summary>
	public void UpdateCustomTracks ()
	{
		customTrackNames.Clear();
		string[] names = PlayerPrefs.GetString("CustomTracks", string.Empty).Split('*');
		foreach(string trackName in names)
		{
			if(trackName.Length > 0 && !customTrackNames.Contains(trackName))
			{
				customTrackNames.Add(trackName);
			}
		}
	}

	/// <summary>
	/// After a purchase or the end of the trial: the full game stops the trial countdown (else
	/// it would end the trial of a bought game), the track lists are read again for the new
	/// fullGame value, from the menu's free or full list as MainMenu.LoadTracks reads them, and
	/// their records fetched. Before the menu has loaded its tracks there is nothing to redo, as
	/// it loads them for the current value.
	/// </summary>
	public void ReloadGame ()
	{
		if(fullGame == 1 && TimeKeeper.Current)
		{
			TimeKeeper.Current.enabled = false;
		}
		UpdateCustomTracks();

		if(defaultTracks.Count == 0)
		{
			return;
		}
		MainMenu menu = FindObjectOfType(typeof(MainMenu)) as MainMenu;
		if(menu == null)
		{
			return;
		}
		TextAsset trackList = (fullGame == 1) ? menu.octaneTracksFullGame : menu.octaneTracks;
		if(trackList == null)
		{
			return;
		}

		List<string> tracks = new List<string>();
		foreach(string line in trackList.text.Split('\n'))
		{
			tracks.AddRange(line.Split(','));
		}
		bool sameTracks = (tracks.Count == defaultTracks.Count);
		for(int i = 0; sameTracks && i < tracks.Count; i++)
		{
			sameTracks = (tracks[i] == defaultTracks[i]);
		}
		if(sameTracks)
		{
			return;
		}

		defaultTracks.Clear();
		defaultTracks.AddRange(tracks);
		defaultTrackAndScore.Clear();
		levelIndex = defaultTracks.IndexOf(levelToLoad) + 1;
		StartCoroutine(GetAllTrackScores());
	}
	#endregion Options and Tracks

	#region Stats
	/// <summary>
	/// Adds a line to the pause menu's list, dropping the oldest beyond the ten it shows.
	/// </summary>
	public void AddMessageToStats (string message)
	{
		gameStats.Add(message);
		while(gameStats.Count > maxGameStats)
		{
			gameStats.RemoveAt(0);
		}
	}

	/// <summary>
	/// The best lap of this race in seconds, 0 when nobody completed a lap.
	/// </summary>
	public float GetCurrentTrackBest ()
	{
		if(bestLapTimeForTrack.Count == 0)
		{
			return 0f;
		}
		bestLapTimeForTrack.Sort(new BestLapTimes());
		return bestLapTimeForTrack[0].Value;
	}

	public string GetCurrentTrackBestName ()
	{
		if(bestLapTimeForTrack.Count == 0)
		{
			return string.Empty;
		}
		bestLapTimeForTrack.Sort(new BestLapTimes());
		return bestLapTimeForTrack[0].Key;
	}

	/// <summary>
	/// The leaderboard record of the track being raced, in milliseconds, 0 when there is none.
	/// </summary>
	public float GetCurrentTrackGlobalRecord ()
	{
		return GetTrackRecords(levelToLoad);
	}

	public string GetCurrentTrackGlobalRecordHolder ()
	{
		return GetTrackRecordPlayerName(levelToLoad);
	}
	#endregion Stats

	#region Leaderboard
	/// <summary>
	/// Fetches the top leaderboard entry of every built-in track, one track after the other. A
	/// track keeps its last known entry when the server has none for it; an unreachable server
	/// ends the round. A newer round takes over from one still running.
	/// </summary>
	public IEnumerator GetAllTrackScores ()
	{
		int request = ++m_ScoresRequest;
		List<string> tracks = new List<string>(defaultTracks);

		for(int i = 0; i < tracks.Count; i++)
		{
			if(tracks[i].Trim().Length == 0)
			{
				continue;
			}

			yield return StartCoroutine(APICalls.GetLeaderboard(i + 1, numberOfLaps, 1));

			if(request != m_ScoresRequest)
			{
				yield break;
			}
			if(textFromServer == "ERROR")
			{
				Debug.Log("Track records unavailable");
				yield break;
			}

			JsonData leaderboard = GetMember(ParseJson(textFromServer), "leaderboard");
			if(leaderboard != null && leaderboard.IsArray && leaderboard.Count > 0)
			{
				string trackName = tracks[i];
				defaultTrackAndScore.RemoveAll(entry => entry.Key == trackName);
				defaultTrackAndScore.Add(new KeyValuePair<string, JsonData>(trackName, leaderboard[0]));
			}
		}
	}

	/// <summary>
	/// The track's leaderboard record in milliseconds, 0 when there is none.
	/// </summary>
	public float GetTrackRecords (string trackName)
	{
		JsonData entry = GetTrackEntry(trackName);
		return (entry == null) ? 0f : ReadNumber(GetMember(entry, "totalTime"));
	}

	public string GetTrackRecordPlayerName (string trackName)
	{
		JsonData profileName = GetMember(GetTrackEntry(trackName), "profileName");
		return (profileName == null) ? string.Empty : profileName.ToString();
	}

	JsonData GetTrackEntry (string trackName)
	{
		foreach(KeyValuePair<string, JsonData> entry in defaultTrackAndScore)
		{
			if(entry.Key == trackName)
			{
				return entry.Value;
			}
		}
		return null;
	}
	#endregion Leaderboard

	#region Ghost
	/// <summary>
	/// Fetches the best run of the track being raced and fills the ghost lists and
	/// previousGlobalBest from it. The ghost was uploaded as position samples, "?", then rotation
	/// samples, each sample "(x, y, z)" followed by "*". A better run of this session on the same
	/// track, not yet known to the server, is kept while it still holds its samples. A custom track
	/// takes no ghost from the server. Without an answer the lists stay as they are for the same
	/// track and are emptied for another.
	/// </summary>
	public IEnumerator GetGhostData ()
	{
		string trackName = levelToLoad;
		yield return StartCoroutine(APICalls.GetGhost(levelIndex, numberOfLaps));

		bool sameTrack = (m_GhostTrack == trackName);
		m_GhostTrack = trackName;

		JsonData entry = (levelIndex == 0) ? null : FindGhostEntry(ParseJson(textFromServer));
		if(entry == null)
		{
			if(!sameTrack)
			{
				ClearGhost();
			}
			yield break;
		}

		float bestTime = ReadNumber(GetMember(entry, "totalTime")) / 1000f;
		if(sameTrack && previousGlobalBest > 0f && previousGlobalBest <= bestTime && globalBestGhostPosList.Count > 0)
		{
			yield break;
		}

		string[] ghost = entry["ghost"].ToString().Split('?');
		List<Vector3> positions = ReadSamples(ghost[0]);
		List<Vector3> rotations = (ghost.Length > 1) ? ReadSamples(ghost[1]) : new List<Vector3>();
		if(positions.Count == 0)
		{
			if(!sameTrack)
			{
				ClearGhost();
			}
			yield break;
		}

		// New lists, as the old ones may be a ship's own recording.
		globalBestGhostPosList = positions;
		globalBestGhostRotList = rotations;
		previousGlobalBest = bestTime;
	}

	void ClearGhost ()
	{
		globalBestGhostPosList = new List<Vector3>();
		globalBestGhostRotList = new List<Vector3>();
		previousGlobalBest = 0f;
	}

	static List<Vector3> ReadSamples (string samples)
	{
		List<Vector3> result = new List<Vector3>();
		foreach(string sample in samples.Split('*'))
		{
			string[] values = sample.Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
			if(values.Length != 3)
			{
				continue;
			}
			result.Add(new Vector3(ReadFloat(values[0]), ReadFloat(values[1]), ReadFloat(values[2])));
		}
		return result;
	}

	/// <summary>
	/// The first object of the answer that holds a "ghost" text, wherever the answer nests it.
	/// </summary>
	static JsonData FindGhostEntry (JsonData data)
	{
		if(data == null)
		{
			return null;
		}
		if(data.IsObject)
		{
			JsonData ghost = GetMember(data, "ghost");
			if(ghost != null && ghost.IsString && ghost.ToString().Length > 0)
			{
				return data;
			}
			List<string> keys = new List<string>();
			foreach(object key in ((IDictionary)data).Keys)
			{
				keys.Add(key.ToString());
			}
			foreach(string key in keys)
			{
				JsonData found = FindGhostEntry(data[key]);
				if(found != null)
				{
					return found;
				}
			}
		}
		else if(data.IsArray)
		{
			for(int i = 0; i < data.Count; i++)
			{
				JsonData found = FindGhostEntry(data[i]);
				if(found != null)
				{
					return found;
				}
			}
		}
		return null;
	}
	#endregion Ghost

	#region Json
	static JsonData ParseJson (string text)
	{
		if(string.IsNullOrEmpty(text) || text == "ERROR")
		{
			return null;
		}
		try
		{
			return JsonMapper.ToObject(text);
		}
		catch(System.Exception)
		{
			Debug.Log("Unreadable answer from the server");
			return null;
		}
	}

	static JsonData GetMember (JsonData data, string key)
	{
		if(data == null || !data.IsObject || !((IDictionary)data).Contains(key))
		{
			return null;
		}
		return data[key];
	}

	static float ReadNumber (JsonData value)
	{
		return (value == null) ? 0f : ReadFloat(value.ToString());
	}

	static float ReadFloat (string text)
	{
		float result;
		if(!float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
		{
			result = 0f;
		}
		return result;
	}
	#endregion Json

	#region GamerInfo
	/// <summary>
	/// Asks the console for the gamer's name and leaves it in gamerIDTextMesh. A name that cannot
	/// be had leaves the last stored one, "---" when none is known. A name received is stored in
	/// PlayerPrefs "PlayerUsername".
	/// </summary>
	public IEnumerator GetUserName ()
	{
		string storedName = PlayerPrefs.GetString("PlayerUsername", "---");

		m_FetchedUserName = null;
		m_GettingUserName = true;
		OuyaSDK.fetchGamerInfo();

		float t = 0f;
		while(m_GettingUserName && t < userNameTimeOut)
		{
			t += Time.deltaTime;
			yield return 0;
		}
		m_GettingUserName = false;

		string userName = storedName;
		if(!string.IsNullOrEmpty(m_FetchedUserName))
		{
			userName = m_FetchedUserName;
			PlayerPrefs.SetString("PlayerUsername", userName);
			PlayerPrefs.Save();
		}

		if(gamerIDTextMesh != null)
		{
			gamerIDTextMesh.text = userName;
			gamerIDTextMesh.Commit();
		}
	}

	public void OuyaFetchGamerInfoOnSuccess (string gamerID, string username)
	{
		m_FetchedUserName = username;
		m_GettingUserName = false;
	}

	public void OuyaFetchGamerInfoOnFailure (int errorCode, string errorMessage)
	{
		m_GettingUserName = false;
	}

	public void OuyaFetchGamerInfoOnCancel ()
	{
		m_GettingUserName = false;
	}
	#endregion GamerInfo
}
