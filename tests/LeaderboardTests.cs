using UnityEngine;
using Xunit;

public class LeaderboardTests : PlayerTest
{
	TestAPICalls Api()
	{
		GameObject go = new GameObject("GameManager");
		go.AddComponent<TestAPICalls>();
		go.AddComponent<GameManager>();
		return GameManager.Current.APICalls;
	}

	[Fact]
	public void J11_WithNoServerTheLeaderboardTextIsError()
	{
		LeaderboardServer.Stop();
		TestAPICalls api = Api();
		GameManager.Current.textFromServer = null;
		api.StartCoroutine(api.GetLeaderboard(7, 3));
		Assert.True(LeaderboardServer.FramesUntil(() => GameManager.Current.textFromServer != null));
		Assert.Equal("ERROR", GameManager.Current.textFromServer);
	}
}
