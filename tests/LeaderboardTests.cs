/*
 * Checks that a leaderboard request ends with the text "ERROR", both when nothing listens at
 * LEADERBOARD_URL and when a server there answers the leaderboard with an HTML 503 page, and that
 * the game throws nothing either way. Api builds a GameManager object carrying TestAPICalls and
 * returns the APICalls the manager exposes.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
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
		// This is cleared first so the wait ends only on this request's answer.
		GameManager.Current.textFromServer = null;
		api.StartCoroutine(api.GetLeaderboard(7, 3));
		Assert.True(LeaderboardServer.FramesUntil(() => GameManager.Current.textFromServer != null));
		Assert.Equal("ERROR", GameManager.Current.textFromServer);

		// A server that is there but answers the leaderboard with an error page, not JSON
		HttpListener server = new HttpListener();
		server.Prefixes.Add(System.Environment.GetEnvironmentVariable("LEADERBOARD_URL") + "/");
		server.Start();
		try
		{
			Task.Run(() =>
			{
				while (server.IsListening)
				{
					HttpListenerContext context;
					try { context = server.GetContext(); } catch (HttpListenerException) { return; }
					// Only paths other than the root get the error page; the root answers 200
					// "OK".
					bool page = context.Request.Url.AbsolutePath != "/";
					byte[] body = Encoding.UTF8.GetBytes(page ? "<html><body>503 Service Unavailable</body></html>" : "OK");
					context.Response.StatusCode = page ? 503 : 200;
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
			GameManager.Current.textFromServer = null;
			api.StartCoroutine(api.GetLeaderboard(7, 3));
			Assert.True(LeaderboardServer.FramesUntil(() => GameManager.Current.textFromServer != null));
			Assert.Equal("ERROR", GameManager.Current.textFromServer);
			Assert.Empty(PlayerLoop.exceptions);
		}
		finally
		{
			// Closing the listener makes GetContext throw, which ends the worker loop.
			server.Close();
		}
	}
}
