using UnityEngine;

/// <summary>
/// A value type, so copies taken from a list or array must be written back for changes to stick.
/// </summary>
public struct PlayerManager{
	public int score; //how many points earned
	public string playerName; //name of the player
	public Color playerColour; //the colour that ties to the position
	public int playerPoints; //position points earned
	public float totalTime; //total time taken to complete the race
	public int playerPosition; //player position based on the points
	public bool isReady; //used in multiplayer
	public int numOfLaps;
	public int trackID;
	public int shipID;
	public string ghostStr;
	public string controllerName;
	public TeamManager teamManager;
	
}
