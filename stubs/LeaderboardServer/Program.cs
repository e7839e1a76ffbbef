// Plain stand-in for the game's leaderboard server, on 127.0.0.1 only. It holds in memory the results the game posts
// (TestAPICalls.PostResult: POST /api/leaderboard) and answers the game's queries from them, and from nothing else:
//   GET /                                             200, the game's "is the server there" probe
//   GET /api/leaderboard[/track[/laps[/count[/page]]]] {"leaderboard":[row...]}, best totalTime first
//   GET /api/ghost/leaderboard/{id}                   {"ghost":"...", row fields} of that result
//   GET /api/ghost/track/{track}/{laps}                the same for the best result on the track that has a ghost
//   GET /api/laps/{id}[/{lap}]                        {"laps":[{"lap":"1","time":"41237"}...]}
// A row: id, rank (1 = lowest totalTime among results of the same track and number of laps), profileName, ship, trackID,
// numLaps, dateTime ("yyyy-MM-dd HH:mm:ss"), lapTimes [{lap, time}], totalTime, country, platform; posted values are
// given back as posted (strings, times in milliseconds). No ghost found gives {"ghost":""}. Credentials and the post's
// signature are not checked.
// Command line: LeaderboardServer [--port N | N]; else the LEADERBOARD_PORT environment variable; else port 5080.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class Program
{
	class Result
	{
		public int id;
		public string profileName;
		public string ship;
		public string trackID;
		public string numLaps;
		public string dateTime;
		public string totalTime;
		public string country;
		public string platform;
		public string userGUID;
		public string ghost;
		public JsonArray lapTimes;
		public int track;
		public int laps;
		public long time;
	}

	static readonly object s_Lock = new object();
	static readonly List<Result> s_Results = new List<Result>();

	public static int Main(string[] args)
	{
		int port = 5080;
		string portText = Environment.GetEnvironmentVariable("LEADERBOARD_PORT");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port" && i + 1 < args.Length) portText = args[++i];
			else if (!args[i].StartsWith("-")) portText = args[i];
		}
		if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 0 || port > 65535))
		{
			Console.Error.WriteLine("usage: LeaderboardServer [--port N]   (or LEADERBOARD_PORT=N; default 5080)");
			return 2;
		}

		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		builder.Logging.AddConsole();
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		builder.WebHost.UseUrls("http://127.0.0.1:" + port);
		WebApplication app = builder.Build();

		app.MapGet("/", () => Json(200, new JsonObject { ["server"] = "leaderboard stand-in" }));
		app.MapPost("/api/leaderboard", (Func<HttpRequest, Task<IResult>>)PostResult);
		app.MapGet("/api/leaderboard/{**filter}", (string filter) => GetLeaderboard(filter));
		app.MapGet("/api/ghost/leaderboard/{id}", (string id) => GetGhostOf(id));
		app.MapGet("/api/ghost/track/{track}/{laps}", (string track, string laps) => GetBestGhost(track, laps));
		app.MapGet("/api/laps/{id}/{lap?}", (string id, string lap) => GetLaps(id, lap));
		app.MapFallback(() => Json(404, new JsonObject { ["error"] = "not found" }));

		Console.WriteLine("Leaderboard stand-in listening on http://127.0.0.1:" + port);
		app.Run();
		return 0;
	}

	static async Task<IResult> PostResult(HttpRequest request)
	{
		string body;
		using (StreamReader reader = new StreamReader(request.Body))
		{
			body = await reader.ReadToEndAsync();
		}

		JsonObject data;
		try
		{
			data = JsonNode.Parse(body)?["data"] as JsonObject;
		}
		catch (Exception e)
		{
			return Json(400, new JsonObject { ["error"] = "bad JSON: " + e.Message });
		}
		if (data == null) return Json(400, new JsonObject { ["error"] = "no data" });

		Result result = new Result();
		result.trackID = Text(data, "trackID");
		result.numLaps = Text(data, "numLaps");
		result.totalTime = Text(data, "totalTime");
		if (!int.TryParse(result.trackID, out result.track) || !int.TryParse(result.numLaps, out result.laps) ||
			!long.TryParse(result.totalTime, out result.time))
		{
			return Json(400, new JsonObject { ["error"] = "trackID, numLaps and totalTime must be numbers" });
		}
		result.profileName = Text(data, "profileName");
		result.ship = Text(data, "shipID");
		result.userGUID = Text(data, "userGUID");
		result.country = Text(data, "country");
		result.platform = Text(data, "platform");
		result.ghost = Text(data, "ghost");
		result.lapTimes = data["lapTimes"] as JsonArray != null ? (JsonArray)data["lapTimes"].DeepClone() : new JsonArray();
		DateTime posted;
		if (!DateTime.TryParseExact(Text(data, "dateAndTime"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out posted))
		{
			posted = DateTime.Now;
		}
		result.dateTime = posted.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

		int rank;
		lock (s_Lock)
		{
			result.id = s_Results.Count + 1;
			s_Results.Add(result);
			rank = Rank(result);
		}
		return Json(200, new JsonObject { ["status"] = "OK", ["id"] = result.id, ["rank"] = rank });
	}

	static IResult GetLeaderboard(string filter)
	{
		string[] parts = (filter ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries);
		int[] numbers = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts.Length > 4 || !int.TryParse(parts[i], out numbers[i])) return Json(404, new JsonObject { ["error"] = "not found" });
		}

		JsonArray rows = new JsonArray();
		lock (s_Lock)
		{
			IEnumerable<Result> chosen = s_Results
				.Where(r => (parts.Length < 1 || r.track == numbers[0]) && (parts.Length < 2 || r.laps == numbers[1]))
				.OrderBy(r => r.track).ThenBy(r => r.laps).ThenBy(r => r.time).ThenBy(r => r.id);
			if (parts.Length >= 3)
			{
				int count = Math.Max(numbers[2], 0);
				int page = parts.Length >= 4 ? Math.Max(numbers[3], 1) : 1;
				chosen = chosen.Skip((page - 1) * count).Take(count);
			}
			foreach (Result r in chosen)
			{
				rows.Add(Row(r));
			}
		}
		return Json(200, new JsonObject { ["leaderboard"] = rows });
	}

	static IResult GetGhostOf(string id)
	{
		lock (s_Lock)
		{
			Result found = s_Results.Find(r => r.id.ToString() == id && !string.IsNullOrEmpty(r.ghost));
			return Ghost(found);
		}
	}

	static IResult GetBestGhost(string track, string laps)
	{
		lock (s_Lock)
		{
			Result found = s_Results
				.Where(r => r.track.ToString() == track && r.laps.ToString() == laps && !string.IsNullOrEmpty(r.ghost))
				.OrderBy(r => r.time).ThenBy(r => r.id).FirstOrDefault();
			return Ghost(found);
		}
	}

	static IResult GetLaps(string id, string lap)
	{
		JsonArray laps = new JsonArray();
		lock (s_Lock)
		{
			Result found = s_Results.Find(r => r.id.ToString() == id);
			if (found != null)
			{
				foreach (JsonNode entry in found.lapTimes)
				{
					if (lap == null || (entry?["lap"] != null && entry["lap"].ToString() == lap)) laps.Add(entry.DeepClone());
				}
			}
		}
		return Json(200, new JsonObject { ["laps"] = laps });
	}

	// Callers hold s_Lock.
	static IResult Ghost(Result found)
	{
		JsonObject answer = found != null ? Row(found) : new JsonObject();
		answer["ghost"] = found != null ? found.ghost : string.Empty;
		return Json(200, answer);
	}

	// Callers hold s_Lock.
	static int Rank(Result result)
	{
		return 1 + s_Results.Count(r => r.track == result.track && r.laps == result.laps &&
			(r.time < result.time || (r.time == result.time && r.id < result.id)));
	}

	// Callers hold s_Lock.
	static JsonObject Row(Result r)
	{
		return new JsonObject
		{
			["id"] = r.id,
			["rank"] = Rank(r),
			["profileName"] = r.profileName,
			["ship"] = r.ship,
			["trackID"] = r.trackID,
			["numLaps"] = r.numLaps,
			["dateTime"] = r.dateTime,
			["lapTimes"] = r.lapTimes.DeepClone(),
			["totalTime"] = r.totalTime,
			["country"] = r.country,
			["platform"] = r.platform,
		};
	}

	static string Text(JsonObject data, string name)
	{
		JsonNode node = data[name];
		if (node == null) return string.Empty;
		return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
	}

	static IResult Json(int status, JsonObject body)
	{
		return Results.Text(body.ToJsonString(), "application/json", System.Text.Encoding.UTF8, status);
	}
}
