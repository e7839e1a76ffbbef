using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sorts ships by score, highest first. Equal scores return 1 both ways, so ties have no fixed
/// order and never compare equal.
/// </summary>
public class ShipFinalStandings : IComparer<ShipController>
{
    public int Compare(ShipController a, ShipController b)
    {
        return a.playerManager.score > b.playerManager.score ? -1 : 1;
    }
}
/// <summary>
/// Sorts teams by totalPoints, highest first, with ties handled the same way.
/// </summary>
public class ListOfTeamsStandings : IComparer<TeamManager>
{
    public int Compare(TeamManager a, TeamManager b)
    {
        return a.totalPoints > b.totalPoints ? -1 : 1;
    }
}
