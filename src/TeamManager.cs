using System.Collections.Generic;

/// <summary>
/// One team of the race. Players keep a reference to their team, so points added through any
/// player's copy of its PlayerManager land on the same team.
/// </summary>
[System.Serializable]
public class TeamManager
{
	public string teamName;
	public int totalPoints;
	public List<ShipController> shipControllers = new List<ShipController>();
}
