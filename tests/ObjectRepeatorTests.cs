/*
 * Exercises the endless tilers by building rows of empty child tiles, setting a repeator's
 * spacing, speed and minimum, and then running the player loop for a short time. The tests read
 * back tile positions and count the Repeated and ReachedFinalRepeat events. They also check the
 * vertical layer speeds of TiledLevelControllerY through speedup, Setup and slowdown, and that
 * PrefabComparer orders transforms by height.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ObjectRepeatorTests : PlayerTest
{
	[Fact]
	public void FrontObjectPastTheMinimumWrapsOneRowAhead()
	{
		GameObject row = new GameObject("Row");
		Transform[] tiles = Tiles(row, 3);
		ObjectRepeator repeator = row.AddComponent<ObjectRepeator>();
		repeator.objectsToTile = tiles;
		repeator.distanceBetweenObjects = 10f;
		repeator.moveSpeed = -60f;
		repeator.minimumValue = -5f;
		int repeats = 0;
		repeator.Repeated += sender => repeats++;

		// In 0.1 s at a speed of -60, the tiles travel about 6 units, so the first tile passes -5.
		// Wrapping it one spacing past the last tile puts it near 24, and the range allows for
		// slack in the frame step.
		PlayerLoop.Seconds(0.1f);

		Assert.Equal(1, repeats);
		Assert.InRange(tiles[0].localPosition.x, 23f, 25f);
		Assert.True(tiles[0].localPosition.x > tiles[2].localPosition.x);
	}

	/// <summary>
	/// Creates count empty tiles in array order, each parented under row, so their local positions
	/// are relative to that row.
	/// </summary>
	static Transform[] Tiles(GameObject row, int count)
	{
		Transform[] tiles = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			tiles[i] = new GameObject("Tile" + i).transform;
			tiles[i].parent = row.transform;
		}
		return tiles;
	}

	[Fact]
	public void SingleTileWrapsWithoutError()
	{
		GameObject row = new GameObject("Row");
		ObjectRepeator repeator = row.AddComponent<ObjectRepeator>();
		repeator.objectsToTile = Tiles(row, 1);
		repeator.distanceBetweenObjects = 10f;
		repeator.moveSpeed = -60f;
		repeator.minimumValue = -5f;

		PlayerLoop.Seconds(0.1f);

		// A single tile can only wrap behind itself, so this test passes only if the player loop
		// logged no exception.
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void CloudTilerKeepsWorldHeightsAndEndlessHasNoFinalRepeat()
	{
		// Z axis in world positions under a raised parent: heights kept, 10 apart in world z
		GameObject sky = new GameObject("Sky");
		CloudTiler clouds = sky.AddComponent<CloudTiler>();
		clouds.objectsToTile = Tiles(sky, 3);
		// The parent is moved after its tiles exist, so world heights of 100 and a z of 50 + 10 =
		// 60 for the second tile show that world positions are used.
		sky.transform.position = new Vector3(0f, 100f, 50f);
		clouds.repeatAxis = CloudTiler.RepeatAxis.Z;
		clouds.useGlobalPosition = true;
		clouds.distanceBetweenObjects = 10f;
		clouds.minimumValue = -1000f;
		PlayerLoop.Frame();
		Assert.All(clouds.objectsToTile, t => Assert.Equal(100f, t.position.y));
		Assert.Equal(60f, clouds.objectsToTile[1].position.z);

		// Repeating forever (-1): a wrap is no final repeat
		GameObject row = new GameObject("Row");
		CloudTiler endless = row.AddComponent<CloudTiler>();
		endless.objectsToTile = Tiles(row, 3);
		endless.distanceBetweenObjects = 10f;
		endless.moveSpeed = -60f;
		endless.minimumValue = -5f;
		int repeats = 0, finals = 0;
		endless.Repeated += sender => repeats++;
		endless.ReachedFinalRepeat += sender => finals++;
		PlayerLoop.Seconds(0.1f);
		Assert.Equal(1, repeats);
		Assert.Equal(0, finals);
	}

	[Fact]
	public void TiledLevelControllerYRampsVerticalSpeeds()
	{
		TiledLevelControllerY tiles = Scene.Add<TiledLevelControllerY>(null, "Tiles");
		tiles.m_Background = new List<GameObject> { Scene.Make(tiles.transform, "Background1", typeof(tk2dSprite)) };
		tiles.m_Middleground = new List<GameObject> { Scene.Make(tiles.transform, "Middleground1", typeof(tk2dSprite)) };
		tiles.m_Foreground = new List<GameObject> { Scene.Make(tiles.transform, "Foreground1", typeof(tk2dSprite)) };
		tiles.m_LayerSpeedsY = new[] { 1f, 2f, 3f };
		PlayerLoop.Frame();
		tiles.BeginSpeedup(1000f);
		PlayerLoop.Frame();
		// A speedup leaves the vertical layer speeds as they were set.
		Assert.Equal(new[] { 1f, 2f, 3f }, tiles.m_LayerSpeedsY);

		// Setup again, as the race start does: each tile still moves once a frame
		tiles.Setup();
		PlayerLoop.Frame();
		Assert.Equal(-20f * Time.deltaTime, tiles.m_Background[0].transform.localPosition.y, 3);

		// Slowdown brings the vertical speeds to rest too
		tiles.BeginSlowdown(1000f);
		PlayerLoop.Frame();
		Assert.Equal(new[] { 0f, 0f, 0f }, tiles.m_LayerSpeedsY);
	}

	[Fact]
	public void PrefabComparerSortsEqualHeights()
	{
		List<Transform> row = new List<Transform>();
		for (int i = 0; i < 20; i++)
		{
			row.Add(new GameObject("P" + i).transform);
			// Heights alternate between 0 and 1 by index, so each height is shared by ten
			// transforms.
			row[i].localPosition = new Vector3(i, i % 2, 0f);
		}
		row.Sort(new PrefabComparer());
		// After sorting, a height of 1 comes first and a height of 0 comes last.
		Assert.Equal(new[] { 1f, 0f }, new[] { row[0].localPosition.y, row[19].localPosition.y });
	}
}
