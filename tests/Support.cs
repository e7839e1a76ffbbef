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
	public virtual void Dispose()
	{
		if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
	}
}
