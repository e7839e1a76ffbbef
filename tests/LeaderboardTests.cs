using LitJson;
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
	public void J20_PostedResultComesBackFromTheLeaderboard()
	{
		LeaderboardServer.Start();
		TestAPICalls api = Api();
		api.PostResult(7, 2, "device", "Ace", 3, "95000", "30000", "32000", "33000");
		for (int i = 0; i < 20 && !(GameManager.Current.textFromServer ?? "").Contains("Ace"); i++)
		{
			GameManager.Current.textFromServer = null;
			api.StartCoroutine(api.GetLeaderboard(7, 3));
			Assert.True(LeaderboardServer.FramesUntil(() => GameManager.Current.textFromServer != null));
		}

		JsonData row = JsonMapper.ToObject(GameManager.Current.textFromServer)["leaderboard"][0];
		Assert.Equal("Ace", (string)row["profileName"]);
		Assert.Equal("95000", row["totalTime"].ToString());
		Assert.Equal("32000", row["lapTimes"][1]["time"].ToString());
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
