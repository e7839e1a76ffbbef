using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new run of the player, with its own saved values.
public abstract class PlayerTest : IDisposable
{
	protected PlayerTest()
	{
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
	}
	// The full game as a player gets it: bought from the menu, the store stand-in paying for this test's call alone.
	// The game saves the purchase; the next Program.Boot starts the full game from it.
	protected static void BuyFullGame()
	{
		Program.Boot();
		Program.Feed("U");
		Program.Feed("wait 5");
		OuyaSDK.testPays = true;
		try
		{
			foreach (string line in new[] { "DOWN", "DOWN", "DOWN", "DOWN", "DOWN", "DOWN", "O", "O", "wait 1" }) Program.Feed(line);
		}
		finally
		{
			OuyaSDK.testPays = false;
			OuyaSDK.ResetStore();
		}
	}

	public virtual void Dispose()
	{
		if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
	}
}
