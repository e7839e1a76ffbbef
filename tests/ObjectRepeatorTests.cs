using UnityEngine;
using Xunit;

public class ObjectRepeatorTests : PlayerTest
{
	[Fact]
	public void FrontObjectPastTheMinimumWrapsOneRowAhead()
	{
		GameObject row = new GameObject("Row");
		Transform[] tiles = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			tiles[i] = new GameObject("Tile" + i).transform;
			tiles[i].parent = row.transform;
		}
		ObjectRepeator repeator = row.AddComponent<ObjectRepeator>();
		repeator.objectsToTile = tiles;
		repeator.distanceBetweenObjects = 10f;
		repeator.moveSpeed = -60f;
		repeator.minimumValue = -5f;
		int repeats = 0;
		repeator.Repeated += sender => repeats++;

		PlayerLoop.Seconds(0.1f);

		Assert.Equal(1, repeats);
		Assert.InRange(tiles[0].localPosition.x, 23f, 25f);
		Assert.True(tiles[0].localPosition.x > tiles[2].localPosition.x);
	}
}
