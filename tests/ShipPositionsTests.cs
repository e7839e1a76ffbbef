/*
 * Checks that the ShipPositions comparer ranks bare ships by lap first, then by waypoint number,
 * then by the shorter distance to the next waypoint.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShipPositionsTests : PlayerTest
{
	static ShipController Ship(int lap, string waypoint, float distance)
	{
		ShipController ship = new GameObject("Ship").AddComponent<ShipController>();
		ship.currentLap = lap;
		ship.currentWaypoint = new GameObject(waypoint);
		ship.distanceToNextWaypoint = distance;
		return ship;
	}

	[Fact]
	public void LeaderHasMoreLapsThenTheHigherWaypointThenLessDistance()
	{
		ShipController behind = Ship(1, "DefaultWaypoint3", 10f), ahead = Ship(1, "DefaultWaypoint10", 500f);
		ShipController lapAhead = Ship(2, "DefaultWaypoint1", 900f), closer = Ship(1, "DefaultWaypoint3", 5f);
		List<ShipController> ships = new List<ShipController> { behind, closer, ahead, lapAhead };
		ships.Sort(new ShipPositions());
		// Waypoint 10 outranks 3 as a number, not as text. The two ships on lap 1 at waypoint 3
		// tie, so 5 beats 10.
		Assert.Equal(new[] { lapAhead, ahead, closer, behind }, ships);
	}
}
