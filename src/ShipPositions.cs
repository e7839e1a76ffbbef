/*
 * Ranks ships in running race order: more laps first, then the higher waypoint number on the same
 * lap, then the shorter distance to the next waypoint. A suffix that isn't a number counts as
 * waypoint 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipPositions : IComparer<ShipController>
{
	public int Compare(ShipController a, ShipController b)
	{
		int waypointA;
		// The waypoint's number follows the 15 characters of "DefaultWaypoint", as WaypointCreator
		// reads it.
		int.TryParse(a.currentWaypoint.name.Substring(15), out waypointA);
		int waypointB;
		int.TryParse(b.currentWaypoint.name.Substring(15), out waypointB);
		if (a.currentLap != b.currentLap)
		{
			return (a.currentLap > b.currentLap) ? -1 : 1;
		}
		if (waypointA != waypointB)
		{
			return (waypointA > waypointB) ? -1 : 1;
		}
		return (a.distanceToNextWaypoint < b.distanceToNextWaypoint) ? -1 : 1;
	}
}
